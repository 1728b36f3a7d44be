/*
 * Pairs a competition type code with a name, and ToString returns that name for display.
 */
using System.Data.SqlClient;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class TipoConcorrencia
    {
        public string Nome { get; set; }
        public int Codigo { get; set; }

        public override string ToString()
        {
            return Nome;
        }
    }
}
