/*
 * Looks up one product for the price audit, either by EAN or by super product code, through a
 * single shared query. Both public methods pass a WHERE fragment and a key to Recupera. Recupera
 * binds company, branch and key as parameters, reads the first row and maps it into a Produto.
 * Prices come from database functions evaluated for today's date without time, and missing values
 * become 0. The general loyalty price is then computed in code from the card discount.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ColetorAndroid.Util;
using ColetorLojaApp.Entidades;

namespace ColetorAndroid.ColetorLoja.DB
{
    public class DBAuditoriaPreco
    {
        /// <summary>O produto do EAN, com os preços de hoje e o estoque da filial; null quando o EAN não existe.</summary>
        public Produto RecuperaProduto(long cdEan)
        {
            // The filter keeps only rows of this EAN, so the ordering matters little here.
            return Recupera("tbProdutoVenda.cdEAN = @Chave", cdEan);
        }

        /// <summary>O super produto pelo seu primeiro EAN (a menor embalagem); null quando não existe.</summary>
        public Produto RecuperarSuperProduto(int cdSuperProduto)
        {
            // A super product can have several EANs. Ordering by qtVenda ascending puts the
            // smallest package first, with cdEAN breaking ties, and only that first row is used.
            return Recupera("tbSuperProduto.cdSuperProduto = @Chave", cdSuperProduto);
        }

        /// <summary>
        /// Mesmas tabelas e funções da consulta de produtos de DBAuditoriaEstoque; as faixas de
        /// atacado vêm de tbSuperProduto, com quantidade e preço.
        /// </summary>
        private Produto Recupera(string filtro, object chave)
        {
            // The filtro text is concatenated into the SQL, while the key always travels as the
            // @Chave parameter. Company and branch come from Banco, so the same key can give
            // different results on differently configured devices.
            DataTable dados = Dal.Dados.SelectSQL(
@"SELECT tbProduto.cdSuperProduto, tbProduto.cdProduto, tbProdutoVenda.cdEAN AS EAN,
       dbo.fnNomeProduto(tbProduto.cdProduto, @cdEmpresa) AS Produto,
       ISNULL(dbo.fnPrecoSuperProdutoVendaNormal(tbSuperProduto.cdSuperProduto, tbSuperProduto.cdEmpresa, @cdEmpresa, dbo.fnDataSemHora(GETDATE())), 0) AS Preco,
       ISNULL(dbo.fnPrecoSuperProdutoVendaPromocaoFilial(tbSuperProduto.cdSuperProduto, tbSuperProduto.cdEmpresa, dbo.fnDataSemHora(GETDATE()), @cdFilial), 0) AS PrecoPromocao,
       tbSuperProdutoVenda.dtFimPromocao,
       ISNULL(dbo.fnPrecoSuperProdutoVendaPromocaoFidelidadeFilial(tbSuperProduto.cdSuperProduto, tbSuperProduto.cdEmpresa, dbo.fnDataSemHora(GETDATE()), @cdFilial), 0) AS PromocaoFidelidadeFilial,
       ISNULL(tbSuperProdutoVenda.prDescCartaoFidelidade, 0) AS prDescCartaoFidelidade,
       ISNULL(tbSuperProduto.AtacadoQtde, 0) AS AtacadoQtde, ISNULL(tbSuperProduto.AtacadoPreco, 0) AS AtacadoPreco,
       ISNULL(tbSuperProduto.AtacadoQtde2, 0) AS AtacadoQtde2, ISNULL(tbSuperProduto.AtacadoPreco2, 0) AS AtacadoPreco2,
       ISNULL(tbSuperProduto.AtacadoQtde3, 0) AS AtacadoQtde3, ISNULL(tbSuperProduto.AtacadoPreco3, 0) AS AtacadoPreco3,
       ISNULL(dbo.fnEstoqueFilial(@cdFilial, 0, tbProduto.cdProduto, @cdEmpresa, 1), 0) AS Estoque
FROM tbProduto INNER JOIN
     tbSuperProduto ON tbProduto.cdSuperProduto = tbSuperProduto.cdSuperProduto AND tbProduto.cdEmpresa = tbSuperProduto.cdEmpresa INNER JOIN
     tbProdutoVenda ON tbProduto.cdProduto = tbProdutoVenda.cdProduto AND tbProduto.cdEmpresa = tbProdutoVenda.cdEmpresa INNER JOIN
     tbSuperProdutoVenda ON tbSuperProduto.cdEmpresa = tbSuperProdutoVenda.cdEmpresa AND tbSuperProduto.cdSuperProduto = tbSuperProdutoVenda.cdSuperProduto
WHERE tbProduto.cdEmpresa = @cdEmpresa AND " + filtro + @"
ORDER BY tbProdutoVenda.qtVenda, tbProdutoVenda.cdEAN",
                "tbProduto",
                new[] { new SqlParameter("@cdEmpresa", Banco.CdEmpresa), new SqlParameter("@cdFilial", Banco.CdEmpresaFilial), new SqlParameter("@Chave", chave) });

            // No row means the key matched nothing for this company, and the caller gets null
            // instead of an exception.
            if (dados.Rows.Count == 0)
                return null;

            // Only the first row is used; any further rows returned by the joins are ignored.
            DataRow row = dados.Rows[0];
            // Every price, quantity and stock column is wrapped in ISNULL, so these Convert calls
            // never see DBNull. dtFimPromocao has no ISNULL, so a null date is turned into
            // DateTime.MinValue before conversion.
            Produto produto = new Produto()
            {
                CodigoSuperProduto = Convert.ToInt32(row["cdSuperProduto"]),
                CodigoProduto = Convert.ToInt32(row["cdProduto"]),
                EAN = Convert.ToInt64(row["EAN"]),
                NomeProduto = row["Produto"].ToString(),
                Preco = Convert.ToDecimal(row["Preco"]),
                PrecoPromocao = Convert.ToDecimal(row["PrecoPromocao"]),
                FimPromocao = Convert.ToDateTime(Rotinas.NZ(row["dtFimPromocao"], DateTime.MinValue)),
                PromocaoFidelidadeFilial = Convert.ToDecimal(row["PromocaoFidelidadeFilial"]),
                DescCartaoFidelidade = Convert.ToDecimal(row["prDescCartaoFidelidade"]),
                Estoque = Convert.ToDecimal(row["Estoque"]),
                AtacadoQtde1 = Convert.ToInt32(row["AtacadoQtde"]),
                AtacadoPreco1 = Convert.ToDecimal(row["AtacadoPreco"]),
                AtacadoQtde2 = Convert.ToInt32(row["AtacadoQtde2"]),
                AtacadoPreco2 = Convert.ToDecimal(row["AtacadoPreco2"]),
                AtacadoQtde3 = Convert.ToInt32(row["AtacadoQtde3"]),
                AtacadoPreco3 = Convert.ToDecimal(row["AtacadoPreco3"])
            };

            // O preço fidelidade geral sai do desconto do cartão fidelidade, como em
            // DBAuditoriaEstoque: preço 10,00 com 15% dá 8,50.
            if (produto.DescCartaoFidelidade > decimal.Zero)
            {
                // The discount is a percentage and is divided by 100 before it is applied. A zero
                // or negative discount skips this step and leaves PromocaoFidelidade as Produto's
                // default.
                produto.PromocaoFidelidade = produto.Preco - (produto.Preco * (produto.DescCartaoFidelidade / 100));
            }

            return produto;
        }
    }
}
