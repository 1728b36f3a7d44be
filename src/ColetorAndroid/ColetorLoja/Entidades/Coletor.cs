/*
 * Plain data classes for the store collector: a configuration parameter, a reading with its items
 * and reading type, and an exchange policy. ColetorLeitura creates its item list and type in the
 * constructor, so callers can add items at once. Three classes override ToString to build
 * multi-line text for an item, a type or a policy.
 */
using System.Collections.Generic;
using System;

namespace ColetorAndroid.ColetorLoja.Entidades
{
    public class Parametro
    {
        public int CdEmpresa { get; set; }
        public int CdPessoaFilial { get; set; }
        public string NmParametro { get; set; }
        public string Valor { get; set; }
    }

    public class ColetorLeitura
    {
        public ColetorLeitura()
        {
            ColetorLeituraItem = new List<ColetorLeituraItem>();
            ColetorLeituraTipo = new ColetorLeituraTipo();
        }

        public long CdColetorLeitura { get; set; }
        public int CdPessoaFilial { get; set; }
        public string Titulo { get; set; }
        public int CdUsuario { get; set; }
        public DateTime DtLeitura { get; set; }
        public DateTime DtAtendido { get; set; }
        public List<ColetorLeituraItem> ColetorLeituraItem { get; set; }
        public ColetorLeituraTipo ColetorLeituraTipo { get; set; }
    }

    public class ColetorLeituraItem
    {
        /// <summary>
        /// Backing field for NmProduto, whose getter turns null into an empty string.
        /// </summary>
        string nmProduto;

        public long CdEAN { get; set; }
        public decimal QtLeitura { get; set; }
        /// <summary>
        /// Kept as text; ToString adds a date line only when it parses as a date, so null or
        /// malformed values add nothing.
        /// </summary>
        public string DtInformada { get; set; }
        public string NmUsuario { get; set; }
        public string TxOBS { get; set; }
        public string VersaoAplicativo { get; set; }
        public string Estacao { get; set; }

        public string NmProduto 
        {
            get
            {
                return nmProduto ?? string.Empty;
            }
            set
            {
                nmProduto = value;
            }
        }

        public override string ToString()
        {
            // Uses group separators and up to three decimals from the current culture. EAN 789
            // with 1234.5 gives 'EAN: 789 - QTD: 1,234.5' under an English culture, and zero shows
            // as 0.
            var texto = $"EAN: {CdEAN} - QTD: {QtLeitura:###,###,##0.###}";

            if (!string.IsNullOrEmpty(NmProduto))
            {
                // The product name, when present, becomes the first line, above EAN and quantity.
                texto = $"{ NmProduto}\n{ texto }";
            }

            if (DateTime.TryParse(DtInformada, out DateTime dtInformada))
            {
                texto = $"{texto}\nDATA: {dtInformada:dd/MM/yyyy}";
            }

            return texto;
        }
    }

    public class ColetorLeituraTipo
    {
        public int CdColetorLeituraTipo { get; set; }
        public string NmColetorLeituraTipo { get; set; }
        public bool InRepeteProduto { get; set; }
        public bool InData { get; set; }

        public override string ToString()
        {
            return NmColetorLeituraTipo;
        }
    }

    public class PoliticaTroca
    {
        public string Fornecedor { get; set; }
        public string Divisao { get; set; }
        public int CdTipoTroca { get; set; }
        public string TipoTroca { get; set; }
        public string TipoPeriodo { get; set; }
        public DateTime DtInicio { get; set; }
        public DateTime DtFim { get; set; }
        public string NmCompraTipo { get; set; }
        public string TxtDetalhamento { get; set; }
        public string TxtInfoAdicional { get; set; }

        public override string ToString()
        {
            var texto =
                 $"Forn: {Fornecedor}" +
                 $"\nDivisão: {Divisao}" +
                 $"\nTroca: {TipoTroca}";

            // Frequency and validity dates appear only for a positive exchange type code.
            // Otherwise DtInicio and DtFim are left out even if set.
            if (CdTipoTroca > 0)
            {
                if (!string.IsNullOrEmpty(TipoPeriodo))
                {
                    texto += $"\nFrequência: {TipoPeriodo}";
                }

                texto += $"\nVigência: {DtInicio:dd/MM/yy} - {DtFim:dd/MM/yy}";
            }
            
            // Each remaining field adds a line only when non-empty, and the text always ends with
            // a newline.
            if (!string.IsNullOrEmpty(NmCompraTipo))
            {
                texto += $"\nAbast.: {NmCompraTipo}";
            }

            if (!string.IsNullOrEmpty(TxtDetalhamento))
            {
                texto += $"\nDet.: {TxtDetalhamento}";
            }

            if (!string.IsNullOrEmpty(TxtInfoAdicional))
            {
                texto += $"\nInfo.Adc.: {TxtInfoAdicional}";
            }

            texto += "\n";

            return texto;
        }
    }
}
