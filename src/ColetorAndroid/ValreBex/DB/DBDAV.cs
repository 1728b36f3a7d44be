using System;
using System.Data;
using System.Data.SqlClient;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;
using ColetorAndroid.ValreBex.Entidades;

namespace ColetorAndroid.ValreBex.DB
{
    public class DBDAV
    {
        /// <summary>
        /// O produto da filial por trás do EAN (tbProdutoVenda), ou do código do produto quando não há
        /// EAN com esse número (a BuscaProduto devolve o código do produto): super produto, nome do
        /// PDV, preço unitário e quantidade em unidades (qtd vezes a quantidade de venda do EAN).
        /// Null quando nenhum dos dois existe.
        /// </summary>
        /// <param name="aplicaPrecoAtacado">O preço é o da maior faixa de atacado que a quantidade
        /// alcança (quantidade e preço da faixa acima de zero); sem ele, o preço de venda.</param>
        public DAVItem RetornaDadosItem(int cdEmpresa, int cdFilial, long cdEAN, bool aplicaPrecoAtacado, decimal qtd)
        {
            SqlParameter[] Parametros = {
                new SqlParameter("@cdEmpresa", cdEmpresa),
                new SqlParameter("@cdFilial", cdFilial),
                new SqlParameter("@cdEAN", cdEAN)};

            DataTable dt = Dados.SelectSQL("SELECT tbProduto.cdSuperProduto, tbSuperProduto.nmProdutoPDV, tbSuperProduto.vlVenda, " +
                "tbSuperProduto.AtacadoQtde, tbSuperProduto.AtacadoPreco, tbSuperProduto.AtacadoQtde2, tbSuperProduto.AtacadoPreco2, " +
                "tbSuperProduto.AtacadoQtde3, tbSuperProduto.AtacadoPreco3, COALESCE(tbProdutoVenda.qtVenda, 1) AS qtVenda " +
                "FROM tbProduto " +
                "INNER JOIN tbSuperProduto ON tbProduto.cdEmpresa = tbSuperProduto.cdEmpresa AND " +
                "tbProduto.cdFilial = tbSuperProduto.cdFilial AND tbProduto.cdSuperProduto = tbSuperProduto.cdSuperProduto " +
                "LEFT JOIN tbProdutoVenda ON tbProdutoVenda.cdEmpresa = tbProduto.cdEmpresa AND " +
                "tbProdutoVenda.cdProduto = tbProduto.cdProduto AND tbProdutoVenda.cdEAN = @cdEAN " +
                "WHERE tbProduto.cdEmpresa = @cdEmpresa AND tbProduto.cdFilial = @cdFilial " +
                "AND (tbProdutoVenda.cdEAN IS NOT NULL OR tbProduto.cdProduto = @cdEAN) " +
                "ORDER BY tbProdutoVenda.cdEAN DESC", "tb", Parametros);

            if (dt.Rows.Count == 0)
                return null;

            // A linha do EAN vem antes da do código do produto (null fica por último).
            DataRow dr = dt.Rows[0];
            DAVItem item = new DAVItem()
            {
                CdEAN = cdEAN,
                CdProdutoPedido = Convert.ToInt32(dr["cdSuperProduto"]),
                NmProduto = dr["nmProdutoPDV"].ToString(),
                VlProduto = Convert.ToDecimal(Rotinas.NZ(dr["vlVenda"], 0)),
                QtPedido = qtd * Convert.ToDecimal(dr["qtVenda"])
            };

            int qtAlcancada = 0;
            foreach (string faixa in new[] { "", "2", "3" })
            {
                int qtFaixa = Convert.ToInt32(Rotinas.NZ(dr["AtacadoQtde" + faixa], 0));
                decimal vlFaixa = Convert.ToDecimal(Rotinas.NZ(dr["AtacadoPreco" + faixa], 0));
                if (aplicaPrecoAtacado && qtFaixa > qtAlcancada && vlFaixa > 0 && item.QtPedido >= qtFaixa)
                {
                    item.VlProduto = vlFaixa;
                    qtAlcancada = qtFaixa;
                }
            }

            return item;
        }
    }
}
