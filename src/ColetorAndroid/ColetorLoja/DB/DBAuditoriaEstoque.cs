/*
 * Reads product classifications and stocked products for the store's company from SQL Server
 * through Dal.Dados, and runs a stock update procedure. RecuperarClassificacoes loads the
 * classification table and keeps it in DtbClassificacao. RecuperarClassificacao then searches that
 * cache in memory, so the load must run first. RecuperarProdutos uses CodigosClassificacao to
 * flatten a tree of Classificacao objects into a comma list of codes. It queries the matching
 * products with price, promotion, wholesale and stock columns, then derives the loyalty and
 * wholesale prices in C#. Errors from the data layer are rethrown, some wrapped with a Portuguese
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using ColetorAndroid.Util;
using ColetorLojaApp.Entidades;

namespace ColetorAndroid.ColetorLoja.DB
{
    public class DBAuditoriaEstoque
    {
        /// <summary>
        /// Stays null until RecuperarClassificacoes succeeds, and RecuperarClassificacao returns
        /// null while it is.
        /// </summary>
        public DataTable DtbClassificacao { get; set; }

        /// <summary>
        /// Returns the classifications ordered by cdOrdem, with each row's parent code in
        /// cdClassificacaoProdutoPai. A failure is rethrown as a new Exception whose message keeps
        /// only the inner message text.
        /// </summary>
        public DataTable RecuperarClassificacoes()
        {
            try
            {
                // The company comes from Banco, as for the products. The result is cached in
                // DtbClassificacao for RecuperarClassificacao.
                DtbClassificacao = Dal.Dados.SelectSQL("Select cdClassificacaoProduto, nmClassificacaoProduto, cdClassificacaoProdutoPai from tbClassificacaoProduto where cdEmpresa = @cdEmpresa order by cdOrdem", "tbClassificacao",
                    new[] { new SqlParameter("@cdEmpresa", Banco.CdEmpresa) });
                return DtbClassificacao;
            }
            catch (Exception ex)
            {
                throw new Exception("Não foi possível carregar as classificações: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Looks up a code in the cached table without a database call. Returns null when the cache
        /// was never loaded or the code is absent. Only Codigo and Nome are filled from the row.
        /// </summary>
        public ColetorLojaApp.Entidades.Classificacao RecuperarClassificacao(int codigo)
        {
            if (DtbClassificacao != null)
            {
                // The code is an int, so the filter is a plain numeric comparison such as
                // cdClassificacaoProduto = 42. If several rows matched, only the first is used.
                DataRow[] rows = DtbClassificacao.Select(string.Format("cdClassificacaoProduto = {0}", codigo));

                if (rows.Length > 0)
                {
                    return new ColetorLojaApp.Entidades.Classificacao()
                    {
                        Codigo = Convert.ToInt32(rows[0]["cdClassificacaoProduto"]),
                        Nome = rows[0]["nmClassificacaoProduto"].ToString()
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// Runs a parameterless stored procedure and returns nothing. Any failure is wrapped with a
        /// message about updating the stock.
        /// </summary>
        public void AtualizarEstoque()
        {
            try
            {
                ColetorAndroid.Dal.Dados.ComandoSQL("EXEC [dbo].[DALVEVIO_ATUALIZA_ESTOQUE_SP]");
            }
            catch (System.Exception ex)
            {
                throw new Exception("Não foi possível atualizar o estoque: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Recupera os produtos por classificacao
        /// </summary>
        /// <param name="classificacoes">Classificações de produto</param>
        /// <returns>Lista de produtos</returns>
        public List<Produto> RecuperarProdutos(IEnumerable<ColetorLojaApp.Entidades.Classificacao> classificacoes)
        {
            // Codes are joined as in CodigosClassificacao: each top-level code, followed by its
            // descendants depth-first.
            StringBuilder arrClassificacoes = new StringBuilder();
            List<Produto> produtos = new List<Produto>();

            // Carrega as classificações pai e filhas
            foreach (var item in classificacoes)
            {
                if (arrClassificacoes.Length == 0)
                {
                    arrClassificacoes.Append(item.Codigo.ToString());
                }
                else
                {
                    arrClassificacoes.Append(string.Format(",{0}", item.Codigo.ToString()));
                }

                if (item.Classificacoes != null)
                {
                    // For node 10 with children 11 (which has child 12) and 13, this appends
                    // 11,12,13, so the list becomes 10,11,12,13.
                    string classificacoesFilhas = CodigosClassificacao(item.Classificacoes);
                    if (!string.IsNullOrEmpty(classificacoesFilhas))
                    {
                        arrClassificacoes.Append(string.Format(",{0}", CodigosClassificacao(item.Classificacoes)));
                    }
                }
            }

            DataTable dados;

            try
            {
                
                // {0} takes the code list, {1} Banco.CdEmpresaFilial and {2} Banco.CdEmpresa. Only
                // products with non-zero branch stock and an EAN are returned. The IN test checks
                // each product's own classification code, so only codes present in the given tree
                // match.
                dados = Dal.Dados.SelectSQL(
									
                            string.Format(
@"SELECT DISTINCT tbProduto.cdSuperProduto, tbProduto.cdProduto, 
	   dbo.fnNomeProduto(tbProduto.cdProduto, {2}) AS Produto, 
	   ISNULL(dbo.fnPrecoSuperProdutoVendaNormal(tbSuperProduto.cdSuperProduto, tbSuperProduto.cdEmpresa, {2}, dbo.fnDataSemHora(GETDATE())), 0) AS Preco, 
	   ISNULL(dbo.fnPrecoSuperProdutoVendaPromocao(tbSuperProduto.cdSuperProduto, tbSuperProduto.cdEmpresa, dbo.fnDataSemHora(GETDATE())), 0) AS PrecoPromocao, 
       ISNULL(dbo.fnPrecoSuperProdutoVendaPromocaoFidelidadeFilial(tbSuperProduto.cdSuperProduto, tbSuperProduto.cdEmpresa, dbo.fnDataSemHora(GETDATE()), {2}), 0) AS PromocaoFidelidade, 
       ISNULL(dbo.fnPrecoSuperProdutoVendaPromocaoFilial(tbSuperProduto.cdSuperProduto, tbSuperProduto.cdEmpresa, dbo.fnDataSemHora(GETDATE()), {2}), 0) AS PromocaoFidelidadeFilial,
       ISNULL(tbSuperProdutoVenda.AtacadoQtde, 0) AS AtacadoQtde, ISNULL(tbSuperProdutoVenda.AtacadoDesconto, 0) AS AtacadoDesconto, ISNULL(tbSuperProdutoVenda.prDescCartaoFidelidade, 0) AS prDescCartaoFidelidade,
       tbProdutoVenda.cdEAN AS EAN, ISNULL(dbo.fnEstoqueFilial({1}, 0, tbProduto.cdProduto, {2}, 1), 0) AS Estoque
FROM tbProduto INNER JOIN
     tbSuperProduto ON tbProduto.cdSuperProduto = tbSuperProduto.cdSuperProduto AND tbProduto.cdEmpresa = tbSuperProduto.cdEmpresa INNER JOIN
     tbProdutoVenda ON tbProduto.cdProduto = tbProdutoVenda.cdProduto AND tbProduto.cdEmpresa = tbProdutoVenda.cdEmpresa INNER JOIN
     tbSuperProdutoVenda ON tbSuperProduto.cdEmpresa = tbSuperProdutoVenda.cdEmpresa AND tbSuperProduto.cdSuperProduto = tbSuperProdutoVenda.cdSuperProduto AND 
                            tbProduto.cdEmpresa = tbSuperProdutoVenda.cdEmpresa AND tbProduto.cdSuperProduto = tbSuperProdutoVenda.cdSuperProduto
WHERE (ISNULL(dbo.fnEstoqueFilial({1}, 0, tbProduto.cdProduto, {2}, 1), 0) <> 0) AND (NOT (tbProdutoVenda.cdEAN IS NULL)) 
AND (tbSuperProduto.cdClassificacaoProduto IN ({0}))",
                                arrClassificacoes.ToString(),
                                Banco.CdEmpresaFilial,
                                Banco.CdEmpresa
			                ),
                            "tbProdutos"
				);
                    
            }
            catch (Exception ex)
            {
                throw ex;
            }

            foreach (DataRow row in dados.Rows)
            {
                // The price, promotion, wholesale and stock columns are wrapped in ISNULL(...,0)
                // in the query, so these conversions get zero rather than DBNull. EAN is non-null
                // because of the WHERE clause.
                Produto produto = new Produto()
                {
                    CodigoSuperProduto = Convert.ToInt32(row["cdSuperProduto"]),
                    EAN = Convert.ToInt64(row["EAN"]),
                    NomeProduto = row["Produto"].ToString(),
                    CodigoProduto = Convert.ToInt32(row["cdProduto"]),
                    Estoque = Convert.ToDecimal(row["Estoque"]),
                    Preco = Convert.ToDecimal(row["Preco"]),
                    PrecoPromocao = Convert.ToDecimal(row["PrecoPromocao"]),
                    DescCartaoFidelidade = Convert.ToDecimal(row["prDescCartaoFidelidade"]),
                    PromocaoFidelidade = Convert.ToDecimal(row["PromocaoFidelidade"]),
                    AtacadoQtde1 = Convert.ToInt32(row["AtacadoQtde"]),
                    PromocaoFidelidadeFilial = Convert.ToDecimal(row["PromocaoFidelidadeFilial"]),
                    AtacadoDesconto1 = Convert.ToDecimal(row["AtacadoDesconto"]),
                    AtacadoPreco1 = decimal.Zero
                };

                // Without a loyalty promotion price but with a card percentage, the price is
                // derived from Preco. For example, 20.00 with 10 percent gives 20.00 - 2.00 =
                // 18.00.
                if (produto.PromocaoFidelidade == decimal.Zero && produto.DescCartaoFidelidade > decimal.Zero)
                {
                    produto.PromocaoFidelidade = produto.Preco - (produto.Preco * (produto.DescCartaoFidelidade / 100));
                }

                // Wholesale price is Preco minus AtacadoDesconto percent, e.g. 20.00 with 5 gives
                // 19.00. Without a discount it stays at the zero set above.
                if (produto.AtacadoDesconto1 > decimal.Zero)
                {
                    produto.AtacadoPreco1 = produto.Preco - (produto.Preco * (produto.AtacadoDesconto1 / 100));
                }

                produtos.Add(produto);
            }

            return produtos;
        }

        /// <summary>
        /// Recursively turns a classification tree into a comma-separated list of codes in
        /// depth-first order. An empty sequence gives an empty string. A node whose child list is
        /// empty adds nothing after its own code.
        /// </summary>
        public string CodigosClassificacao(IEnumerable<ColetorLojaApp.Entidades.Classificacao> classificacoes)
        {
            StringBuilder arrClassificacoes = new StringBuilder();

            foreach (var item in classificacoes)
            {
                if (arrClassificacoes.Length == 0)
                {
                    arrClassificacoes.Append(item.Codigo.ToString());
                }
                else
                {
                    arrClassificacoes.Append(string.Format(",{0}", item.Codigo.ToString()));
                }

                if (item.Classificacoes != null)
                {
                    string classificacoesFilhas = CodigosClassificacao(item.Classificacoes);
                    if (!string.IsNullOrEmpty(classificacoesFilhas))
                    {
                        arrClassificacoes.Append(string.Format(",{0}", CodigosClassificacao(item.Classificacoes)));
                    }
                }
            }

            return arrClassificacoes.ToString();
        }
    }
}
