/*
 * Drives the commercial module's production screens through the simulated device and checks what
 * they write to the database. The constructor seeds one user, two production sectors, two
 * ingredient products with one finished product, two UMAs, and clears lock 256. Tests reach a
 * screen from MenuComercial, or open it directly after filling Global.ObjsIntent. They then scan
 * with Ler, type with Digitar, and answer dialogs with Responder. Each test finishes by querying
 * tables for the header rows, item rows, log rows and lock rows the screens wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Graphics;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.ColetorComercial.Formularios;
using ColetorAndroid.Dal;
using Xunit;
using static ColetorAndroid.Tests.Aparelho;
using Id = ColetorAndroid.Resource.Id;

namespace ColetorAndroid.Tests
{
    /// <summary>Production by sector and by batch/UMA, the receipt stub and the menu's other screens.</summary>
    public class ComercialProducaoTests
    {
        /// <summary>
        /// The user and the plain sector both use 71, so 71 appears both in the operator label and
        /// as the sector code.
        /// </summary>
        const int Usuario = 71, Setor = 71, SetorPeso = 72;
        const long EanFarinha = 7890000071011, EanAcucar = 7890000071028, EanBolo = 7890000071035;

        public ComercialProducaoTests()
        {
            Novo();
            BancoTeste.Configurar();
            // Grants the listed function codes so the menu buttons used by these tests are
            // enabled.
            BancoTeste.Usuario(Usuario, "T71", "1", funcoes: new[] { 46, 256, 523, 533, 925, 929 });
            Global.UsuarioLormetia = new Usuario { Codigo = Usuario, Nome = "T71" };
            Global.cdOperador = Usuario;
            Global.NmOperador = "T71";
            // Setor has inSoProduzMenorOuIgual 0 and SetorPeso has 1, so only SetorPeso checks the
            // output weight against the ingredients.
            BancoTeste.Sql($"delete from tbSetorProducao where cdSetorProducao in ({Setor}, {SetorPeso}); insert into tbSetorProducao (cdSetorProducao, nmSetorProducao, cdCentroCusto, inSoProduzMenorOuIgual, cdPessoaFilial) " +
                $"values ({Setor}, 'SETOR T71', 1, 0, 1), ({SetorPeso}, 'SETOR PESO T71', 1, 1, 1)");
            BancoTeste.Produto(7101, EanFarinha, "FARINHA T71", 5);
            BancoTeste.Produto(7102, EanAcucar, "ACUCAR T71", 4);
            BancoTeste.Produto(7103, EanBolo, "BOLO T71", 20);
            // Flour and sugar become ingredients weighing 1000 each. The cake becomes a finished
            // product weighing 500 with a single UN package of quantity 1.
            BancoTeste.Sql("update tbSuperProduto set inSetorProducaoIngrediente = 1, PesoLiquido = 1000 where cdSuperProduto in (7101, 7102); " +
                "update tbSuperProduto set cdSetorProducao = -1, inSetorProducaoProdutoFinal = 1, PesoLiquido = 500 where cdSuperProduto = 7103; " +
                "delete from tbEmbalagemSuperProduto where cdSuperProduto = 7103; insert into tbEmbalagemSuperProduto values (10, 7103, 'UN', 1)");
            // UMA 9107001 holds 4 units of flour. UMA 9107010 has every product column null, so it
            // starts empty.
            BancoTeste.Sql("delete from tbWmsCargaUma where cdWmsCargaUma in (9107001, 9107010); insert into tbWmsCargaUma (cdPessoaFilial, cdWmsCargaUma, cdProduto, cdEmpresaProduto, cdEmbalagem, qtEmbalagem, qtItem) " +
                "values (1, 9107001, 7101, 10, 'UN', 1, 4), (1, 9107010, null, null, null, null, null)");
            // Clears batch locks left by earlier runs so the batch screens can open.
            BancoTeste.Sql("delete from tbSolLock where cdLock = 256");
        }

        static void Menu(int botao) { Aparelho.Abrir(typeof(MenuComercial)); Tocar(botao); }
        /// <summary>
        /// Returns the index of the first Spinner or ListView row whose text contains the given
        /// text. First throws if no row matches.
        /// </summary>
        static int Linha(int lista, string texto)
        {
            var a = View<AdapterView>(lista);
            int n = a is Spinner s ? s.Adapter.Count : ((ListView)a).Adapter.Count;
            return Enumerable.Range(0, n).First(i => TextoDaLinha(lista, i).Contains(texto));
        }
        static object Valor(string sql) => Dados.SelectSQL(sql);

        [Fact]
        public void SolicitacaoPorSetorComDoisIngredientesGravaCabecalhoItensELog()
        {
            // Removes this sector's earlier requests and their items so the header query below
            // finds exactly one row.
            BancoTeste.Sql($"delete from tbEstoqueSolicitacaoProducaoItem where cdProduto in (7101, 7102); delete from tbEstoqueSolicitacaoProducao where cdSetorProducao = {Setor}");
            Menu(Id.btn05);
            var setor = View<Spinner>(Id.spnSetorProducao);
            int linhaSetor = Linha(Id.spnSetorProducao, "SETOR T71");
            // The selection has to change on the UI thread, so it goes through Ui.Run.
            Ui.Run(() => setor.SetSelection(linhaSetor));
            Digitar(Id.editTeste, "lote da manhã");
            Tocar(Id.btnOk);
            Assert.IsType<ProducaoPorSetorSaida>(Screens.Atual);

            // The cake is a finished product, so the output (ingredient) screen refuses it.
            Ler(Id.editTextEAN, EanBolo.ToString());
            Assert.Contains("não é um ingrediente", Dialogo);
            Responder("OK");
            // Each product is an EAN read followed by a quantity read, which adds one list row.
            Ler(Id.editTextEAN, EanFarinha.ToString()); Ler(Id.editTextQtde, "2");
            Ler(Id.editTextEAN, EanAcucar.ToString()); Ler(Id.editTextQtde, "3");
            Assert.Equal(2, View<ListView>(Id.listViewProdutos).Adapter.Count);
            Tocar(Id.btnFinaliza);
            Assert.IsType<ProducaoPorSetorEntrada>(Screens.Atual);

            // On the input screen the finished product and its quantity are read, and "SIM"
            // confirms saving the whole request.
            Ler(Id.editTextEAN, EanBolo.ToString()); Ler(Id.editTextQtde, "10");
            Responder("SIM");
            Assert.Contains("gravada com sucesso", Dialogo);
            Responder("OK");
            Assert.IsType<MenuComercial>(Screens.Atual);

            var cab = Dados.SelectSQL($"select * from tbEstoqueSolicitacaoProducao where cdSetorProducao = {Setor}", "t").Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal(("lote da manhã", 7103, 10m, Usuario), (cab["Historico"], Convert.ToInt32(cab["cdProduto"]), (decimal)cab["qtItem"], Convert.ToInt32(cab["cdUsuarioSolicitou"])));
            int cd = Convert.ToInt32(cab["cdEstoqueSolicitacaoProducao"]);
            var itens = Dados.SelectSQL($"select cdProduto, qtItem from tbEstoqueSolicitacaoProducaoItem where cdPessoaFilial = 1 and cdEstoqueSolicitacaoProducao = {cd} order by cdEstoqueSolicitacaoProducaoItem", "t");
            // Ordering by item code shows the items were saved in scan order with their
            // quantities.
            Assert.Equal("7101:2 7102:3", string.Join(" ", itens.Rows.Cast<System.Data.DataRow>().Select(r => $"{r[0]}:{(decimal)r[1]:0}")));
            // The log key is the branch padded to 6 digits followed by the request code padded to
            // 13. For request 42 it would be '000001' + '0000000000042'.
            Assert.Equal(1, Convert.ToInt32(Valor($"select count(*) from tbSolLog where iDocTipo = 38 and iDocChave = '{1:000000}{cd:0000000000000}'")));
            Assert.Empty(Ui.Erros);
        }

        [Fact]
        public void SetorSoProduzMenorOuIgualRecusaPesoAcimaDosIngredientes()
        {
            // Passes the sector and an empty request straight to the screen, so the menu step is
            // skipped.
            Global.ObjsIntent = new() { { "setor", new SetorProducao { CdSetorProducao = SetorPeso, InSoProduzMenorOuIgual = true } }, { "solicitacao", new SetorProducaoSolicitacao() } };
            Aparelho.Abrir(typeof(ProducaoPorSetorSaida));
            Ler(Id.editTextEAN, EanFarinha.ToString()); Ler(Id.editTextQtde, "2");
            Tocar(Id.btnFinaliza);
            Ler(Id.editTextEAN, EanBolo.ToString()); Ler(Id.editTextQtde, "5");
            // The output is 5 × 500 = 2500 against ingredients of 2 × 1000 = 2000. The message
            // shows the requested amount as 2,5.
            Assert.Contains("Não é possível produzir quantidade maior (2,5", Dialogo);
            Responder("OK");
            Assert.IsType<ProducaoPorSetorEntrada>(Screens.Atual);
        }

        [Fact]
        public void LoteNovoGravaUmasDeSaidaEEntradaEUmaDesconhecidaEhRecusada()
        {
            Menu(Id.btn06);
            Tocar(Id.btnNovo);
            Informar("LOTE NOVO T71");
            Assert.IsType<ProducaoPorLoteUmaSaida>(Screens.Atual);
            // 9107999 has no row in tbWmsCargaUma, so it is refused.
            Ler(Id.editTextParametro1, "9107999");
            Assert.Equal("UMA não encontrada.", Dialogo);
            Responder("OK");
            // The longer label code is accepted as UMA 9107001, and its flour becomes the output
            // line.
            Ler(Id.editTextParametro1, "996009107001");
            Tocar(Id.btnNovo);

            Assert.IsType<ProducaoPorLoteUmaEntrada>(Screens.Atual);
            // Outro coletor esvazia a UMA de saída e ela é lida também como entrada: fica uma linha só,
            // a de entrada; a linha tirada pelo operador não é gravada.
            BancoTeste.Sql("update tbWmsCargaUma set cdProduto = null where cdWmsCargaUma = 9107001");
            Ler(Id.editTextParametro1, "9107001");
            Ler(Id.editTextParametro2, EanBolo.ToString());
            // The value typed through Informar after the product is read is answered with 1 on
            // every entry.
            Informar("1");
            Ler(Id.editTextParametro3, "2");
            Ler(Id.editTextParametro1, "9107010");
            Ler(Id.editTextParametro2, EanBolo.ToString());
            Informar("1");
            Ler(Id.editTextParametro3, "3");
            // Long-pressing row 1 and answering SIM removes the qty 3 line for 9107010. Only the
            // qty 6 line read afterwards is saved.
            Aparelho.ClicarLinha(Id.listViewProdutos, 1, true);
            Responder("SIM");
            Ler(Id.editTextParametro1, "9107010");
            Ler(Id.editTextParametro2, EanBolo.ToString());
            Informar("1");
            Ler(Id.editTextParametro3, "6");
            Tocar(Id.btnNovo);
            string salvo = Dialogo;
            Responder("OK");
            Assert.IsType<ProducaoPorLoteUma>(Screens.Atual);

            long lote = Convert.ToInt64(Valor("select max(cdWmsCargaUmaProducaoLote) from tbWmsCargaUmaProducaoLote where nmWmsCargaUmaProducaoLote = 'LOTE NOVO T71'"));
            Assert.Equal($"Lote {lote} salvo com sucesso!", salvo);
            var itens = Dados.SelectSQL($"select cdWmsCargaUma, cdProduto, qtItem, inEntrada from tbWmsCargaUmaProducaoLoteItem where cdWmsCargaUmaProducaoLote = {lote} order by cdWmsCargaUma", "t");
            // Only input rows remain, ordered by UMA: 9107001 with 2 and 9107010 with 6.
            Assert.Equal("9107001:7103:2:True 9107010:7103:6:True", string.Join(" ", itens.Rows.Cast<System.Data.DataRow>().Select(r => $"{r[0]}:{r[1]}:{(decimal)r[2]:0}:{r[3]}")));
        }

        [Fact]
        public void LoteExistenteTravadoPorOutroEhRecusadoEAoAbrirTravaEGravarDestrava()
        {
            // The out overload returns the new batch code, which the item row, lock key and
            // queries below depend on.
            Dados.ComandoSQL("insert into tbWmsCargaUmaProducaoLote (cdPessoaFilial, nmWmsCargaUmaProducaoLote, dtLote) values (1, 'LOTE TRAVA T71', NOW())", null, out long lote);
            BancoTeste.Sql($"insert into tbWmsCargaUmaProducaoLoteItem values (1, {lote}, 9107001, 7101, 10, 'UN', 1, 4, 4, 0)");
            // Same key format as the request log, with the quotes included so it can be placed
            // directly in SQL.
            string chave = $"'{1:000000}{lote:0000000000000}'";
            // User 99 holds the lock, so opening the batch must be refused and name that user.
            BancoTeste.Sql($"insert into tbSolLock (cdLock, Chave, cdUsuario) values (256, {chave}, 99)");
            Menu(Id.btn06);
            Aparelho.ClicarLinha(Id.listViewProdutos, Linha(Id.listViewProdutos, "LOTE TRAVA T71"));
            Assert.Contains("em uso pelo usuário 99", Dialogo);
            Responder("OK");

            BancoTeste.Sql("delete from tbSolLock where cdLock = 256");
            Aparelho.ClicarLinha(Id.listViewProdutos, Linha(Id.listViewProdutos, "LOTE TRAVA T71"));
            Assert.IsType<ProducaoPorLoteUmaSaida>(Screens.Atual);
            Assert.Equal(1, View<ListView>(Id.listViewProdutos).Adapter.Count);
            // Opening the batch takes the lock for the current operator.
            Assert.Equal(Usuario, Convert.ToInt32(Valor($"select cdUsuario from tbSolLock where cdLock = 256 and Chave = {chave}")));

            // The first tap moves to the input screen. The second saves the batch and releases the
            // lock.
            Tocar(Id.btnNovo);
            Tocar(Id.btnNovo);
            Assert.Contains($"Lote {lote} salvo", Dialogo);
            Responder("OK");
            Assert.Equal(0, Convert.ToInt32(Valor($"select count(*) from tbSolLock where cdLock = 256 and Chave = {chave}")));
            // Saving with no changes keeps the single existing item row.
            Assert.Equal(1, Convert.ToInt32(Valor($"select count(*) from tbWmsCargaUmaProducaoLoteItem where cdWmsCargaUmaProducaoLote = {lote}")));
        }

        [Fact]
        public void CanhotoDeNotaLidaPelaCameraGuardaAFotoENotaDesconhecidaEhRecusada()
        {
            // Note 7107 exists and 7108 does not, which gives one accepted read and one refused
            // read.
            BancoTeste.Sql("delete from tbNotaEmitida where cdNotaEmitida in (7107, 7108); insert into tbNotaEmitida (cdPessoaFilial, cdNotaEmitida) values (1, 7107)");
            Menu(Id.btn09);
            Ler(Id.editTextParametro1, "7108");
            Assert.Equal("Nota 7108 não encontrada.", Dialogo);
            Responder("OK");

            // The camera returns a generated barcode image for 7107, and the Camera key starts the
            // photo screen for that note.
            Device.CameraImage = Imagem("codigo.png", Util.Rotinas.GerarImagenEAN(400, 120, "7107"));
            Ui.Run(() => Screens.Atual.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Camera)));
            Assert.IsType<TirarSalvaFoto>(Screens.Atual);
            // Android recria a tela (falta de memória): guarda o estado, destrói e cria outra, que segue na mesma nota.
            Ui.Run(() => { var t = Screens.Atual; typeof(TirarSalvaFoto).GetMethod("OnSaveInstanceState", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(t, new object[] { new Bundle() }); t.Finish(); });
            Aparelho.Abrir(typeof(TirarSalvaFoto));

            // A 60×40 black image stands in for the photographed stub. Its width is checked after
            // saving.
            var foto = Bitmap.CreateBitmap(60, 40, Bitmap.Config.Argb8888);
            new Canvas(foto).DrawColor(Color.Black);
            Device.CameraImage = Imagem("canhoto.png", foto);
            Tocar(Id.btnTirarFoto);
            Tocar(Id.btnSalvar);
            Assert.IsType<EscanearCanhoto>(Screens.Atual);
            var canhoto = (byte[])Valor("select Canhoto from tbNotaEmitida where cdPessoaFilial = 1 and cdNotaEmitida = 7107");
            // Decoding the stored bytes back to width 60 proves the photo itself went into the
            // Canhoto column.
            Assert.Equal(60, BitmapFactory.DecodeByteArray(canhoto, 0, canhoto.Length).Width);
        }

        [Theory]
        [InlineData(Id.btnProdutoPega, typeof(ProdutoPega))]
        [InlineData(Id.btnConcorrencia, typeof(Concorrentes))]
        [InlineData(Id.btn07, typeof(LiberarCanhoto))]
        [InlineData(Id.btn08, typeof(ConferenciaCega))]
        [InlineData(Id.btn10, typeof(LeituraTipo))]
        public void OutrasEntradasDoMenuAbremSuaTelaESairVolta(int botao, Type tela)
        {
            Menu(botao);
            Assert.IsType(tela, Screens.Atual);
            // The label joins Global.cdOperador and Global.NmOperador, both set in the
            // constructor.
            Assert.Equal("Operador: 71 - T71", View<TextView>(Id.textViewOperador).Text);
            Tocar(Id.btnSair);
            Assert.IsType<MenuComercial>(Screens.Atual);
        }

        /// <summary>
        /// Writes the bitmap as PNG into the device folder and returns the path, which
        /// Device.CameraImage takes as the next camera result.
        /// </summary>
        static string Imagem(string nome, Bitmap bitmap)
        {
            string arquivo = System.IO.Path.Combine(Device.Folder, nome);
            using (var f = File.Create(arquivo)) bitmap.Compress(Bitmap.CompressFormat.Png, 100, f);
            return arquivo;
        }
    }
}
