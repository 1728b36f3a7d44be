/*
 * Header of a collector reading, stored in SQLite with an auto-incremented key. Its nullable cost
 * center, stock types, extra branch and informed date are the same optional fields each
 * ColetorLeituraItem carries.
 */
using System;
using SQLite;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class ColetorLeitura
    {
        [PrimaryKey, AutoIncrement]
        public int CdColetorLeitura { get; set; }
        public int CdPessoaFilial { get; set; }
        public int CdColetorLeituraTipo { get; set; }
        public string NmColetorLeitura { get; set; }
        public DateTime? DtLeitura { get; set; }
        public DateTime? DtAtendida { get; set; }
        public int? CdCentroCusto { get; set; }
        public int? CdEstoqueTipo1 { get; set; }
        public int? CdEstoqueTipo2 { get; set; }
        public int? CdPessoaFilialExtra { get; set; }
        public DateTime? DtInformada { get; set; }
    }
}
