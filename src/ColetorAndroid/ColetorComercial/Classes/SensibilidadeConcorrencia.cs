/*
 * Pairs a sensitivity code with a name, and ToString shows the name.
 */
namespace ColetorAndroid.ColetorComercial.Classes
{
    public class SensibilidadeConcorrencia
    {
        public string Nome { get; set; }
        public int Codigo { get; set; }

        public override string ToString()
        {
            return Nome;
        }
    }
}
