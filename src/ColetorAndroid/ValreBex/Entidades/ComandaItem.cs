namespace ColetorAndroid.ValreBex.Entidades
{
    /// <summary>
    /// Um produto da comanda, ou um resultado da busca de produtos (BuscandoProduto).
    /// </summary>
    public class ComandaItem
    {
        public int CdFilial { get; set; }
        public int ComandaFicha { get; set; }
        /// <summary>O EAN do produto.</summary>
        public long CdProduto { get; set; }
        public int CdItem { get; set; }
        public string NmProduto { get; set; }
        public decimal Qtde { get; set; }
        public decimal Valor { get; set; }
        public string ObsPedido { get; set; }
        public string ObsItem { get; set; }
        /// <summary>O preço e as faixas de atacado, como a busca de produtos mostra.</summary>
        public string txValores { get; set; }
        public bool BuscandoProduto { get; set; }
        public bool ItemJaInserido { get; set; }

        public override string ToString()
        {
            return NmProduto + txValores;
        }
    }
}
