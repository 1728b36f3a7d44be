/*
 * A competitor record keyed by branch and competitor codes; ToString returns the competitor name,
 * so displaying the object shows that name.
 */
using ColetorAndroid.Util;

namespace ColetorLojaApp.Entidades
{
    public class Concorrente
    {
        public int CdPessoaFilial { get; set; }
        public int CdConcorrente { get; set; }
        public string NmConcorrente { get; set; }


        public override string ToString()
        {
            return this.NmConcorrente;
        }

        public Concorrente()
        {
        }
    }
}
