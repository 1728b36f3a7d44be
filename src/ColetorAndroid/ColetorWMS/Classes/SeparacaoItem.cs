/*
 * Holds one item of a WmsCarga exit: product, packaging, requested quantity, fractional flag,
 * bairro, address and the largest packaging. DtValidade may be null when no expiry date is known.
 */
using System;

namespace ColetorAndroid.ColetorWMS.Classes
{
    public class SeparacaoItem
    {
        public int CdWmsCargaUmaSaida { get; set; }
        public int CdWmsCargaUmaSaidaItem { get; set; }
        public int CdProduto { get; set; }
        public string CdEmbalagem { get; set; }
        public decimal QtEmbalagem { get; set; }
        public decimal QtItemPedido { get; set; }
        public bool Fracionado { get; set; }
        public string Bairro { get; set; }
        public string Endereco { get; set; }
        public string Produto { get; set; }
        public string Embalagem { get; set; }
        public decimal MaiorEmbalagem { get; set; }
        public DateTime? DtValidade { get; set; }
    }
}
