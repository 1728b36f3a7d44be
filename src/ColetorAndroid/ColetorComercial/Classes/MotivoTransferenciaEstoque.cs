/*
 * Stock transfer reason as a code and name pair; ToString returns the name.
 */
using ColetorAndroid.Util;
using ColetorAndroid.Dal;
using System.Data.SqlClient;
using SQLite;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class MotivoTransferenciaEstoque
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        
        public override string ToString() => Nome;
    }
}
