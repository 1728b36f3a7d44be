/*
 * Holds a bairro's code and name. ToString shows the name when it is non-empty and otherwise falls
 * back to CdBairro.
 */
namespace ColetorAndroid.ColetorWMS.Classes
{
    public class Bairro
    {
        public string CdBairro { get; set; }

        public string NmBairro { get; set; }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(NmBairro))
                return NmBairro;
            else
                return CdBairro;
        }
    }
}
