/*
 * Adds CdWmsCarga and the address stock to ProdutoWmsLoja. ToString puts Nome on the first line
 * and then the packaging, the address stock and QtdeReabastecimento labelled "Pend.".
 */
using System;

namespace ColetorAndroid.ColetorWMS.Classes
{
    public class ProdutoWmsLojaSolicitaReabastecimento : ProdutoWmsLoja
    {
        public int CdWmsCarga;
        public decimal QtdeEstoqueEndereco { get; set; }

        public override string ToString()
        {
            return string.Format("{3}\nEmb.: {0} - Est.: {1:###,###,##0.###} - Pend.: {2:###,###,##0.###}", Embalagem, QtdeEstoqueEndereco, QtdeReabastecimento, this.Nome);
        }
    }
}
