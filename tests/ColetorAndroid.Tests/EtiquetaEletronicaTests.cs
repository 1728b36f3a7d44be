/*
 * Drives the electronic-label screen EtiquetaEletronica end to end against an in-process
 * ServidorEtiquetas on loopback, and adds one product lookup through NAuditoriaPreco. The
 * constructor resets the device, loads the branch database, seeds product 91001 with the shared
 * EAN and starts the server on a free port. Abrir then writes the branch parameters that point the
 * screen at that port and opens the screen. Vincular types a label and the EAN and presses BUSCAR.
 * Assertions read both the device's dialog text and the server's Vinculos map, so each test checks
 * that the screen and the server agree.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Android.Host;
using Android.Widget;
using ColetorAndroid.ColetorLoja.Formularios;
using ColetorAndroid.ColetorLoja.Negocio;
using ColetorLojaApp.Entidades;
using EtiquetaServidor;
using Xunit;

namespace ColetorAndroid.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own device, database seed
    /// and server, and Dispose stops that server afterwards.
    /// </summary>
    public class EtiquetaEletronicaTests : IDisposable
    {
        /// <summary>
        /// EAN seeded for product 91001 and typed by Vincular; the server records it as the value
        /// bound to a label.
        /// </summary>
        const long Ean = 7890000091001;
        readonly ServidorEtiquetas servidor;

        public EtiquetaEletronicaTests()
        {
            Aparelho.Novo();
            BancoTeste.Configurar("BancoLoja.txt");
            BancoTeste.Produto(91001, Ean, "CAFÉ 500G", 18.90m);
            // Binding to port 0 lets the operating system pick a free port. The listener is
            // stopped at once so the label server can take that port.
            var livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            int porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            // The server accepts user coletor with password segredo and knows only labels 5001 and
            // 5002; ServidorRecusa expects any other label or password to be refused.
            servidor = new ServidorEtiquetas(porta, "coletor", "segredo", new[] { "5001", "5002" }).Iniciar();
        }

        public void Dispose() => servidor.Dispose();

        /// <summary>The label system's parameters of the branch, pointing at the stand-in server, and the screen opened by a Loja user.</summary>
        void Abrir(string sistema, string senha = "segredo", bool offline = false)
        {
            // replace into keeps one row per parameter name for this company and branch, so a
            // rerun on the same database overwrites the rows instead of duplicating them. The
            // directory parameter carries the server's own port, and the password parameter is the
            // one the wrong-password case changes.
            foreach (var (nome, valor) in new[] { ("SistemaEtiquetaEletronica", sistema), ("DiretorioEtiquetaEletronica", "http://127.0.0.1:" + servidor.Porta),
                ("EtiqEletronicaCodigoLoja", "1"), ("EtiqEletronicaUsuario", "coletor"), ("EtiqEletronicaSenha", senha), ("DiretorioEtiquetaEletronicaAux", "LOJA1") })
                BancoTeste.Sql($"replace into tbSolParametro (cdEmpresa, cdPessoaFilial, nmParametro, valor) values ({BancoTeste.Empresa}, {BancoTeste.Filial}, '{nome}', '{valor}')");
            // The Loja user must be set before the screen opens. With UsuarioOffLine true the
            // screen refuses to run, as UsuarioOffLineSai shows.
            Global.UsuarioLoja = new Usuario { Codigo = 1, Nome = "LOJISTA", Filial = new Filial { Codigo = BancoTeste.Filial }, UsuarioOffLine = offline };
            Global.cdOperador = 1;
            Global.NmOperador = "LOJISTA";
            Aparelho.Abrir(typeof(EtiquetaEletronica));
        }

        /// <summary>The person types the label, then the product and BUSCAR: the search binds at once.</summary>
        void Vincular(string etiqueta)
        {
            // The label is filled first because the EAN search on btnOk binds at once to whatever
            // label is already in its field.
            Aparelho.Digitar(Resource.Id.editTextEtiquetaEletronica, etiqueta);
            Aparelho.Digitar(Resource.Id.editTextEAN, Ean.ToString());
            Aparelho.Tocar(Resource.Id.btnOk);
        }

        [Fact]
        public void ElginVinculaEDesvincula()
        {
            Abrir("ELGIN");
            Vincular("5001");
            Assert.Equal("CAFÉ 500G", Aparelho.View<TextView>(Resource.Id.textViewNmProduto).Text);
            Assert.Equal("Etiqueta vinculada com sucesso!", Aparelho.Dialogo);
            Assert.Equal(Ean.ToString(), servidor.Vinculos["5001"]);

            // The success dialog must be dismissed before more input. Unbinding uses btnMeio with
            // only the label filled, after which the server holds no bindings.
            Aparelho.Responder("OK");
            Aparelho.Digitar(Resource.Id.editTextEtiquetaEletronica, "5001");
            Aparelho.Tocar(Resource.Id.btnMeio);
            Assert.Equal("Etiqueta desvinculada com sucesso!", Aparelho.Dialogo);
            Assert.Empty(servidor.Vinculos);
        }

        /// <summary>
        /// Each row pairs a system with one refusal: an unknown label or a wrong password. The two
        /// systems word the unknown-label error differently, the second one adding the server's
        /// text after a pipe. In every case nothing is bound.
        /// </summary>
        [Theory]
        [InlineData("ELGIN", "9999", "segredo", "O código do produto não foi encontrado no sistema da etiqueta!")]
        [InlineData("ELGIN", "5001", "errada", "Não foi possível efetuar login, verifique os dados parametrizados!")]
        [InlineData("HANSHOW", "9999", "segredo", "Não foi possível vincular a etiqueta! | Etiqueta 9999 não cadastrada ")]
        public void ServidorRecusa(string sistema, string etiqueta, string senha, string mensagem)
        {
            Abrir(sistema, senha);
            Vincular(etiqueta);
            Assert.Equal(mensagem, Aparelho.Dialogo);
            Assert.Empty(servidor.Vinculos);
        }

        [Theory]
        [InlineData("ELGIN")]
        [InlineData("HANSHOW")]
        public void ServidorForaDoArMostraOErroESoltaATela(string sistema)
        {
            Abrir(sistema);
            // The server is stopped before any request, so both the unbind and the bind attempts
            // fail to connect; Porta is still read afterwards to build the expected text.
            servidor.Dispose();
            Aparelho.Digitar(Resource.Id.editTextEtiquetaEletronica, "5001");
            Aparelho.Tocar(Resource.Id.btnMeio);
            Aparelho.Responder("OK");
            Vincular("5001");
            // The connection error must name the loopback host and port, which shows the message
            // comes from the failed request.
            Assert.Contains("127.0.0.1:" + servidor.Porta, Aparelho.Dialogo);
            Aparelho.Responder("OK");
            // After the error, the search button and the EAN field must both be usable again, so a
            // failed call must not leave the screen locked.
            Assert.True(Aparelho.View<Button>(Resource.Id.btnOk).Enabled && Aparelho.View<EditText>(Resource.Id.editTextEAN).Enabled);
        }

        [Fact]
        public void HanshowVinculaPeloEnterDoLeitor()
        {
            Abrir("HANSHOW");
            // O leitor digita o EAN e termina com Enter: busca e vincula, como o BUSCAR.
            Aparelho.Digitar(Resource.Id.editTextEtiquetaEletronica, "5002");
            // Ler ends the input with Enter, which triggers the same search-and-bind path as
            // btnOk, here with the second known label.
            Aparelho.Ler(Resource.Id.editTextEAN, Ean.ToString());
            Assert.Equal("Etiqueta vinculada com sucesso!", Aparelho.Dialogo);
            Assert.Equal(Ean.ToString(), servidor.Vinculos["5002"]);
        }

        [Fact]
        public void UsuarioOffLineSai()
        {
            Abrir("ELGIN", offline: true);
            // The online check runs when the screen opens, before any input. Answering OK must
            // close the screen, so it is no longer in the stack.
            Assert.Equal("Para utilizar essa funcionalidade é necessário estar ONLINE!", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            Assert.DoesNotContain(Screens.Pilha, a => a is EtiquetaEletronica);
        }

        [Fact]
        public void AuditoriaPrecoRecuperaOProdutoDoEan()
        {
            // Promotion, a 10 percent loyalty discount, wholesale tiers 1 and 3 and a stock of 42
            // are set directly for company 10; tier 2 stays unset.
            BancoTeste.Sql("update tbSuperProdutoVenda set vlPromocao = 17.50, vlPromocaoFidelidade = 16.90, dtInicioPromocao = '2020-01-01', dtFimPromocao = '2099-12-31', " +
                "prDescCartaoFidelidade = 10 where cdEmpresa = 10 and cdSuperProduto = 91001");
            BancoTeste.Sql("update tbSuperProduto set AtacadoQtde = 6, AtacadoPreco = 18.00, AtacadoQtde3 = 24, AtacadoPreco3 = 16.00 where cdEmpresa = 10 and cdSuperProduto = 91001");
            BancoTeste.Sql("replace into tbEstoque (cdPessoaFilial, cdEstoqueTipo, cdEmpresa, cdProduto, qtEstoque, vlCustoMedio) values (1, 1, 10, 91001, 42, 9)");

            var negocio = new NAuditoriaPreco();
            Produto p = negocio.RecuperarProduto(Ean);
            Assert.Equal((91001, "CAFÉ 500G", 18.90m, 17.50m, new DateTime(2099, 12, 31)), (p.CodigoProduto, p.NomeProduto, p.Preco, p.PrecoPromocao, p.FimPromocao));
            // PromocaoFidelidade is expected at 17.01, which is 18.90 less the 10 percent loyalty
            // discount (18.90 × 0.9 = 17.01). PromocaoFidelidadeFilial takes the stored
            // vlPromocaoFidelidade of 16.90 as is.
            Assert.Equal((17.01m, 16.90m, 42m), (p.PromocaoFidelidade, p.PromocaoFidelidadeFilial, p.Estoque));
            // Tier 2 was never set, so its quantity and price are expected to be zero.
            Assert.Equal((6, 18.00m, 0, 0m, 24, 16.00m), (p.AtacadoQtde1, p.AtacadoPreco1, p.AtacadoQtde2, p.AtacadoPreco2, p.AtacadoQtde3, p.AtacadoPreco3));
            // The lookup also works in reverse, from product code to EAN. An EAN with no product
            // yields null rather than an exception.
            Assert.Equal(Ean, negocio.RecuperarSuperProduto(91001).EAN);
            Assert.Null(negocio.RecuperarProduto(7890000099999));
        }
    }
}
