/*
 * Describes one product line of a stock transfer, stored in SQLite with an auto-incremented Id,
 * and derives a packaging label and a display line from its quantities and transfer reason.
 */
using SQLite;
using System;
using System.Data.SqlClient;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class ProdutoTransferenciaEstoque
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public Int64 EAN { get; set; }
        public int CdProduto { get; set; }
        public string NmProduto { get; set; }
        public string CdEmbalagem { get; set; }
        /// <summary>
        /// Computed from QtEmbalagem: 0 or less gives an empty string, exactly 1 gives "UN", and
        /// any other value gives a box label, for example 12 gives "CX-12" and 2.5 gives "CX-2.5".
        /// </summary>
        public string Embalagem
        {
            get
            {
                if (QtEmbalagem <= 0)
                    return "";
                else
                    if (QtEmbalagem == 1)
                    return "UN";
                else
                    return string.Format("CX-{0:###,##0.###}", QtEmbalagem);
            }
        }
        public decimal QtEmbalagem { get; set; }
        public decimal QtItem { get; set; }
        public int QtVolumes { get; set; }
        public decimal VlItem { get; set; }
        public int CdMotivoTransferenciaEstoque { get; set; }
        public string NmMotivoTransferenciaEstoque { get; set; }

        public ProdutoTransferenciaEstoque()
            : base()
        {
        }

        public override string ToString()
        {
            // The transfer reason is added on a second line only when its name is set.
            if (string.IsNullOrEmpty(this.NmMotivoTransferenciaEstoque))
            {
                return string.Format("{0:###,##0.###} x {1} - {2}", this.QtItem, this.NmProduto, this.Embalagem);
            }
            else
            {
                return string.Format("{0:###,##0.###} x {1} - {2}\n{3}", this.QtItem, this.NmProduto, this.Embalagem, this.NmMotivoTransferenciaEstoque);
            }
        }
    }
}
