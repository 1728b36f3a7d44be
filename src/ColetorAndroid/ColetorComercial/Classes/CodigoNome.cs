/*
 * Generic code and name pair. With ToStringComCodigo set, Codigo 7 and Nome "Norte" display as
 * "Norte (7)"; otherwise just "Norte".
 */
using ColetorAndroid.Util;
using ColetorAndroid.Dal;
using System.Data.SqlClient;
using SQLite;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class CodigoNome
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }

        public bool ToStringComCodigo { get; set; } = false;

        public override string ToString()
        {
            if (ToStringComCodigo)
                return $"{Nome} ({Codigo})";
            return Nome;
        }
    }
}
