/*
 * Models production sectors and a production request for one of them: the produced item, its
 * ingredient list and the request header. Adiciona inserts the header from ItemProduzido and keeps
 * the code it gets back. It then inserts each ingredient under that code with item numbers counted
 * from 1 and writes a log entry. It joins a transaction already open on Dados, or else opens and
 * finishes its own, so callers can group it with other writes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class SetorProducaoItem
    {
        public int CdEstoqueSolicitacaoProducaoItem { get; set; }
        public int CdProduto { get; set; }
        public string CdEmbalagem { get; set; }
        public decimal QtEmbalagem { get; set; }
        public decimal QtItem { get; set; }
        public string NmProduto { get; set; }
        public string Embalagem { get; set; }

        public override string ToString()
        {
            // The leading newline lets this text be appended under a heading, as
            // SetorProducaoSolicitacao.ToString does; for example, "\n2.5 x Farinha (KG)".
            return string.Format("\n{0:###,###,##0.###} x {1} ({2})", this.QtItem, this.NmProduto, this.Embalagem);
        }
    }

    public class SetorProducao
    {
        public int CdSetorProducao { get; set; }
        public string NmSetorProducao { get; set; }
        public int CdCentroCusto { get; set; }
        public bool InSoProduzMenorOuIgual { get; set; }

        public override string ToString()
        {
            // A leading asterisk marks sectors that have InSoProduzMenorOuIgual set.
            return (this.InSoProduzMenorOuIgual ? "* " : "") + this.NmSetorProducao;
        }
    }

    public class SetorProducaoSolicitacao
    {
        public int CdPessoaFilial { get; set; }
        public int CdEstoqueSolicitacaoProducao { get; set; }
        public int CdSetorProducao { get; set; }
        public DateTime DtSolicitacao { get; set; }
        public string Historico { get; set; }
        public int CdUsuarioSolicitou { get; set; }
        public SetorProducaoItem ItemProduzido { get; set; }
        public List<SetorProducaoItem> Ingredientes { get; set; }

        public SetorProducaoSolicitacao()
            :base()
        {
            // Starts empty, so a request with no ingredients inserts only its header.
            this.Ingredientes = new List<SetorProducaoItem>();
        }

        public override string ToString()
        {
            string ret = string.Format("Solicitação {0}", this.CdEstoqueSolicitacaoProducao);

            // The item line is added only when the code is above 0, the name is not empty and the
            // quantity is above 0; a null ItemProduzido makes the lifted comparisons false, so
            // only "Solicitação N" is returned.
            if (this.ItemProduzido?.CdProduto > 0)
            {
                if (!string.IsNullOrEmpty(this.ItemProduzido?.NmProduto))
                {
                    if (this.ItemProduzido?.QtItem > 0)
                    {
                        ret += string.Format("\n{0}", this.ItemProduzido);
                    }
                }
            }

            return ret;
        }

        public void Adiciona()
        {
            // Records whether a transaction was already open, because only a transaction this
            // method opens is committed or rolled back here.
            bool inTransAntes = Dados.ExisteTrans();

            try
            {
                if (!inTransAntes)
                {
                    Dados.TransSQL();
                }

                long cd = 0;

                string SQL = "INSERT INTO tbEstoqueSolicitacaoProducao (cdPessoaFilial, cdSetorProducao, Historico, cdProduto, cdEmpresaProduto, cdEmbalagem, qtEmbalagem, qtItem, cdUsuarioSolicitou, dtSolicitacao) " +
                "VALUES (@cdPessoaFilial, @cdSetorProducao, @Historico, @cdProduto, @cdEmpresaProduto, @cdEmbalagem, @qtEmbalagem, @qtItem, @cdUsuarioSolicitou, getdate())";
                SqlParameter[] pars = new SqlParameter[]{
                    new SqlParameter(){ParameterName = "@cdPessoaFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32}
                    , new SqlParameter(){ParameterName = "@cdSetorProducao", Value = this.CdSetorProducao, DbType = DbType.Int32}
                    , new SqlParameter(){ParameterName = "@cdProduto", Value = this.ItemProduzido.CdProduto, DbType = DbType.Int32}
                    , new SqlParameter(){ParameterName = "@cdEmpresaProduto", Value = Banco.CdEmpresa, DbType = DbType.Int32}
                    , new SqlParameter(){ParameterName = "@cdEmbalagem", Value = this.ItemProduzido.CdEmbalagem, DbType = DbType.String}
                    , new SqlParameter(){ParameterName = "@qtEmbalagem", Value = this.ItemProduzido.QtEmbalagem, DbType = DbType.Decimal}
                    , new SqlParameter(){ParameterName = "@qtItem", Value = this.ItemProduzido.QtItem, DbType = DbType.Decimal}
                    , new SqlParameter(){ParameterName = "@Historico", Value = Rotinas.NZ(this.Historico, ""), DbType = DbType.String}
                    , new SqlParameter(){ParameterName = "@cdUsuarioSolicitou", Value = Global.UsuarioLormetia.Codigo, DbType = DbType.Int32}
                };

                Dados.ComandoSQL(SQL, pars, out cd);
                // The header code has to be set before AdicionaItens, because every ingredient row
                // is keyed by it.
                this.CdEstoqueSolicitacaoProducao = (int)cd;

                this.AdicionaItens();

                // The log key uses the same layout of a six-digit filial plus a thirteen-digit
                // code: filial 2 and request 57 give "000002" + "0000000000057".
                Rotinas.GravaLogComercial(38, string.Format("{0:000000}{1:0000000000000}", Banco.CdEmpresaFilial, this.CdEstoqueSolicitacaoProducao), "Solicitação criada via coletor.");

                if (!inTransAntes)
                {
                    Dados.CommitSQL();
                }
            }
            catch (Exception err)
            {
                // When the caller owns the transaction, nothing is rolled back here and the
                // exception is passed on so the caller decides.
                if (!inTransAntes)
                {
                    Dados.RollBackSQL();
                }

                throw err;
            }
        }

        /// <summary>
        /// Ingredient numbers restart at 1 on each call and follow list order, so the second
        /// ingredient is stored as item 2.
        /// </summary>
        private void AdicionaItens()
        {
            int cdItem = 0;

            foreach (SetorProducaoItem item in this.Ingredientes)
            {
                cdItem = cdItem + 1;

                string SQL = "INSERT INTO tbEstoqueSolicitacaoProducaoItem (cdPessoaFilial, cdEstoqueSolicitacaoProducao, cdEstoqueSolicitacaoProducaoItem, cdProduto, cdEmpresaProduto, cdEmbalagem, qtEmbalagem, qtItem) " +
                "VALUES (@cdPessoaFilial, @cdEstoqueSolicitacaoProducao, @cdEstoqueSolicitacaoProducaoItem, @cdProduto, @cdEmpresaProduto, @cdEmbalagem, @qtEmbalagem, @qtItem)";
                SqlParameter[] pars = new SqlParameter[]{
                    new SqlParameter(){ParameterName = "@cdPessoaFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32}
                    , new SqlParameter(){ParameterName = "@cdEstoqueSolicitacaoProducao", Value = this.CdEstoqueSolicitacaoProducao, DbType = DbType.Int32}
                    , new SqlParameter(){ParameterName = "@cdEstoqueSolicitacaoProducaoItem", Value = cdItem, DbType = DbType.Int32}
                    , new SqlParameter(){ParameterName = "@cdProduto", Value = item.CdProduto, DbType = DbType.Int32}
                    , new SqlParameter(){ParameterName = "@cdEmpresaProduto", Value = Banco.CdEmpresa, DbType = DbType.Int32}
                    , new SqlParameter(){ParameterName = "@cdEmbalagem", Value = item.CdEmbalagem, DbType = DbType.String}
                    , new SqlParameter(){ParameterName = "@qtEmbalagem", Value = item.QtEmbalagem, DbType = DbType.Decimal}
                    , new SqlParameter(){ParameterName = "@qtItem", Value = item.QtItem, DbType = DbType.Decimal}
                };

                Dados.ComandoSQL(SQL, pars);
            }
        }
    }
}
