/*
 * Holds one product line with its code, name, packaging, quantities and EAN. ToString builds a
 * short list label from the name and Embalagem.
 */
using ColetorAndroid.Enumeradores;
namespace ColetorAndroid.ColetorWMS.Classes
{
    public class Produto
    {
        public int nrItem { get; set; }

        public int CdProduto { get; set; }

        public int CdEmpresaProduto { get; set; }

        public string Nome { get; set; }

        public string Embalagem { get; set; }

        public string CdEmbalagem { get; set; }

        public decimal QtEmbalagem { get; set; }

        public string Quantidade { get; set; }

        public decimal Qtde { get; set; }

        public string EAN { get; set; }

        public string Obs { get; set; }
        #region Metodos Sobrepostos

        public override string ToString()
        {
            string nm = Nome;
            // The name is cut to its first 20 characters: for example, a 25-character Nome keeps
            // 20 characters, followed by " - " and the Embalagem text.
            if (nm.Length > 20)
                nm = nm.Substring(0, 20);
            return nm + " - " + Embalagem;
        }

        #endregion
    }
}
