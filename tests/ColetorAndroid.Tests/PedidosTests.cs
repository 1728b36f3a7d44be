/*
 * Exercises the commercial order flow. It covers refreshing local SQLite copies of clients,
 * conditions, sellers, products and EANs from the central database, taking an order through the
 * header and item screens, and sending pending orders back. Iniciar gives a new device with an
 * operator on MenuPedidos, Cadastros seeds fixed central rows, deleting them first so reruns
 * match, and Local reads a whole local table. Salvar writes orders straight to the local database
 * so the sending test does not depend on the screens. Expected values follow the price table
 * factor 1.1 and the 12-unit box of product 8102.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Host;
using Android.Widget;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.ColetorComercial.DB;
using ColetorAndroid.ColetorComercial.Formularios;
using ColetorAndroid.Dal;
using Xunit;
using Telas = ColetorAndroid.ColetorComercial.Formularios;

namespace ColetorAndroid.Tests
{
    public class PedidosTests
    {
        /// <summary>
        /// EANs of products 8101 and 8102, seeded by Cadastros.
        /// </summary>
        const long Ean1 = 7890000081011, Ean2 = 7890000081028;

        /// <summary>A fresh device whose local SQLite lives in its data folder, the central database and an operator, on MenuPedidos.</summary>
        static void Iniciar(bool offline = false)
        {
            Aparelho.Novo();
            BancoTeste.Configurar();
            Global.cdOperador = 1;
            Global.NmOperador = "TESTE";
            // UsuarioLormetia carries the offline flag that UsuarioOfflineNaoAtualizaCadastros
            // relies on.
            Global.UsuarioLormetia = new Usuario { Codigo = 1, UsuarioOffLine = offline };
            Aparelho.Abrir(typeof(MenuPedidos));
        }

        /// <summary>Two clients on a price table with factor 1.1, a condition, a seller, two products (the second in boxes of 12).</summary>
        static void Cadastros()
        {
            // Deletes by the fixed keys before inserting, so the inserts do not clash with a
            // previous run.
            BancoTeste.Sql("delete from tbPessoaComercial where cdPessoaComercial in (8001, 8002); delete from tbTabelaPreco where cdTabela = 801; " +
                "delete from tbCondicaoPagamento where cdCondicao = 801; delete from tbVendedor where cdVendedor = 801; delete from tbEmbalagemSuperProduto where cdSuperProduto = 8102");
            BancoTeste.Sql("insert into tbTabelaPreco values (801, 'ATACADO', 1.1); insert into tbCondicaoPagamento values (801, '30 DIAS'); insert into tbVendedor values (801, 'JOAO'); " +
                "insert into tbPessoaComercial values (8001, 'MERCADO PEDIDO TESTE', 11222333000181, '11.222.333/0001-81', 'RUA A', 801, 801), (8002, 'PADARIA SOL', 98765432100, '987.654.321-00', null, 801, 801)");
            BancoTeste.Produto(8101, Ean1, "ARROZ PEDIDO", 10);
            BancoTeste.Produto(8102, Ean2, "FEIJAO PEDIDO", 2.5m);
            // Product 8102 gets two packagings, CX of 12 and FD of 24, and the refresh is expected
            // to pick CX.
            BancoTeste.Sql("insert into tbEmbalagemSuperProduto values (10, 8102, 'CX', 12), (10, 8102, 'FD', 24)");
        }

        /// <summary>
        /// Reads every row of the local table for T, blocking on the async call with Result.
        /// </summary>
        static List<T> Local<T>() where T : new() => new AcessoDados<T>().GetItemsAsync().Result;

        [Fact]
        public void AtualizaCadastrosSubstituiOsLocaisERegistraAsContagens()
        {
            Iniciar();
            Cadastros();
            // A local client absent from the central database must be dropped by the refresh.
            new AcessoDados<Cliente>().SaveItemAsync(new Cliente { cdPessoaComercial = 99999, nmPessoa = "ANTIGO" }).Wait();
            Aparelho.Tocar(Resource.Id.btnAtualizaCadastros);

            // Expected counts come from the central database itself, so the message is checked
            // against whatever rows exist; products count only those with a sale row for company
            // 10.
            int clientes = Convert.ToInt32(Dados.SelectSQL("select count(*) from tbPessoaComercial"));
            int produtos = Convert.ToInt32(Dados.SelectSQL("select count(*) from tbProduto p join tbSuperProdutoVenda v on v.cdEmpresa = p.cdEmpresa and v.cdSuperProduto = p.cdSuperProduto where p.cdEmpresa = 10"));
            Assert.Equal($"Cadastros atualizados!\nClientes: {clientes}\nProdutos: {produtos}", Aparelho.Dialogo);
            Assert.DoesNotContain(Local<Cliente>(), c => c.cdPessoaComercial == 99999);
            var cliente = Local<Cliente>().Single(c => c.cdPessoaComercial == 8001);
            // Client 8001 carries its table's name and factor and its condition, all copied from
            // the central rows.
            Assert.Equal((11222333000181L, "ATACADO", 1.1m, 801, "30 DIAS"), (cliente.CpfCnpj, cliente.nmTabela, cliente.Fator, cliente.cdCondicao, cliente.nmCondicao));
            Assert.Contains(Local<CondicoesPgto>(), c => c.CdCondicao == 801 && c.NmCondicao == "30 DIAS");
            Assert.Contains(Local<Vendedor>(), v => v.cdVendedor == 801 && v.Nome == "JOAO");
            var caixa = Local<Produto>().Single(p => p.cdProduto == 8102);
            // The local product takes the CX box of 12, shown as CX-12, with vlVenda 2.5 × 12 =
            // 30. The table factor is not applied here; it appears only in the order prices.
            Assert.Equal(("FEIJAO PEDIDO", "CX", 12m, "CX-12", 30m), (caixa.nmProduto, caixa.cdEmbalagem, caixa.qtEmbalagem, caixa.Embalagem, caixa.vlVenda));
            Assert.Equal(8102, Local<EANs>().Single(e => e.cdEAN == Ean2).cdProduto);
            // There is exactly one refresh record, holding the central counts and today's date.
            var cadastro = Local<Cadastro>().Single();
            Assert.Equal((clientes, produtos, DateTime.Today), (cadastro.qtClientes, cadastro.qtProdutos, cadastro.dtCadastro.Date));
            Aparelho.Responder("OK");
        }

        [Fact]
        public void UsuarioOfflineNaoAtualizaCadastros()
        {
            Iniciar(offline: true);
            Aparelho.Tocar(Resource.Id.btnAtualizaCadastros);
            // Offline, the refresh stops with a message and records nothing.
            Assert.Contains("offline", Aparelho.Dialogo);
            Assert.Empty(Local<Cadastro>());
            Aparelho.Responder("OK");
        }

        [Fact]
        public void PedidoTomadoPeloCabecalhoEItensApareceEmPedidosEnoDetalhe()
        {
            Iniciar();
            Cadastros();
            Aparelho.Tocar(Resource.Id.btnAtualizaCadastros);
            Aparelho.Responder("OK");
            Aparelho.Tocar(Resource.Id.btnPedidos);
            Aparelho.Tocar(Resource.Id.btnNovo);
            Assert.IsType<PedidoCabecalho>(Screens.Atual);

            // Words out of order, with a double space and a dot, still find MERCADO PEDIDO TESTE.
            Aparelho.Digitar(Resource.Id.txtCliente, "pedido  teste.mercado");
            Aparelho.Tocar(Resource.Id.btnOk);
            Assert.Contains("MERCADO PEDIDO TESTE", Aparelho.View<TextView>(Resource.Id.lblInfo).Text);
            // A formatted CPF finds the second client, and this later choice becomes the order's
            // client.
            Aparelho.Digitar(Resource.Id.txtCliente, "987.654.321-00");
            Aparelho.Tocar(Resource.Id.btnOk);
            Assert.Contains("PADARIA SOL", Aparelho.View<TextView>(Resource.Id.lblInfo).Text);
            Aparelho.Digitar(Resource.Id.txtNomePedido, "PEDIDO TESTE");
            Aparelho.Tocar(Resource.Id.btnFinaliza);
            Assert.IsType<Telas.PedidoItem>(Screens.Atual);

            // 2 x (10 x 1.1) + 1.5 x (12 x 2.5 x 1.1) = 22 + 49.5; a terceira linha (o arroz de novo) é a excluída.
            Aparelho.Digitar(Resource.Id.editTextQtde, "2");
            // Ler ends with Enter, adding the item with the quantity typed just before it.
            Aparelho.Ler(Resource.Id.editTextEAN, Ean1.ToString());
            Aparelho.Digitar(Resource.Id.editTextQtde, "1,5");
            Aparelho.Ler(Resource.Id.editTextEAN, Ean2.ToString());
            Aparelho.Ler(Resource.Id.editTextEAN, Ean1.ToString());
            // A long click on the third line asks for deletion, and SIM removes it, leaving two
            // lines.
            Aparelho.ClicarLinha(Resource.Id.listViewProdutos, 2, true);
            Aparelho.Responder("SIM");
            Assert.Equal(2, Aparelho.View<ListView>(Resource.Id.listViewProdutos).Adapter.Count);
            Aparelho.Tocar(Resource.Id.btnFinaliza);

            Assert.IsType<Pedidos>(Screens.Atual);
            var pedido = Local<Pedido>().Single();
            // Expected values are client 8002 (the last one chosen), its condition 801, seller -1
            // since none was picked, total 22 + 49.5 = 71.5, two items, the test branch, and not
            // yet sent.
            Assert.Equal((8002, 801, -1, 71.5m, 2m, BancoTeste.Filial, false), (pedido.cdPessoaComercial, pedido.cdCondicao, pedido.cdVendedor, pedido.vlTotal, pedido.qtItens, pedido.cdPessoaFilial, pedido.Sincronizado));
            // Pending orders are listed with a leading space and the <PENDENTE> tag before the
            // name.
            Assert.StartsWith(" <PENDENTE> PEDIDO TESTE", Aparelho.TextoDaLinha(Resource.Id.listViewPedidos, 0));

            Aparelho.ClicarLinha(Resource.Id.listViewPedidos, 0);
            Assert.IsType<PedidoDetalhe>(Screens.Atual);
            Assert.Equal("<PENDENTE> PEDIDO TESTE", Aparelho.View<TextView>(Resource.Id.textViewTitulo).Text);
            Assert.StartsWith(" FEIJAO PEDIDO (CX-12)", Aparelho.TextoDaLinha(Resource.Id.listViewProdutos, 1));
            // Leaving the detail returns to Pedidos as the only screen.
            Aparelho.Tocar(Resource.Id.btnSair);
            Assert.IsType<Pedidos>(Screens.Pilha.Single());
            // No UI exception may be recorded during the whole flow.
            Assert.Empty(Ui.Erros);
        }

        [Fact]
        public void ItemRecusaEANDesconhecidoQuantidadeRuimEPedidoVazio()
        {
            Iniciar();
            // Product and EAN are saved locally without a refresh, so the item screen works with
            // no central rows.
            new AcessoDados<Produto>().SaveItemAsync(new Produto { cdProduto = 1, nmProduto = "CAFE", Embalagem = "UN", vlVenda = 10 }).Wait();
            new AcessoDados<EANs>().SaveItemAsync(new EANs { cdEAN = 789, cdProduto = 1 }).Wait();
            // The item screen is started directly with the header's extras: factor 2 as text in
            // the current culture, client 5, name X and seller -1.
            Ui.Run(() => Application.Context.StartActivity(new Intent(Application.Context, typeof(Telas.PedidoItem))
                .PutExtra("fator", 2m.ToString()).PutExtra("cdPessoaComercial", 5).PutExtra("nmPedido", "X").PutExtra("cdVendedor", -1)));
            var itens = Aparelho.View<ListView>(Resource.Id.listViewProdutos);

            Aparelho.Ler(Resource.Id.editTextEAN, "123");
            Assert.Equal("EAN não encontrado", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            // A zero quantity is refused even for a known EAN.
            Aparelho.Digitar(Resource.Id.editTextQtde, "0");
            Aparelho.Ler(Resource.Id.editTextEAN, "789");
            Assert.Equal("Quantidade inválida", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            Aparelho.Tocar(Resource.Id.btnFinaliza);
            Assert.Equal("Pedido sem itens!", Aparelho.Dialogo);
            Aparelho.Responder("OK");

            Aparelho.Digitar(Resource.Id.editTextQtde, "1");
            Aparelho.Ler(Resource.Id.editTextEAN, "789");
            Assert.StartsWith(" CAFE (UN)", Aparelho.TextoDaLinha(Resource.Id.listViewProdutos, 0));
            // Long click through the list itself on the UI thread; SIM then deletes the only item.
            Ui.Run(() => itens.ClicarLinha(0, true));
            Aparelho.Responder("SIM");
            Assert.Equal(0, Aparelho.View<ListView>(Resource.Id.listViewProdutos).Adapter.Count);
            // Leaving the items returns to the header and saves no order.
            Aparelho.Tocar(Resource.Id.btnSair);
            Assert.IsType<PedidoCabecalho>(Screens.Atual);
            Assert.Empty(Local<Pedido>());
        }

        [Fact]
        public void EnviaCadaPedidoNumaTransacaoEMarcaSincronizadoComOCodigo()
        {
            Iniciar();
            Cadastros();
            // Product 8199 is removed from the central database so the order holding it fails when
            // sent.
            BancoTeste.Sql("delete from tbProduto where cdEmpresa = 10 and cdProduto = 8199");
            // The dates fix the sending order: BOM first, then RUIM.
            Salvar("BOM", new DateTime(2026, 1, 1), 8101, 8102);
            Salvar("RUIM", new DateTime(2026, 1, 2), 8199);
            Aparelho.Tocar(Resource.Id.btnEnviaPedidos);

            // Only one order was sent, and RUIM's failure does not undo BOM.
            Assert.StartsWith("Pedidos enviados: 1\n", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            var bom = Local<Pedido>().Single(p => p.nmPedido == "BOM");
            Assert.True(bom.Sincronizado);
            // Reads both the header total and the sum of item quantity × price for the central
            // order whose code was written back to BOM.
            var central = Dados.SelectSQL("select cdPessoaComercial, cdVendedor, vlTotal, (select sum(qtPedido * vlProduto) from tbPedidoItem i where i.cdEmpresa = p.cdEmpresa " +
                "and i.cdFilial = p.cdFilial and i.cdPedido = p.cdPedido) as itens from tbPedido p where cdEmpresa = 10 and cdFilial = 1 and cdPedido = @cd", "t",
                new[] { new SqlParameter("@cd", bom.cdPedido) }).Rows[0];
            // Each order has one item per product at 2 × 12.5 = 25, so BOM's two products give 50
            // in both places.
            Assert.Equal((8001, 801, 50m, 50m), (Convert.ToInt32(central["cdPessoaComercial"]), Convert.ToInt32(central["cdVendedor"]), Convert.ToDecimal(central["vlTotal"]), Convert.ToDecimal(central["itens"])));
            Assert.False(Local<Pedido>().Single(p => p.nmPedido == "RUIM").Sincronizado);
            // RUIM stays unsent locally and has no central header, so nothing of it was kept.
            Assert.Equal(0, Convert.ToInt32(Dados.SelectSQL("select count(*) from tbPedido where nmPedido = 'RUIM'")));
        }

        /// <summary>A local order of client 8001 and seller 801 with one item of 2 x 12.50 per product, dated so the sending order is known.</summary>
        static void Salvar(string nome, DateTime data, params int[] produtos)
        {
            // Id is the name, so order names must be unique within a test.
            var pedido = new Pedido { Id = nome, nmPedido = nome, dtPedido = data, cdPessoaFilial = 1, cdPessoaComercial = 8001, cdCondicao = 801, cdVendedor = 801 };
            foreach (int p in produtos)
                pedido.AdicionaItem(new ColetorComercial.Classes.PedidoItem { cdProduto = p, nmProduto = "P" + p, cdEmbalagem = "UN", qtEmbalagem = 1, qtPedidoItem = 2, vlPedidoItem = 12.5m });
            // vlTotal is summed from the items here, since the order is saved without going
            // through the screens.
            pedido.vlTotal = pedido.Itens.Sum(i => i.qtPedidoItem * i.vlPedidoItem);
            new AcessoDados<Pedido>().SaveItemAsync(pedido).Wait();
        }
    }
}
