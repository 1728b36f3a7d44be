namespace ColetorAndroid.ColetorWMS.Classes
{
    /// <summary>
    /// Adds replenishment data to Produto. ToString switches between a replenishment label and the
    /// base-style short label.
    /// </summary>
    public class ProdutoWmsLoja:Produto
    {
        public long cdColetorTarefaReabastecimento { get; set; }
        public string BairroReabastecimento { get; set; }
        public string NmBairroReabastecimento { get; set; }
        public decimal QtdeReabastecimento { get; set; }
        public bool MostraQtdeToString { get; set; }
        public string SiglaTipo { get; set; }

        public override string ToString()
        {
            string nm = Nome;
            string tipo = string.IsNullOrEmpty(SiglaTipo) ? "" : SiglaTipo + " - ";
            // Example: with SiglaTipo "R", NmBairroReabastecimento "A1", a quantity of 2 and
            // Embalagem "CX", the result is "R - A1 - (2 x CX) " followed by a newline and the
            // full name. The name is not truncated in this branch.
            if (MostraQtdeToString)
                nm = string.Format("{4}{0} - ({1:###,###,##0.###} x {2}) \n{3}",
                    NmBairroReabastecimento, QtdeReabastecimento, Embalagem, nm, tipo);
            else
            {
                // Only this branch truncates the name to 20 characters.
                if (nm.Length > 20)
                    nm = nm.Substring(0, 20);
                nm = nm + " - " + Embalagem;
            }
            return nm;
        }
    }
}
