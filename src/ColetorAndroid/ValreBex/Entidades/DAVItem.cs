namespace ColetorAndroid.ValreBex.Entidades
{
    /// <summary>
    /// Um item de venda (DAV): o produto por trás de um EAN, com preço e quantidade.
    /// </summary>
    public class DAVItem
    {
        public long CdEAN { get; set; }
        public int CdProdutoPedido { get; set; }
        public string NmProduto { get; set; }
        public decimal VlProduto { get; set; }
        public decimal QtPedido { get; set; }
        public int CdMotivoCorte { get; set; }
        public string Linha1 { get; set; }
        public string Linha2 { get; set; }

        public override string ToString()
        {
            return string.Format("{0} - {1:N3} x {2:N2}", NmProduto, QtPedido, VlProduto);
        }
    }
}
