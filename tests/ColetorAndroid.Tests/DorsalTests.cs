/*
 * Tests the Dorsal module against both SQL Server and MySQL: the same login and order-slip flow
 * runs once per TipoSGBD. Dorsal resets the device, writes BancoDorsal.txt for the chosen server
 * and upserts the branch row whose name the login shows. Screen rows are read back as text through
 * Linhas, and the pedido tables are queried to check what the slip saved, including cancelled
 * lines.
 */
using System.Linq;
using Android.Host;
using Android.Widget;
using ColetorAndroid.ValreBex.DB;
using ColetorAndroid.ValreBex.Formularios;
using Xunit;

namespace ColetorAndroid.Tests
{
    public class DorsalTests
    {
        static void Dorsal(Global.TipoSGBD sgbd)
        {
            Aparelho.Novo();
            BancoTeste.Configurar("BancoDorsal.txt", sgbd);
            // The branch row must exist so the logged-in user's Filial.Nome resolves to LOJA
            // DORSAL.
            BancoTeste.Sql($"replace into tbFilial (cdFilial, cdEmpresa, nmFilial) values ({BancoTeste.Filial}, {BancoTeste.Empresa}, 'LOJA DORSAL')");
        }

        [Theory]
        [InlineData(Global.TipoSGBD.SQLServer)]
        [InlineData(Global.TipoSGBD.MySQL)]
        public void LoginComSenhaCertaEErrada(Global.TipoSGBD sgbd)
        {
            Dorsal(sgbd);
            BancoTeste.Usuario(1101, "GARCOM", "123");
            // Clearing the user first lets the null check after the bad password prove that
            // nothing was logged in.
            Global.UsuarioDorsal = null;
            Aparelho.Abrir(typeof(ConfiguraBancoDorsal));
            Aparelho.Digitar(Resource.Id.editTextConta, "GARCOM");
            Aparelho.Digitar(Resource.Id.editTextSenhaOperador, "124");
            Aparelho.Tocar(Resource.Id.btnOk);
            Assert.Equal("Conta ou senha inválida.", Aparelho.Dialogo);
            Assert.Null(Global.UsuarioDorsal);
            Aparelho.Responder("OK");
            // The account is typed in lower case and still logs in, so the lookup ignores case.
            Aparelho.Digitar(Resource.Id.editTextConta, "garcom");
            Aparelho.Digitar(Resource.Id.editTextSenhaOperador, "123");
            Aparelho.Tocar(Resource.Id.btnOk);
            Assert.IsType<ColetorComanda>(Screens.Atual);
            Assert.Equal(1101, Global.cdOperador);
            Assert.Equal("LOJA DORSAL", Global.UsuarioDorsal.Filial.Nome);
        }

        /// <summary>
        /// Joins the TextViews of each row with " | ". A list with no adapter yields an empty
        /// array.
        /// </summary>
        static string[] Linhas(int lista)
        {
            var l = Aparelho.View<ListView>(lista);
            return Enumerable.Range(0, l.Adapter?.Count ?? 0)
                .Select(i => string.Join(" | ", l.Linha(i).Todos().OfType<TextView>().Select(t => t.Text))).ToArray();
        }

        /// <summary>
        /// Abre a comanda, lança um produto pelo EAN (3 alcançam a faixa de atacado) e outro pela
        /// BuscaProduto (todas as palavras, em qualquer dos dois nomes; só faixas com quantidade e
        /// preço), lança de novo o primeiro com 1, recusa um EAN desconhecido e cancela a linha
        /// escolhida do produto que está duas vezes na comanda.
        /// </summary>
        [Theory]
        [InlineData(Global.TipoSGBD.SQLServer)]
        [InlineData(Global.TipoSGBD.MySQL)]
        public void ComandaLancaBuscaECancela(Global.TipoSGBD sgbd)
        {
            Dorsal(sgbd);
            BancoTeste.Produto(9201, 7890000092017, "SUCO XT", 6);
            BancoTeste.Produto(9202, 7890000092024, "PASTEL DE QUEIJO XT", 8.5m);
            BancoTeste.Produto(9203, 7890000092031, "PASTEL DE CARNE XT", 8);
            // Juice drops to 5 from 3 units. The pastry has one band with both quantity and price
            // (6 at 7) and two incomplete bands. The pastry also gets a shorter PDV name, which
            // the screens display. Deleting slip 77 beforehand keeps the list empty when it opens.
            BancoTeste.Sql("update tbSuperProduto set AtacadoQtde = 3, AtacadoPreco = 5 where cdEmpresa = 10 and cdSuperProduto = 9201; " +
                "update tbSuperProduto set nmProdutoPDV = 'PASTEL QJ XT', AtacadoQtde = 6, AtacadoPreco = 7, AtacadoQtde2 = 12, AtacadoPreco2 = 0, " +
                "AtacadoQtde3 = 0, AtacadoPreco3 = 5 where cdEmpresa = 10 and cdSuperProduto = 9202; " +
                "delete from tbPedidoItem where cdFilial = 1 and cdComanda = 77; delete from tbPedido where cdFilial = 1 and ComandaFicha = 77");
            Global.UsuarioDorsal = new ValreBex.Entidades.Usuario { Codigo = 1101 };
            Global.cdOperador = 1101;
            Global.NmOperador = "GARCOM";

            Aparelho.Abrir(typeof(ColetorComanda));
            Assert.Equal("Operador: 1101 - GARCOM", Aparelho.View<TextView>(Resource.Id.textViewOperador).Text);
            Aparelho.Ler(Resource.Id.editTextComanda, "77");
            Assert.Empty(Linhas(Resource.Id.listViewProdutos));
            // The quantity is typed before the EAN, so the first juice line is 3 units at the
            // wholesale 5.
            Aparelho.Digitar(Resource.Id.editTextQtde, "3");
            Aparelho.Ler(Resource.Id.editTextEAN, "7890000092017");

            Aparelho.Tocar(Resource.Id.btnBuscar);
            Assert.IsType<BuscaProduto>(Screens.Atual);
            // All three words occur in "PASTEL DE QUEIJO XT", while the meat pastry lacks
            // "queijo". Only the complete band is listed.
            Aparelho.Digitar(Resource.Id.editTextPropedadeLayourAgregarDesconto, "queijo xt pastel");
            Aparelho.Tocar(Resource.Id.buttonRotinaExecuta);
            // string.Format uses the current culture, so the expected text matches however the
            // screen formats N2.
            Assert.Equal(new[] { string.Format("PASTEL QJ XT\n\tPreço: R$ {0:N2}\n\ta partir de 6: R$ {1:N2}", 8.5m, 7m) }, Linhas(Resource.Id.listViewMenu));
            Aparelho.ClicarLinha(Resource.Id.listViewMenu, 0);
            Aparelho.Tocar(Resource.Id.buttonRotinaProximo);

            Assert.IsType<ColetorComanda>(Screens.Atual);
            // No quantity is typed this time, so the line gets 1 unit at the regular 6.
            Aparelho.Ler(Resource.Id.editTextEAN, "7890000092017");
            Assert.Equal(new[] { string.Format("SUCO XT | {0:N3} x R$ {1:N2}", 3m, 5m), string.Format("PASTEL QJ XT | {0:N3} x R$ {1:N2}", 1m, 8.5m),
                string.Format("SUCO XT | {0:N3} x R$ {1:N2}", 1m, 6m) }, Linhas(Resource.Id.listViewProdutos));

            Aparelho.Ler(Resource.Id.editTextEAN, "7890000099999");
            Assert.Equal("Produto não encontrado ou sem preço!", Aparelho.Dialogo);
            Aparelho.Responder("OK");

            // Long-pressing row 0 and answering SIM cancels the first juice line and removes it
            // from the list.
            Aparelho.ClicarLinha(Resource.Id.listViewProdutos, 0, true);
            Aparelho.Responder("SIM");
            Assert.Equal(new[] { string.Format("PASTEL QJ XT | {0:N3} x R$ {1:N2}", 1m, 8.5m), string.Format("SUCO XT | {0:N3} x R$ {1:N2}", 1m, 6m) },
                Linhas(Resource.Id.listViewProdutos));
            var itens = Dal.Dados.SelectSQL("select cdProdutoEAN, qtPedido, inCancelado from tbPedidoItem where cdFilial = 1 and cdComanda = 77 order by cdItem", "t");
            // The cancelled line stays in tbPedidoItem with inCancelado True. The line added
            // through the search stores 9202 in cdProdutoEAN.
            Assert.Equal("7890000092017:3:True 9202:1:False 7890000092017:1:False",
                string.Join(" ", itens.Rows.Cast<System.Data.DataRow>().Select(r => $"{r[0]}:{(decimal)r[1]:0}:{r[2]}")));
            Assert.Empty(Ui.Erros);
        }
    }
}
