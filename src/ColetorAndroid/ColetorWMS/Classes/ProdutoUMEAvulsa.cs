/*
 * A product row stored through SQLite, with Id as the auto-incremented primary key.
 */
using SQLite;
using ColetorAndroid.Util;
namespace ColetorAndroid.ColetorWMS.Classes
{
    public class ProdutoUMEAvulsa
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long EAN { get; set; }
        public int CdProduto { get; set; }
        public string NmProduto { get; set; }
        public string CdEmbalagem { get; set; }
        public decimal QtEmbalagem { get; set; }
        public decimal QtItem { get; set; }
        public int QtVolumes { get; set; }
        public bool InFracionado { get; set; }
        public string Endereco { get; set; }
        public string Bairro { get; set; }

        public string Embalagem
        {
            get
            {
                // Example: with CdEmbalagem "CX", QtEmbalagem 1 gives "CX", and 12 gives "CX-12".
                // A value of 0 or less gives "".
                return QtEmbalagem <= 0 ? "" : QtEmbalagem == 1 ? CdEmbalagem : string.Format("{0}-{1:###,##0.###}", CdEmbalagem, QtEmbalagem);
            }
        }
        #region Metodos Sobrepostos

        /// <summary>
        /// Example: QtItem 3 with Embalagem "CX-12" gives "3 x CX-12 - " followed by NmProduto. A
        /// zero QtItem drops the count, and an empty Embalagem leaves only NmProduto.
        /// </summary>
        public override string ToString()
        {
            if (QtItem > 0)
                return string.Format("{0:###,##0.###} x {1} - {2}", QtItem, Embalagem, NmProduto);
            else if (!string.IsNullOrEmpty(Embalagem))
                return Embalagem + " - " + NmProduto;
            else
                return NmProduto;
        }

        #endregion
    }
}
