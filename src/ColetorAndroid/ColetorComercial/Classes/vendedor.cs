/*
 * SQLite-mapped salesperson keyed by cdVendedor, shown by name.
 */
using SQLite;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class Vendedor
    {
        [PrimaryKey]
        public int cdVendedor { get; set; }
        public string Nome { get; set; }

        public override string ToString()
        {
            return this.Nome;
        }
    }
}
