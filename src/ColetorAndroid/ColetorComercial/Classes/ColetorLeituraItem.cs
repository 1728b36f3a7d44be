/*
 * One scanned line of a collector reading, keyed by a Guid and linked to its reading through
 * CdColetorLeitura. It holds box and unit quantities and formats itself as two display lines.
 */
using System;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class ColetorLeituraItem
    {
        [PrimaryKey]
        public Guid id { get; set; }
        public int CdPessoaFilial { get; set; }
        public int CdColetorLeitura { get; set; }
        public int CdColetorLeituraItem { get; set; }
        public long CdEAN { get; set; }
        public decimal? QtItemUN { get; set; }
        public decimal? QtItemCX { get; set; }
        public string CdEmbalagem { get; set; }
        public decimal? QtEmbalagem { get; set; }
        public int? CdCentroCusto { get; set; }
        public int? CdEstoqueTipo1 { get; set; }
        public int? CdEstoqueTipo2 { get; set; }
        public int? CdPessoaFilialExtra { get; set; }
        public DateTime? DtInformada { get; set; }
        public string nmProduto { get; set; }
        public string nmEmbalagem { get; set; }

        /// <summary>
        /// Prefers the box quantity: with QtItemCX 2 and QtItemUN 10 it returns 2. A null or zero
        /// box count falls through to QtItemUN, which may itself be null.
        /// </summary>
        public decimal? Quantidade
        {
            get
            {
                if (QtItemCX > 0)
                    return QtItemCX;
                else
                    return QtItemUN;
            }
        }



        public override string ToString()
        {
            // The second line joins only the parts present, separated by " | ". QtItemCX 1.5 with
            // nmEmbalagem "CX", QtItemUN 0 and CdEAN 789 give "1.5 CX | EAN 789". The 0.### format
            // drops trailing zeros and uses the current culture's separator.
            List<string> linha2 = new List<string>();
            if (QtItemCX > 0 && !string.IsNullOrEmpty(nmEmbalagem))
                linha2.Add($"{QtItemCX:0.###}" +
                           $" {nmEmbalagem}");
            if (QtItemUN > 0)
                linha2.Add($"{QtItemUN:0.###} UN");
            if (CdEAN > 0)
                linha2.Add($"EAN {CdEAN}");
            string strLinha2 = string.Join(" | ", linha2.ToArray());

            string strLinha1 = nmProduto;

            return strLinha1 + "\n" + strLinha2;
        }
    }
}
