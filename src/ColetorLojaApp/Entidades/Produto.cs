/*
 * Product data held as plain properties, plus the ProdutoConcorrente subtype. That subtype adds
 * competitor price, dates, extra EANs, sensitivity and competition type, sorts by product name and
 * displays as that name.
 */
using System;
using System.Collections.Generic;
using ColetorAndroid.Util;
using System.Linq.Expressions;

namespace ColetorLojaApp.Entidades
{
    public class Produto
    {
        public int CodigoProduto { get; set; }

        public int CodigoSuperProduto { get; set; }

        public Int64 EAN { get; set; }

        public string NomeProduto { get; set; }

        public decimal Preco { get; set; }

        public decimal PrecoPromocao { get; set; }

        public DateTime FimPromocao { get; set; }

        public decimal PromocaoFidelidade { get; set; }

        public decimal PromocaoFidelidadeFilial { get; set; }

        public decimal Estoque { get; set; }

        public decimal DescCartaoFidelidade { get; set; }

        public int CdClassificacao { get; set; }

        public bool InFracionado { get; set; }
        
        public decimal AtacadoDesconto1 { get; set; }

        public int AtacadoQtde1 { get; set; }

        public decimal AtacadoPreco1 { get; set; }

        public int AtacadoQtde2 { get; set; }

        public decimal AtacadoPreco2 { get; set; }

        public int AtacadoQtde3 { get; set; }

        public decimal AtacadoPreco3 { get; set; }

        /// <summary>
        /// Joins EAN, name and stock with hyphens, using the current culture for the decimal; for
        /// example, EAN 789, name Arroz and stock 2 give "789-Arroz-2".
        /// </summary>
        public string EANNomeEstoque { get { return this.EAN + "-" + this.NomeProduto + "-" + this.Estoque; } }

           
    }

    public class ProdutoConcorrente : Produto, IComparable<ProdutoConcorrente>
    {
        public DateTime DtFinalPromocaoConcorrencia { get; set; }
        public decimal PrecoConcorrente { get; set; }
        public DateTime DtConcorrencia { get; set; }
        public List<Int64> ListaEAN { get; set; }
        public SensibilidadeConcorrencia Sensibilidade { get; set; }
        public TipoConcorrencia TipoConcorrencia { get; set; }

        public int CompareTo(ProdutoConcorrente obj)
        {
            // Uses culture-sensitive name order. A null argument, or a null NomeProduto on this
            // instance, throws NullReferenceException; a null name on the argument only sorts it
            // first.
            return NomeProduto.CompareTo(obj.NomeProduto);
        }

        public override string ToString()
        {
            return this.NomeProduto;
        }

    }
}
