/*
 * Data access for comandas (order tickets). It adds and cancels products on the order tied to a
 * branch and ticket number, and links a ticket to an order. It also searches products by name
 * words, loads a ticket's open order, and resolves one item by EAN. Writes call stored procedures,
 * using EXEC when Banco.SGBD is SQL Server and CALL when it is MySQL; any other setting throws.
 * Reads build SQL text, run it through Dados.SelectSQL and map each row to a ComandaItem. Saved
 * items are flagged ItemJaInserido and search hits BuscandoProduto.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ColetorAndroid.ValreBex.Entidades;
using System.Data.SqlClient;
using ColetorAndroid.Util;
using ColetorAndroid.Dal;
using System.Text;
using MySql.Data.MySqlClient;

namespace ColetorAndroid.ValreBex.DB
{
    /// <summary>
    /// Holds no fields: every method builds its own parameters or SQL text, so one instance can
    /// serve any number of calls.
    /// </summary>
    public class DBComanda
    {



        public void InsereProdutoNoPedido(ComandaItem item, bool jaImpresso = false)
        {
            try
            {

                // ###########################################
                // ### Insere o Produto no pedido
                // ###########################################
                SqlParameter[] Parametros = {
                    new SqlParameter("@cdFilial", item.CdFilial),
                    new SqlParameter("@ComandaFicha", item.ComandaFicha),
                    new SqlParameter("@cdProduto", item.CdProduto),
                    new SqlParameter("@Qtde", item.Qtde),
                    new SqlParameter("@Valor", item.Valor),
                    new SqlParameter("@ObsPedido", (string.IsNullOrEmpty(item.ObsPedido) ? "" : item.ObsPedido)),
                    new SqlParameter("@ObsItem", (string.IsNullOrEmpty(item.ObsItem) ? "" : item.ObsItem)),
                    new SqlParameter("@JaImpresso", jaImpresso),
                    new SqlParameter("@cdItemCardapioOriginal", DBNull.Value),
                    new SqlParameter("@cdUsuario", Global.UsuarioDorsal.Codigo),
                    new SqlParameter("@nmProduto", item.NmProduto),
                    new SqlParameter {ParameterName = "@cdItem", SqlDbType = SqlDbType.Int, Value = 0, Direction = ParameterDirection.Output}};


                // @cdItemCardapioOriginal is always sent as DBNull, and @cdItem is declared as an
                // Int output starting at 0. Only the SQL Server text binds @cdItem with OUTPUT;
                // the MySQL CALL lists eleven arguments and leaves @cdItem out.
                switch (Banco.SGBD)
                {
                    case Global.TipoSGBD.SQLServer:
                        Dados.ComandoSQL("EXEC spPedidoComandaCardapio @cdFilial, @ComandaFicha, @cdProduto, @Qtde, @Valor, " +
                               "@ObsPedido, @ObsItem, @JaImpresso, @cdItemCardapioOriginal, @cdUsuario, @nmProduto, @cdItem OUTPUT", Parametros);
                        break;
                    case Global.TipoSGBD.MySQL:
                        Dados.ComandoSQL("CALL spPedidoComandaCardapio (@cdFilial, @ComandaFicha, @cdProduto, @Qtde, @Valor, " +
                                "@ObsPedido, @ObsItem, @JaImpresso, @cdItemCardapioOriginal, @cdUsuario, @nmProduto)", Parametros);
                        break;
                    default:
                        // Any SGBD value other than the two handled stops the insert before
                        // anything is sent to the database.
                        throw new Exception("SGBD não configurado!");
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Cancels a product on a ticket's order by calling spCancelaItemPedido with branch,
        /// ticket, product code and item.Qtde. How many units or rows that removes is decided by
        /// the procedure.
        /// </summary>
        public void CancelaProdutoNoPedido(ComandaItem item)
        {
            try
            {
                SqlParameter[] Parametros = {
                    new SqlParameter("@cdFilial", item.CdFilial),
                    new SqlParameter("@ComandaFicha", item.ComandaFicha),
                    new SqlParameter("@cdProduto", item.CdProduto),
                    new SqlParameter("@Qtde", item.Qtde)};


                switch (Banco.SGBD)
                {
                    case Global.TipoSGBD.SQLServer:
                        Dados.ComandoSQL("EXEC spCancelaItemPedido @cdFilial, @ComandaFicha, @cdProduto, @Qtde ", Parametros);
                        break;
                    case Global.TipoSGBD.MySQL:
                        Dados.ComandoSQL("CALL spCancelaItemPedido (@cdFilial, @ComandaFicha, @cdProduto, @Qtde) ", Parametros);
                        break;
                    default:
                        throw new Exception("SGBD não configurado!");
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Links ticket ComandaFicha in branch cdFilial to an order through
        /// spInsereComandaDoPedido. Like the other writers it returns nothing and reports failures
        /// only as exceptions.
        /// </summary>
        public void InsereComandaDoPedido(int cdFilial, int ComandaFicha)
        {
            try
            {
                SqlParameter[] Parametros = {
                    new SqlParameter("@cdFilial", cdFilial),
                    new SqlParameter("@ComandaFicha", ComandaFicha)};

                switch (Banco.SGBD)
                {
                    case Global.TipoSGBD.SQLServer:
                        Dados.ComandoSQL("EXEC spInsereComandaDoPedido @cdFilial, @ComandaFicha",Parametros);
                        break;
                    case Global.TipoSGBD.MySQL:
                        Dados.ComandoSQL("CALL spInsereComandaDoPedido (@cdFilial, @ComandaFicha)",  Parametros);
                        break;
                    default:
                        throw new Exception("SGBD não configurado!");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Finds products of one company and branch whose PDV name or full name contains every word
        /// of texto. It returns one ComandaItem per super product, with its price lines in
        /// txValores.
        /// </summary>
        public List<ComandaItem> BuscaEANsPorNome(int cdEmpresa, int cdFilial, string texto)
        {

            List<ComandaItem> lstItens = new List<ComandaItem>();
            var sbTextoFiltro = new StringBuilder();
            // Spaces and dots both separate words: "coca cola" gives "coca" and "cola", each
            // adding its own AND clause, so a product must match both. Consecutive separators
            // yield an empty word, whose LIKE '%%' matches any non-null name. A null texto throws
            // here.
            String[] arrTextoBusca = texto.Replace(" ", ".").Split(".", StringSplitOptions.None);
            foreach (String textoBusca in arrTextoBusca)
            {
                // Quotes in each word are escaped before it is pasted into the SQL text. MySQL
                // uses MySqlHelper.EscapeString; other servers double single quotes, so "d'agua"
                // becomes "d''agua".
                string textoSeguro = Banco.SGBD == Global.TipoSGBD.MySQL
                    ? MySqlHelper.EscapeString(textoBusca)
                    : textoBusca.Replace("'", "''");
                // Each word must appear in nmProdutoPDV or nmProduto, but different words may
                // match different columns.
                sbTextoFiltro.Append(" AND (tbSuperProduto.nmProdutoPDV LIKE '%" + textoSeguro + "%' OR " +
                                    "tbSuperProduto.nmProduto LIKE '%" + textoSeguro + "%') ");
            }

            // Grouping by super product and taking MIN(cdProduto) collapses the tbProduto rows
            // that share one super product into a single hit carrying the lowest product code.
            // cdEmpresa and cdFilial are integers, so they go straight into the text.
            DataTable dt = Dados.SelectSQL(
                $"SELECT " +
                $"tbSuperProduto.cdSuperProduto, " +
                $"tbSuperProduto.nmProdutoPDV, " +
                $"tbSuperProduto.vlVenda, " +
                $"tbSuperProduto.AtacadoQtde, " +
                $"tbSuperProduto.AtacadoPreco, " +
                $"tbSuperProduto.AtacadoQtde2, " +
                $"tbSuperProduto.AtacadoPreco2, " +
                $"tbSuperProduto.AtacadoQtde3, " +
                $"tbSuperProduto.AtacadoPreco3, " +
                $"MIN(tbProduto.cdProduto) as cdProduto " +
                $"FROM tbProduto " +
                $"INNER JOIN  tbSuperProduto ON " +
                $"tbProduto.cdEmpresa = tbSuperProduto.cdEmpresa AND " +
                $"tbProduto.cdFilial = tbSuperProduto.cdFilial AND " +
                $"tbProduto.cdSuperProduto = tbSuperProduto.cdSuperProduto " +
                $"WHERE tbProduto.cdEmpresa = {cdEmpresa} AND tbProduto.cdFilial = {cdFilial} {sbTextoFiltro} " +
                $"GROUP BY " +
                $"tbSuperProduto.cdSuperProduto, " +
                $"tbSuperProduto.nmProdutoPDV, " +
                $"tbSuperProduto.vlVenda, " +
                $"tbSuperProduto.AtacadoQtde, " +
                $"tbSuperProduto.AtacadoPreco, " +
                $"tbSuperProduto.AtacadoQtde2, " +
                $"tbSuperProduto.AtacadoPreco2, " +
                $"tbSuperProduto.AtacadoQtde3, " +
                $"tbSuperProduto.AtacadoPreco3 ", "tb");

            foreach (DataRow dr in dt.Rows)
            {
                // txValores starts with the retail price on its own tab-indented line, formatted
                // N2 under the current culture. For example, vlVenda 5 gives "Preço: R$ 5,00"
                // under pt-BR.
                ComandaItem item = new ComandaItem()
                {
                    CdProduto = Convert.ToInt64(dr["cdProduto"]),
                    NmProduto = dr["nmProdutoPDV"].ToString(),
                    BuscandoProduto = true,
                    txValores = $"\n\tPreço: R$ {(Convert.ToDecimal(Rotinas.NZ(dr["vlVenda"], 0))):N2}",
                };

                // A wholesale tier is appended only when both its quantity and its price are above
                // zero. With AtacadoQtde 12 and AtacadoPreco 4.5, the text gains "a partir de 12:
                // R$ 4,50" under pt-BR. The three tiers are checked independently, so an empty
                // first tier does not hide the second or third.
                if (Convert.ToInt32(Rotinas.NZ(dr["AtacadoQtde"], 0)) > 0 &&
                    Convert.ToDecimal(Rotinas.NZ(dr["AtacadoPreco"], 0)) > 0)
                {
                    item.txValores += $"\n\ta partir de {Convert.ToInt32(Rotinas.NZ(dr["AtacadoQtde"], 0))}: " +
                        $"R$ {(Convert.ToDecimal(Rotinas.NZ(dr["AtacadoPreco"], 0))):N2}";
                }
                if (Convert.ToInt32(Rotinas.NZ(dr["AtacadoQtde2"], 0)) > 0 &&
                    Convert.ToDecimal(Rotinas.NZ(dr["AtacadoPreco2"], 0)) > 0)
                {
                    item.txValores += $"\n\ta partir de {Convert.ToInt32(Rotinas.NZ(dr["AtacadoQtde2"], 0))}: " +
                        $"R$ {(Convert.ToDecimal(Rotinas.NZ(dr["AtacadoPreco2"], 0))):N2}";
                }
                if (Convert.ToInt32(Rotinas.NZ(dr["AtacadoQtde3"], 0)) > 0 &&
                    Convert.ToDecimal(Rotinas.NZ(dr["AtacadoPreco3"], 0)) > 0)
                {
                    item.txValores += $"\n\ta partir de {Convert.ToInt32(Rotinas.NZ(dr["AtacadoQtde3"], 0))}: " +
                        $"R$ {(Convert.ToDecimal(Rotinas.NZ(dr["AtacadoPreco3"], 0))):N2}";
                }

                lstItens.Add(item);

            }

            return lstItens;

        }


        /// <summary>
        /// Loads the open order of ticket comanda in branch cdFilial. It takes only orders that are
        /// not cancelled and have neither hrRegistro nor ComandaHrFechamento, and only their items
        /// that are not cancelled. COALESCE makes a null inCancelado count as not cancelled. The
        /// filter uses the branch but not the company.
        /// </summary>
        public Comanda BuscaPedidoAbertoPorComanda(int cdFilial, int comanda)
        {
            Comanda c = new Comanda()
            {
                CdFilial = cdFilial,
                ComandaFicha = comanda
            };

            DataTable dt = Dados.SelectSQL($"SELECT " +
                "tbPedido.cdEmpresa , " +
                "tbPedido.cdFilial , " +
                "tbPedido.cdPedido , " +
                "tbPedido.nrSeqPAF , " +
                "tbPedido.ComandaFicha , " +
                "tbPedidoItem.cdItem , " +
                "tbPedidoItem.cdProdutoEAN , " +
                "tbPedidoItem.qtPedido , " +
                "tbPedidoItem.vlProduto , " +
                "tbSuperProduto.nmProduto , " +
                "tbSuperProduto.nmProdutoPDV , " +
                "tbPedido.Obs as ObsPedido , " +
                "tbPedidoItem.Obs as ObsItem , " +
                "tbPedidoItem.cdComanda " +
                "FROM tbPedidoItem " +
                "INNER JOIN tbPedido ON " +
                "tbPedido.cdEmpresa = tbPedidoItem.cdEmpresa AND " +
                "tbPedido.cdFilial = tbPedidoItem.cdFilial AND " +
                "tbPedido.cdPedido = tbPedidoItem.cdPedido " +
                "INNER JOIN tbSuperProduto ON " +
                "tbSuperProduto.cdEmpresa = tbPedidoItem.cdEmpresa AND " +
                "tbSuperProduto.cdFilial = tbPedidoItem.cdFilial AND " +
                "tbSuperProduto.cdSuperProduto = tbPedidoItem.cdProdutoPedido " +
                "WHERE tbPedido.cdFilial = " + cdFilial +
                " AND tbPedido.ComandaFicha = " + comanda +
                " AND COALESCE(tbPedido.inCancelado, 0) = 0 " +
                "AND COALESCE(tbPedidoItem.inCancelado, 0) = 0 " +
                "AND tbPedido.hrRegistro IS NULL AND tbPedido.ComandaHrFechamento IS NULL ", "tb");

            // Each row is one order item; when no open order matches, the Comanda is returned with
            // only its branch and ticket set and no rows added.
            foreach (DataRow dr in dt.Rows)
            {

                // cdItem is converted to Int16, so a value above 32767 throws OverflowException.
                // CdProduto takes the item's EAN code, and ItemJaInserido marks the item as
                // already stored.
                c.Itens.Add(new ComandaItem()
                {
                    CdFilial = cdFilial,
                    ComandaFicha = comanda,
                    CdItem = Convert.ToInt16(dr["cdItem"]),
                    CdProduto = Convert.ToInt64(dr["cdProdutoEAN"]),
                    NmProduto = dr["nmProdutoPDV"].ToString(),
                    ObsItem = dr["ObsItem"].ToString(),
                    ObsPedido = dr["ObsPedido"].ToString(),
                    Qtde = Convert.ToDecimal(dr["qtPedido"]),
                    Valor = Convert.ToDecimal(dr["vlProduto"]),
                    ItemJaInserido = true
                });
            }

            return c;

        }

        /// <summary>
        /// Resolves an EAN into a priced ComandaItem through DBDAV.RetornaDadosItem for the
        /// configured company, passing qtd along. It returns null when no item comes back, or when
        /// the item's order product code or price is zero or less, so null covers both not found
        /// and unpriced.
        /// </summary>
        public ComandaItem BuscaItemPorEAN(int cdFilial, long cdEAN, decimal qtd)
        {
            DBDAV dbDav = new DBDAV();
            var item = dbDav.RetornaDadosItem(Banco.CdEmpresa, cdFilial, cdEAN, true, qtd);

            if (item != null && item.CdProdutoPedido > 0 && item.VlProduto > 0)
            {

                // CdProduto takes the EAN code of the returned item, and Qtde comes from its
                // QtPedido rather than directly from qtd.
                return new ComandaItem()
                {
                    CdFilial = cdFilial,
                    CdProduto = item.CdEAN,
                    NmProduto = item.NmProduto,
                    Valor = item.VlProduto,
                    Qtde = item.QtPedido
                };
            }
            else
                return null;

        }


    }
}
