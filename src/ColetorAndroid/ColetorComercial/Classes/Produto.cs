/*
 * Carries one product's identity, packaging, price and quantity fields as plain properties;
 * ToString lists the packaging label before the product name.
 */
namespace ColetorAndroid.ColetorComercial.Classes
{
    public class Produto
    {
        public int cdProduto { get; set; }
        public int cdSuperProduto { get; set; }
        public string nmProduto { get; set; }
        public string Embalagem { get; set; }
        public string cdEmbalagem { get; set; }
        public decimal qtEmbalagem { get; set; }
        public decimal vlVenda { get; set; }
        public decimal vlVendaSemQtdMin { get; set; }
        public int cdVendaAtacado { get; set; }
        public string nmVendaAtacado { get; set; }
        public decimal Fator { get; set; }
        public decimal Custo { get; set; }
        public int QtMinima { get; set; }

        public override string ToString()
        {
            // For Embalagem "CX-12" and name "Arroz" this gives "CX-12 - Arroz"; a null part is
            // concatenated as an empty string.
            return this.Embalagem + " - " + nmProduto;
        }
    }
}
