/*
 * Tests the entry screens of the Loja, Comercial and WMS modules, together with the device
 * configuration screens. Logins go through Entrar, which types the account and password and taps
 * OK on the chosen entry screen. SemBanco rewrites the module's Banco file to point at a port with
 * no database, so the second half of some tests exercises offline login, which relies on data
 * saved by the earlier online login. Other tests cover saving and reloading connection settings,
 * missing files or fields, registering the collector, and changing the branch.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Host;
using Android.Widget;
using ColetorAndroid.ColetorComercial.Formularios;
using ColetorAndroid.ColetorLoja.Formularios;
using ColetorAndroid.Util;
using Xunit;

namespace ColetorAndroid.Tests
{
    public class EntradaModulosTests
    {
        /// <summary>Opens the module's entry with its Banco file already written, and logs in.</summary>
        static void Entrar(Type entrada, string conta, string senha)
        {
            Aparelho.Abrir(entrada);
            Aparelho.Digitar(Resource.Id.editTextConta, conta);
            Aparelho.Digitar(Resource.Id.editTextSenhaOperador, senha);
            Aparelho.Tocar(Resource.Id.btnOk);
        }

        /// <summary>Points the module's Banco file at a port where no database answers.</summary>
        static void SemBanco(string arquivo)
        {
            // Points the server at port 1 on the local machine, where no database answers.
            Banco.Servidor = "127.0.0.1,1";
            Banco.Caminho = Path.Combine(Banco.diretorio, arquivo);
            Banco.GravarArquivo();
        }

        [Fact]
        public void GravaOsDadosDoBancoELeDeVolta()
        {
            Aparelho.Iniciar(typeof(ConfiguraBancoLoja));
            // Set after the screen starts, so saving and reloading use the device files folder.
            Banco.diretorio = Device.FilesDir;
            foreach (var (id, texto) in new[] { (Resource.Id.editTextServidor, "127.0.0.1"), (Resource.Id.editTextBanco, BancoTeste.Nome),
                (Resource.Id.editTextUsuario, "coletor"), (Resource.Id.editTextSenha, "coletor"), (Resource.Id.editTextEmpresa, "10"), (Resource.Id.editTextFilial, "1") })
                Aparelho.Digitar(id, texto);
            Aparelho.Tocar(Resource.Id.btnSalvar);
            Assert.Equal("BancoLoja.txt gravado!", Aparelho.Dialogo);
            Assert.DoesNotContain("coletor!@#$coletor", File.ReadAllText(Path.Combine(Device.FilesDir, "BancoLoja.txt")));
            Aparelho.Responder("OK");
            // Reopening the screen must load the saved file back into the fields.
            Aparelho.Abrir(typeof(ConfiguraBancoLoja));
            Assert.Equal(BancoTeste.Nome, Aparelho.View<EditText>(Resource.Id.editTextBanco).Text);
        }

        [Fact]
        public void LojaOnlineGravaUsuarioXmlEOfflineUsaOArquivo()
        {
            Aparelho.Novo();
            BancoTeste.Configurar("BancoLoja.txt");
            BancoTeste.Usuario(801, "lojista", "s3nha");
            Entrar(typeof(ConfiguraBancoLoja), "lojista", "s3nha");
            Assert.IsType<MenuLoja>(Screens.Atual);
            Assert.False(Global.UsuarioLoja.UsuarioOffLine);
            Assert.Equal(801, Global.cdOperador);
            Assert.False(Aparelho.View<Button>(Resource.Id.btnEtiquetaEletronica).Enabled); // sem a função 906
            // The online login writes Usuario.xml with the account and without the password.
            // Offline login depends on that file.
            string xml = File.ReadAllText(Path.Combine(Device.FilesDir, "Usuario.xml"));
            Assert.Contains("<Conta>lojista</Conta>", xml);
            Assert.DoesNotContain("s3nha", xml);

            SemBanco("BancoLoja.txt");
            // Offline, a wrong password is still refused by comparing against the saved user.
            Entrar(typeof(ConfiguraBancoLoja), "lojista", "errada");
            Assert.Equal("Conta ou senha inválida.", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            Aparelho.Digitar(Resource.Id.editTextSenhaOperador, "s3nha");
            Aparelho.Tocar(Resource.Id.btnOk);
            Assert.IsType<MenuLoja>(Screens.Atual);
            // Logging in offline with the right password opens the menu and marks the user as
            // offline.
            Assert.True(Global.UsuarioLoja.UsuarioOffLine);
            Assert.False(Aparelho.View<Button>(Resource.Id.btnEtiquetaEletronica).Enabled); // só online

            // Sem Usuario.xml ninguém entra offline, nem com o usuário da sessão anterior na memória.
            File.Delete(Path.Combine(Device.FilesDir, "Usuario.xml"));
            Entrar(typeof(ConfiguraBancoLoja), "outro", "x");
            Assert.Equal("Conta ou senha inválida.", Aparelho.Dialogo);
        }

        [Fact]
        public void ComercialAbreOMenuComAsFuncoesDoUsuario()
        {
            Aparelho.Novo();
            BancoTeste.Configurar("Banco.txt");
            // Granting only function 523 enables btn05 but leaves btnProcuravel disabled.
            BancoTeste.Usuario(802, "comprador", "1", funcoes: new[] { 523 });
            Entrar(typeof(ConfiguraBancoComercial), "comprador", "1");
            Assert.IsType<MenuComercial>(Screens.Atual);
            Assert.True(Aparelho.View<Button>(Resource.Id.btn05).Enabled);
            Assert.False(Aparelho.View<Button>(Resource.Id.btnProcuravel).Enabled);

            // Sem o banco central o usuário guardado no SQLite entra offline: só Pedidos e Concorrência.
            SemBanco("Banco.txt");
            Entrar(typeof(ConfiguraBancoComercial), "comprador", "1");
            Assert.True(Global.UsuarioLormetia.UsuarioOffLine);
            // Where keeps the array order, so the expected array must list the buttons in that
            // order.
            var habilitados = new[] { Resource.Id.btnProcuravel, Resource.Id.btnProdutoPega, Resource.Id.btnPedidos, Resource.Id.btnConcorrencia, Resource.Id.btn05, Resource.Id.btn09 }
                .Where(id => Aparelho.View<Button>(id).Enabled);
            Assert.Equal(new[] { Resource.Id.btnPedidos, Resource.Id.btnConcorrencia }, habilitados);
        }

        [Fact]
        public void ComercialSemAcessoAFilialVoltaAoInicio()
        {
            Aparelho.Novo();
            BancoTeste.Configurar("Banco.txt");
            // The user exists but has no access to this branch, so after the message the app
            // returns to MainActivity.
            BancoTeste.Usuario(803, "visitante", "1", acessoFilial: false);
            Entrar(typeof(ConfiguraBancoComercial), "visitante", "1");
            Assert.Equal("Usuário não tem acesso a esta filial", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            Assert.IsType<MainActivity>(Screens.Atual);
        }

        [Fact]
        public void ArquivoAusenteOuCampoVazioDaoMensagem()
        {
            Aparelho.Iniciar(typeof(ColetorWMS.Formularios.ConfiguraBancoWMS));
            Banco.diretorio = Device.FilesDir;
            // Empty fields are checked before the file, so this message comes first.
            Aparelho.Tocar(Resource.Id.btnOk);
            Assert.Equal("Informe a conta e a senha.", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            Aparelho.Digitar(Resource.Id.editTextConta, "x");
            Aparelho.Digitar(Resource.Id.editTextSenhaOperador, "y");
            Aparelho.Tocar(Resource.Id.btnOk);
            // With the fields filled, the missing Banco.txt is reported and the screen stays open.
            Assert.Equal("Banco.txt não existe!", Aparelho.Dialogo);
            Assert.IsType<ColetorWMS.Formularios.ConfiguraBancoWMS>(Screens.Atual);
        }

        [Fact]
        public void ConfiguraColetorRegistraOsModulosMarcados()
        {
            Aparelho.Novo();
            BancoTeste.Configurar("BancoLoja.txt");
            // Removes collector 77 so registering it starts from no row.
            BancoTeste.Sql("delete from tbColetor where cdColetor = 77");
            Aparelho.Abrir(typeof(ConfiguraColetor));
            Aparelho.Digitar(Resource.Id.editTextCodigoCaptador, "77");
            Aparelho.Tocar(Resource.Id.buttonOkConfigColetor);
            // Without a module checked, nothing is registered.
            Assert.Equal("Selecione ao menos um coletor", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            Aparelho.Tocar(Resource.Id.checkBoxColetorLoja);
            Aparelho.Tocar(Resource.Id.buttonOkConfigColetor);
            Assert.Equal("Coletor Configurado!", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            Assert.IsType<Base.Configuracoes>(Screens.Atual);
            Assert.Equal(77, Global.cdColetor);
            // The collector row stores this device's Android id.
            Assert.Equal(Device.AndroidId, Dal.Dados.SelectSQL("select DeviceId from tbColetor where cdColetor = 77"));
        }

        [Fact]
        public void ConfiguracoesTrocaAFilialNosArquivos()
        {
            Aparelho.Novo();
            BancoTeste.Configurar("Banco.txt");
            Aparelho.Abrir(typeof(Base.Configuracoes));
            Aparelho.Tocar(Resource.Id.btnAlterarFilial);
            // The new branch is typed into the Informar prompt, and every existing file is
            // rewritten. Only Banco.txt exists here.
            Aparelho.Informar("3");
            Assert.Contains("Banco.txt alterado!", Aparelho.Dialogo);
            Banco.LerArquivoBanco("Banco.txt");
            Assert.Equal(3, Banco.CdEmpresaFilial);
        }
    }
}
