/*
 * Cost-center code and name pair whose ToString returns the name for display.
 */
using ColetorAndroid.Util;
using ColetorAndroid.Dal;
using System.Data.SqlClient;
using SQLite;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class CentroCusto
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }

        public override string ToString() => Nome;
    }
}
