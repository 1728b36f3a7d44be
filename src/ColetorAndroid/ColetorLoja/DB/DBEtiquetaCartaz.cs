using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;
using ColetorLojaApp.Entidades;
using ColetorLojaApp.Enumeradores;

namespace ColetorAndroid.ColetorLoja.DB
{
    /// <summary>
    /// Classe de banco de dados para etiquetas e cartazes: pedidos de impressão, parâmetros da
    /// filial (tbSolParametro) e dados do produto para a etiqueta
    /// </summary>
    public class DBEtiquetaCartaz
    {
        /// <summary>
        /// Solicita a impressão da etiqueta ou do cartaz do produto (tbImpressoSolicitacao)
        /// </summary>
        public void SolicitarImpresso(Produto produto, Impresso impresso)
        {
            try
            {
                SqlParameter[] parms =
                {
                    new SqlParameter("@cdEmpresa", Banco.CdEmpresa) { DbType = DbType.Int32 },
                    new SqlParameter("@cdPessoaFilial", Banco.CdEmpresaFilial) { DbType = DbType.Int32 },
                    new SqlParameter("@cdProduto", produto.CodigoProduto) { DbType = DbType.Int32 },
                    new SqlParameter("@cdEAN", produto.EAN) { DbType = DbType.Int64 },
                    new SqlParameter("@cdImpresso", (int)impresso) { DbType = DbType.Int32 },
                    new SqlParameter("@cdUsuario", Global.UsuarioLoja.Codigo) { DbType = DbType.Int32 }
                };

                string sql = "INSERT INTO tbImpressoSolicitacao (cdEmpresa, cdPessoaFilial, cdProduto, cdEAN, cdImpresso, cdUsuario, dtSolicitacao) VALUES " +
                             "(@cdEmpresa, @cdPessoaFilial, @cdProduto, @cdEAN, @cdImpresso, @cdUsuario, GETDATE())";

                Dados.ComandoSQL(sql, parms);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Valor do parâmetro da filial, ou o padrão quando ele não existe
        /// </summary>
        object Parametro(string nome, object padrao)
        {
            return Rotinas.NZ(Rotinas.GetParametro(nome, Banco.CdEmpresa, Banco.CdEmpresaFilial), padrao);
        }

        public string TipoImpressoraBlueTooth()
        {
            return Parametro("TipoImpressoraBlueTooth", "").ToString();
        }

        /// <summary>
        /// Layout (tbLayOut) da etiqueta impressa pelo Bluetooth
        /// </summary>
        public int LayoutEtiquetaBlueTooth()
        {
            return Convert.ToInt32(Parametro("LayoutEtiquetaBlueTooth", 0));
        }

        /// <summary>
        /// Layouts da etiqueta de produto com 1, 2 ou 3 preços de atacado; sem o parâmetro, o layout
        /// comum
        /// </summary>
        public int LayoutEtiquetaBlueToothAtacado1()
        {
            return Convert.ToInt32(Parametro("LayoutEtiquetaBlueToothAtacado1", null) ?? LayoutEtiquetaBlueTooth());
        }

        public int LayoutEtiquetaBlueToothAtacado2()
        {
            return Convert.ToInt32(Parametro("LayoutEtiquetaBlueToothAtacado2", null) ?? LayoutEtiquetaBlueTooth());
        }

        public int LayoutEtiquetaBlueToothAtacado3()
        {
            return Convert.ToInt32(Parametro("LayoutEtiquetaBlueToothAtacado3", null) ?? LayoutEtiquetaBlueTooth());
        }

        public int EtiquetasGondolaPorPagina()
        {
            return Convert.ToInt32(Parametro("EtiquetasGondolaPorPagina", 1));
        }

        public int EtiquetasGondolaCarreiras()
        {
            return Convert.ToInt32(Parametro("EtiquetasGondolaCarreiras", 1));
        }

        /// <summary>
        /// Preço por kg a partir do qual a etiqueta de fracionado mostra o preço de 100 g; 0 desliga
        /// </summary>
        public decimal EtiqCartazPrecoColoca100g()
        {
            return Convert.ToDecimal(Parametro("EtiqCartazPrecoColoca100g", 0), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// SIM: todo preço de fracionado acima do limite vai para 100 g, arredondado
        /// </summary>
        public bool PrecoColoca100gArred()
        {
            return string.Compare(Parametro("PrecoColoca100gArred", "NAO").ToString(), "SIM", true) == 0;
        }

        public decimal PercentualDescontoPreco01()
        {
            return Convert.ToDecimal(Parametro("PercentualDescontoPreco01", 0), CultureInfo.InvariantCulture);
        }

        public decimal PercentualDescontoPreco02()
        {
            return Convert.ToDecimal(Parametro("PercentualDescontoPreco02", 0), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Dados do produto do EAN para a etiqueta, com os tipos que NEtiquetaCartaz lê (QtdePrecosDeAtacado
        /// e AtacadoQtde int, Preco decimal)
        /// </summary>
        public DataTable RetornaDadosEtiqueta(long ean)
        {
            try
            {
                SqlParameter[] parms =
                {
                    new SqlParameter("@cdEmpresa", Banco.CdEmpresa) { DbType = DbType.Int32 },
                    new SqlParameter("@cdPessoaFilial", Banco.CdEmpresaFilial) { DbType = DbType.Int32 },
                    new SqlParameter("@cdEAN", ean) { DbType = DbType.Int64 }
                };

                // qtCodigo: quantos EANs vendem a mesma quantidade do produto. Preco é o preço de
                // hoje (promoção em vigor ou normal) da quantidade que o EAN vende, como os demais
                // preços de varejo; a data fim só vem com a promoção em vigor.
                // Sem preço de fidelidade, ele sai do percentual do cartão. QtdePrecosDeAtacado
                // conta as faixas com quantidade e preço (a 1ª também pelo desconto de atacado).
                string sql =
@"SELECT tbSuperProduto.cdSuperProduto, tbProduto.cdProduto AS CodigoInterno,
       dbo.fnNomeProduto(tbProduto.cdProduto, @cdEmpresa) AS Produto,
       tbProdutoVenda.cdEAN AS Codigo, tbProdutoVenda.qtVenda,
       (SELECT COUNT(*) FROM tbProdutoVenda pv WHERE pv.cdEmpresa = tbProduto.cdEmpresa AND pv.cdProduto = tbProduto.cdProduto AND pv.qtVenda = tbProdutoVenda.qtVenda) AS qtCodigo,
       ROUND(ISNULL(dbo.fnPreco(tbProduto.cdProduto, @cdEmpresa, @cdPessoaFilial), 0) * tbProdutoVenda.qtVenda, 2) AS Preco,
       ROUND(ISNULL(dbo.fnPrecoSuperProdutoVendaNormal(tbSuperProduto.cdSuperProduto, @cdEmpresa, @cdEmpresa, dbo.fnDataSemHora(GETDATE())), 0) * tbProdutoVenda.qtVenda, 2) AS PrecoNormal,
       ROUND(ISNULL(dbo.fnPrecoSuperProdutoVendaPromocaoFidelidadeFilial(tbSuperProduto.cdSuperProduto, @cdEmpresa, dbo.fnDataSemHora(GETDATE()), @cdPessoaFilial),
                    ISNULL(dbo.fnPreco(tbProduto.cdProduto, @cdEmpresa, @cdPessoaFilial), 0) * (100 - tbSuperProdutoVenda.prDescCartaoFidelidade) / 100) * tbProdutoVenda.qtVenda, 2) AS PrecoCartaoFidelidade,
       CASE WHEN dbo.fnPrecoSuperProdutoVendaPromocaoFilial(tbSuperProduto.cdSuperProduto, @cdEmpresa, dbo.fnDataSemHora(GETDATE()), @cdPessoaFilial) IS NULL
            THEN NULL ELSE tbSuperProdutoVenda.dtFimPromocao END AS dtFimPromocao,
       tbSuperProduto.inFracionado, tbSuperProduto.PesoLiquido, tbSuperProduto.cdUnidadeMedida,
       ISNULL(tbSuperProduto.CodigoFabricante, '') AS CodigoFabricante, tbSuperProduto.prTotalTributos,
       ISNULL(tbSuperProduto.AtacadoQtde, tbSuperProdutoVenda.AtacadoQtde) AS AtacadoQtde, tbSuperProduto.AtacadoPreco, tbSuperProdutoVenda.AtacadoDesconto,
       tbSuperProduto.AtacadoQtde2, tbSuperProduto.AtacadoPreco2, tbSuperProduto.AtacadoQtde3, tbSuperProduto.AtacadoPreco3,
       CASE WHEN ISNULL(tbSuperProduto.AtacadoQtde, tbSuperProdutoVenda.AtacadoQtde) > 0 AND (tbSuperProduto.AtacadoPreco > 0 OR tbSuperProdutoVenda.AtacadoDesconto > 0) THEN 1 ELSE 0 END +
       CASE WHEN tbSuperProduto.AtacadoQtde2 > 0 AND tbSuperProduto.AtacadoPreco2 > 0 THEN 1 ELSE 0 END +
       CASE WHEN tbSuperProduto.AtacadoQtde3 > 0 AND tbSuperProduto.AtacadoPreco3 > 0 THEN 1 ELSE 0 END AS QtdePrecosDeAtacado,
       tbSuperProduto.qtEmbalagemExpedicao, tbSuperProduto.vlEmbalagemExpedicao
FROM tbProdutoVenda INNER JOIN
     tbProduto ON tbProdutoVenda.cdProduto = tbProduto.cdProduto AND tbProdutoVenda.cdEmpresa = tbProduto.cdEmpresa INNER JOIN
     tbSuperProduto ON tbProduto.cdSuperProduto = tbSuperProduto.cdSuperProduto AND tbProduto.cdEmpresa = tbSuperProduto.cdEmpresa LEFT OUTER JOIN
     tbSuperProdutoVenda ON tbSuperProduto.cdSuperProduto = tbSuperProdutoVenda.cdSuperProduto AND tbSuperProduto.cdEmpresa = tbSuperProdutoVenda.cdEmpresa
WHERE tbProdutoVenda.cdEmpresa = @cdEmpresa AND tbProdutoVenda.cdEAN = @cdEAN";

                DataTable dtb = Dados.SelectSQL(sql, "tbDadosEtiqueta", parms);

                if (dtb.Rows.Count == 0)
                {
                    throw new Exception(string.Format("Produto não encontrado: EAN {0}", ean));
                }

                return dtb;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
