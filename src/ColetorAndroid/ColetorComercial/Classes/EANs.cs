/*
 * Maps each EAN barcode number, the primary key, to one product code.
 */
using System.Data.SqlClient;
using SQLite;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class EANs
    {
        [PrimaryKey]
        public long cdEAN { get; set; }
        public int cdProduto { get; set; }
    }
}
