/*
 * Extends Produto with the super-product code, classification, conference flag, filial and
 * deposito stock, queue order and StatusPreco.
 */
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
namespace ColetorAndroid.ColetorWMS.Classes
{
    public class ProdutoAuditoria : Produto
    {
        public int CdSuperProduto { get; set; }

        public int CdClassificacao { get; set; }

        public string NmClassificacao { get; set; }

        public bool InConferido { get; set; }

        public decimal QtEstoqueFilial { get; set; }

        public decimal QtEstoqueDeposito { get; set; }

        public int OrdemFila { get; set; }

        public StatusPrecoAuditoria StatusPreco { get; set; }
        #region Metodos Sobrepostos

        /// <summary>
        /// Shows only Nome, replacing the base class's truncated name-plus-packaging label.
        /// </summary>
        public override string ToString()
        {
            return Nome;
        }

        #endregion
    }
}
