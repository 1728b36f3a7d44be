/*
 * Hosts the order tools of the Comercial module. One button opens the local order list. Another
 * downloads customers, payment terms, salespeople, products and barcodes from the central database
 * into local SQLite tables; offline users may not do this. A third sends every unsynchronised
 * local order, oldest first. Each order goes in its own database transaction, and the central
 * order code is written back locally. Rows are mapped to local classes by matching column names to
 * property names. That is why the queries alias their columns.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.ColetorComercial.DB;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    /// <summary>
    /// Orders hub: the local order list, the download of the registers from the central database
    /// into SQLite and the sending of the orders not yet synchronised.
    /// </summary>
    [Activity(Label = "Pedidos", Icon = "@drawable/LogoComercial")]
    public class MenuPedidos : BaseActivity
    {
        Button btnPedidos, btnAtualizaCadastros, btnEnviaPedidos, btnSair;
        private TextView textViewOperador, textViewVersao;

        /// <summary>
        /// Appends the operator name and version to the labels and wires the four buttons; no data
        /// is loaded until a button is pressed.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.lyMenuPedidos);

            btnPedidos = FindViewById<Button>(Resource.Id.btnPedidos);
            btnAtualizaCadastros = FindViewById<Button>(Resource.Id.btnAtualizaCadastros);
            btnEnviaPedidos = FindViewById<Button>(Resource.Id.btnEnviaPedidos);
            btnSair = FindViewById<Button>(Resource.Id.btnSair);
            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text += Rotinas.VersaoColetor;

            btnPedidos.Click += BtnPedidos_Click;
            btnAtualizaCadastros.Click += BtnAtualizaCadastros_Click;
            btnEnviaPedidos.Click += BtnEnviaPedidos_Click;
            btnSair.Click += BtnSair_Click;
        }

        /// <summary>
        /// Opens the local order list and finishes this menu.
        /// </summary>
        private void BtnPedidos_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(Pedidos));
            Finish();
        }

        private void BtnSair_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(MenuComercial));
            Finish();
        }

        /// <summary>
        /// Reads every register from the central database first, so a failed read leaves the local
        /// rows as they were; then replaces the local rows and records the download in Cadastro.
        /// </summary>
        private async void BtnAtualizaCadastros_Click(object sender, EventArgs e)
        {
            // Any exception, from the offline check through the last save, ends in a dialog with
            // its message.
            try
            {
                // A user logged in from the local cache would hit the central database here, so
                // the download is refused before any query.
                if (Global.UsuarioLormetia.UsuarioOffLine)
                {
                    await Rotinas.ShowDialog(this, "Usuário offline, não é possível atualizar os cadastros!");
                    return;
                }

                // Customers with no price table get factor 1 through ISNULL, and the LEFT JOINs
                // keep customers without a table or condition.
                var clientes = Lista<Cliente>(Dados.SelectSQL(@"SELECT tbPessoaComercial.cdPessoaComercial, tbPessoaComercial.nmPessoa
                    , tbPessoaComercial.CpfCnpj, tbPessoaComercial.CpfCnpjFormatado, tbPessoaComercial.Endereco
                    , tbPessoaComercial.cdTabela, tbTabelaPreco.nmTabela, ISNULL(tbTabelaPreco.Fator, 1) AS Fator
                    , tbPessoaComercial.cdCondicao, tbCondicaoPagamento.nmCondicao
                    FROM tbPessoaComercial
                    LEFT OUTER JOIN tbTabelaPreco ON tbPessoaComercial.cdTabela = tbTabelaPreco.cdTabela
                    LEFT OUTER JOIN tbCondicaoPagamento ON tbPessoaComercial.cdCondicao = tbCondicaoPagamento.cdCondicao", "tbPessoaComercial"));
                // The aliases give the columns the exact property names, because Lista looks
                // properties up by column name.
                var condicoes = Lista<CondicoesPgto>(Dados.SelectSQL("SELECT cdCondicao AS CdCondicao, nmCondicao AS NmCondicao FROM tbCondicaoPagamento", "tbCondicaoPagamento"));
                var vendedores = Lista<Vendedor>(Dados.SelectSQL("SELECT cdVendedor, Nome FROM tbVendedor", "tbVendedor"));
                // One row per product with its smallest package (UN when it has none); the price is
                // the package's, and the factor and minimum are the wholesale ones of the price row.
                var produtos = Lista<Produto>(Dados.SelectSQL(@"SELECT tbProduto.cdProduto, tbProduto.cdSuperProduto
                    , dbo.fnNomeProduto(tbProduto.cdProduto, tbProduto.cdEmpresa) AS nmProduto
                    , ISNULL(tbEmbalagemSuperProduto.cdEmbalagem, 'UN') AS cdEmbalagem
                    , ISNULL(tbEmbalagemSuperProduto.qtEmbalagem, 1) AS qtEmbalagem
                    , dbo.fnNomeEmbalagem(ISNULL(tbEmbalagemSuperProduto.cdEmbalagem, 'UN'), ISNULL(tbEmbalagemSuperProduto.qtEmbalagem, 1)) AS Embalagem
                    , tbSuperProdutoVenda.vlVenda * ISNULL(tbEmbalagemSuperProduto.qtEmbalagem, 1) AS vlVenda
                    , 1 - ISNULL(tbSuperProdutoVenda.AtacadoDesconto, 0) / 100 AS Fator
                    , ISNULL(tbSuperProdutoVenda.AtacadoQtde, 0) AS QtMinima
                    FROM tbProduto
                    INNER JOIN tbSuperProdutoVenda ON tbProduto.cdSuperProduto = tbSuperProdutoVenda.cdSuperProduto AND tbProduto.cdEmpresa = tbSuperProdutoVenda.cdEmpresa
                    LEFT OUTER JOIN tbEmbalagemSuperProduto ON tbProduto.cdSuperProduto = tbEmbalagemSuperProduto.cdSuperProduto AND tbProduto.cdEmpresa = tbEmbalagemSuperProduto.cdEmpresa
                        AND tbEmbalagemSuperProduto.qtEmbalagem = (SELECT MIN(e.qtEmbalagem) FROM tbEmbalagemSuperProduto e WHERE e.cdSuperProduto = tbProduto.cdSuperProduto AND e.cdEmpresa = tbProduto.cdEmpresa)
                    WHERE tbProduto.cdEmpresa = @cdEmpresa", "tbProduto", new[] { new SqlParameter("@cdEmpresa", Banco.CdEmpresa) }));
                // Barcodes, like products, are limited to Banco.CdEmpresa. In the product query
                // above, a unit price of 2.50 with a smallest package of 12 is stored as vlVenda
                // 30.00. A product with no package row gets 'UN', quantity 1, and its unit price.
                var eans = Lista<EANs>(Dados.SelectSQL("SELECT cdEAN, cdProduto FROM tbProdutoVenda WHERE cdEmpresa = @cdEmpresa", "tbProdutoVenda",
                    new[] { new SqlParameter("@cdEmpresa", Banco.CdEmpresa) }));

                // The replacements run in sequence after all five reads have succeeded. If one
                // throws, the tables already replaced keep their new rows, the later ones keep
                // their old rows, and no Cadastro record is written.
                await Substitui(clientes);
                await Substitui(condicoes);
                await Substitui(vendedores);
                await Substitui(produtos);
                await Substitui(eans);
                // Records when the download happened and how many customers and products it
                // brought.
                await new AcessoDados<Cadastro>().SaveItemAsync(new Cadastro { dtCadastro = DateTime.Now, qtClientes = clientes.Count, qtProdutos = produtos.Count });

                await Rotinas.ShowDialog(this, $"Cadastros atualizados!\nClientes: {clientes.Count}\nProdutos: {produtos.Count}");
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        /// <summary>Each column goes to the property of the same name; a NULL leaves the property as it is.</summary>
        private static List<T> Lista<T>(DataTable dt) where T : new()
        {
            // Every column must match a public property of T with the same name. GetProperty is
            // case-sensitive, so "cdproduto" would not match "cdProduto". Values go through
            // Convert.ChangeType to the property's type; for example, a SQL decimal becomes a
            // double if the property is a double.
            var lista = new List<T>();
            var propriedades = dt.Columns.Cast<DataColumn>().ToDictionary(coluna => coluna, coluna => typeof(T).GetProperty(coluna.ColumnName));
            foreach (DataRow row in dt.Rows)
            {
                var item = new T();
                foreach (DataColumn coluna in dt.Columns)
                {
                    var propriedade = propriedades[coluna];
                    if (row[coluna] != DBNull.Value)
                        propriedade.SetValue(item, Convert.ChangeType(row[coluna], propriedade.PropertyType));
                }
                lista.Add(item);
            }
            return lista;
        }

        /// <summary>
        /// Empties the local table for T and then saves the new list, so an empty list leaves the
        /// table empty.
        /// </summary>
        private static async Task Substitui<T>(List<T> lista) where T : new()
        {
            var dados = new AcessoDados<T>();
            await dados.DeleteAllAsync();
            await dados.SaveAllItemAsync(lista);
        }

        /// <summary>
        /// Sends the orders one by one, each in its own transaction, and marks each as synchronised
        /// with the code the database gave. The first failure stops the sending; that order and the
        /// ones after it stay pending.
        /// </summary>
        private async void BtnEnviaPedidos_Click(object sender, EventArgs e)
        {
            // Declared outside the try so the error dialog can still report how many orders went
            // through before the failure.
            int enviados = 0;
            try
            {
                var dados = new AcessoDados<Pedido>();
                // Oldest orders by dtPedido go first, so a failure leaves the pending orders as a
                // contiguous newest group.
                foreach (var pedido in (await dados.GetItemsAsync()).Where(p => !p.Sincronizado).OrderBy(p => p.dtPedido))
                {
                    // EnviaPedido runs synchronously on this thread. The local record is marked
                    // and updated only after the central transaction has committed.
                    pedido.cdPedido = EnviaPedido(pedido);
                    pedido.Sincronizado = true;
                    await dados.UpdateItemAsync(pedido);
                    enviados++;
                }
                await Rotinas.ShowDialog(this, $"Pedidos enviados: {enviados}");
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, $"Pedidos enviados: {enviados}\n{ex.Message}");
            }
        }

        /// <summary>
        /// Inserts the order header, takes the new order code from ComandoSQL's out parameter, then
        /// inserts the items numbered 1, 2, 3... under that code. All of this happens inside one
        /// transaction that is committed at the end, or rolled back and rethrown on any error.
        /// </summary>
        private int EnviaPedido(Pedido pedido)
        {
            Dados.TransSQL();
            try
            {
                // The branch comes from the order itself, not from Banco.CdEmpresaFilial.
                // Registration time is the server's GETDATE(), and ComandaFicha and inCancelado
                // are fixed at 0.
                Dados.ComandoSQL(@"INSERT INTO tbPedido (cdEmpresa, cdFilial, ComandaFicha, cdUsuario, dtPedido, hrRegistro, inCancelado
                    , cdPessoaComercial, cdCondicao, cdVendedor, nmPedido, vlTotal)
                    VALUES (@cdEmpresa, @cdFilial, 0, @cdUsuario, @dtPedido, GETDATE(), 0, @cdPessoaComercial, @cdCondicao, @cdVendedor, @nmPedido, @vlTotal)",
                    new[]
                    {
                        new SqlParameter("@cdEmpresa", Banco.CdEmpresa),
                        new SqlParameter("@cdFilial", pedido.cdPessoaFilial),
                        new SqlParameter("@cdUsuario", Global.cdOperador),
                        new SqlParameter("@dtPedido", pedido.dtPedido),
                        new SqlParameter("@cdPessoaComercial", pedido.cdPessoaComercial),
                        new SqlParameter("@cdCondicao", pedido.cdCondicao),
                        // -1 means no salesperson.
                        new SqlParameter("@cdVendedor", pedido.cdVendedor > 0 ? (object)pedido.cdVendedor : DBNull.Value),
                        new SqlParameter("@nmPedido", pedido.nmPedido),
                        new SqlParameter("@vlTotal", pedido.vlTotal)
                    }, out long cdPedido);

                // Item numbers restart at 1 for each order; the pre-increment below makes the
                // first item 1.
                int cdItem = 0;
                foreach (var item in pedido.Itens)
                {
                    // cdProdutoPedido is looked up from tbProduto by the item's product code in
                    // the same company; a code not found there inserts NULL.
                    Dados.ComandoSQL(@"INSERT INTO tbPedidoItem (cdEmpresa, cdFilial, cdPedido, cdItem, cdProdutoEAN, cdProdutoPedido, nmProduto
                        , qtPedido, vlProduto, cdUsuario, inCancelado, cdEmbalagem, qtEmbalagem)
                        VALUES (@cdEmpresa, @cdFilial, @cdPedido, @cdItem, @cdProduto
                        , (SELECT cdSuperProduto FROM tbProduto WHERE cdEmpresa = @cdEmpresa AND cdProduto = @cdProduto)
                        , @nmProduto, @qtPedido, @vlProduto, @cdUsuario, 0, @cdEmbalagem, @qtEmbalagem)",
                        new[]
                        {
                            new SqlParameter("@cdEmpresa", Banco.CdEmpresa),
                            new SqlParameter("@cdFilial", pedido.cdPessoaFilial),
                            new SqlParameter("@cdPedido", cdPedido),
                            new SqlParameter("@cdItem", ++cdItem),
                            new SqlParameter("@cdProduto", item.cdProduto),
                            new SqlParameter("@nmProduto", item.nmProduto),
                            new SqlParameter("@qtPedido", item.qtPedidoItem),
                            new SqlParameter("@vlProduto", item.vlPedidoItem),
                            new SqlParameter("@cdUsuario", Global.cdOperador),
                            new SqlParameter("@cdEmbalagem", item.cdEmbalagem),
                            new SqlParameter("@qtEmbalagem", item.qtEmbalagem)
                        });
                }
                // The order and its items become visible together only here.
                Dados.CommitSQL();
                return Convert.ToInt32(cdPedido);
            }
            catch
            {
                // Undoes the header and any items already inserted, then rethrows so
                // BtnEnviaPedidos_Click stops with this order still pending.
                Dados.RollBackSQL();
                throw;
            }
        }
    }
}
