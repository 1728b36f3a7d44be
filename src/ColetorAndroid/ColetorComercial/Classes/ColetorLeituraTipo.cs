/*
 * Configuration of a reading type, keyed by its code. Flags choose whether quantities are entered
 * per unit or per box and whether a package is asked for. Each optional dimension (cost center,
 * two stock types, date, extra branch) pairs a TxCampo text with an InPorItem flag.
 */
using SQLite;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class ColetorLeituraTipo
    {
        [PrimaryKey]
        public int CdColetorLeituraTipo { get; set; }
        public string NmColetorLeituraTipo { get; set; }
        public bool InQtdePorUN { get; set; }
        public bool InQtdePorCX { get; set; }
        public bool InPedeEmbalagem { get; set; }
        public string TxCampoCentroCusto { get; set; }
        public bool InPorItemCentroCusto { get; set; }
        public string TxCampoTipoEstoque1 { get; set; }
        public bool InPorItemTipoEstoque1 { get; set; }
        public string TxCampoTipoEstoque2 { get; set; }
        public bool InPorItemTipoEstoque2 { get; set; }
        public string TxCampoData { get; set; }
        public bool InPorItemData { get; set; }
        public string TxCampoFilialExtra { get; set; }
        public bool InPorItemFilialExtra { get; set; }

        public override string ToString() => NmColetorLeituraTipo;
    }
}
