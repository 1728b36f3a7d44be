/*
 * Defines records for competitor price checks. ProdutoConcorrente is a SQLite-mapped row whose
 * primary key Id is built by SetaId from three codes, and lists of it sort through CampoOrdenacao;
 * the other two types hold curve and EAN lookups by super-product.
 */
using System;
using SQLite;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class ProdutoConcorrente : IComparable<ProdutoConcorrente>
    {
        [PrimaryKey]
        public string Id { get; set; } // Campo virtual para armazenar a PK completa
        public int CdPessoaFilial { get; set; }
        public int CdConcorrente { get; set; }
        public int CodigoSuperProduto { get; set; }
        public long PrimeiroEAN { get; set; }
        public string NomeProduto { get; set; }
        public decimal Preco { get; set; }
        public decimal PrecoPromocao { get; set; }
        public DateTime FimPromocao { get; set; }
        public decimal PromocaoFidelidade { get; set; }
        public decimal PromocaoFidelidadeFilial { get; set; }
        public decimal PrecoAtacado { get; set; }
        public int QtdeAtacado { get; set; }
        public decimal Estoque { get; set; }
        public decimal AtacadoDesconto { get; set; }
        public decimal DescCartaoFidelidade { get; set; }
        public int CdClassificacao { get; set; }
        public bool InFracionado { get; set; }
        public decimal PrecoConcorrente { get; set; }
        public DateTime? DtFinalPromocaoConcorrencia { get; set; }
        public DateTime? DtConcorrencia { get; set; }
        public int CdConcorrenciaTipo { get; set; }
        public int CdConcorrenciaSensibilidade { get; set; }
        public string TxEANs { get; set; }
        public string TxObs { get; set; }
        public string Curva { get; set; }
        public int OrdemAuxiliar { get; set; }

        public string CampoOrdenacao
        {
            // OrdemAuxiliar is zero-padded to four digits so that text order follows it first and
            // the name second: 7 and "Cafe" give "0007Cafe", which sorts before "0012Arroz".
            get { return string.Format("{0:0000}{1}", this.OrdemAuxiliar, this.NomeProduto); }
        }

        /// <summary>
        /// Uses culture-sensitive string comparison of the two keys; a null obj throws a
        /// NullReferenceException.
        /// </summary>
        public int CompareTo(ProdutoConcorrente obj)
        {
            return this.CampoOrdenacao.CompareTo(obj.CampoOrdenacao);
        }

        public override string ToString()
        {
            return this.NomeProduto;
        }

        public void SetaId()
        {
            // Id is not computed on its own, so this must run before the row is saved; filial 3,
            // competitor 15 and super-product 870 give "3#15#870".
            this.Id = string.Format("{0}#{1}#{2}", this.CdPessoaFilial, this.CdConcorrente, this.CodigoSuperProduto);
        }
    }

    public class ProdutoConcorrenteCurva
    {
        public string Curva { get; set; }
        public int CdPessoaFilial { get; set; }
        public int CdSuperProduto { get; set; }

        public override string ToString()
        {
            return this.Curva;
        }
    }

    public class ProdutoConcorrenteEAN
    {
        public int CdSuperProduto { get; set; }
        public int CdProduto { get; set; }
        public long EAN { get; set; }
    }
}
