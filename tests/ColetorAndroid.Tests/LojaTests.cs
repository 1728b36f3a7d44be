/*
 * Covers the store collector's business classes and screens against the branch database. The tests
 * cover reading types cached in a file, a shelf reading kept in a local file and then sent,
 * inventory counts, the stock audit screen with its saved classification and product files, and
 * the price audit screen. Each test starts a new device, loads the branch database and logs in
 * Loja user 7. It then seeds its own rows with replace or delete-then-insert, so reruns on the
 * same database give the same counts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Host;
using Android.Widget;
using ColetorAndroid.ColetorLoja.Entidades;
using ColetorAndroid.ColetorLoja.Formularios;
using ColetorAndroid.ColetorLoja.Negocio;
using ColetorAndroid.Dal;
using ColetorLojaApp.Entidades;
using ColetorLojaApp.Enumeradores;
using Xunit;

namespace ColetorAndroid.Tests
{
    public class LojaTests
    {
        public LojaTests()
        {
            Aparelho.Novo();
            BancoTeste.Configurar("BancoLoja.txt");
            Global.UsuarioLoja = new Usuario { Codigo = 7, Nome = "LOJISTA", Filial = new Filial { Codigo = BancoTeste.Filial } };
        }

        /// <summary>
        /// Returns the query's single value as object; the asserts compare it with decimals, so the
        /// column must come back as decimal.
        /// </summary>
        static object Valor(string sql) => Dados.SelectSQL(sql);

        [Fact]
        public void TiposDeLeituraAtualizadosNoArquivoELidos()
        {
            // Rows are code, name and two flags; 901 has both flags on and 902 has both off.
            BancoTeste.Sql("replace into tbColetorLeituraTipo values (901, 'TESTE VALIDADE', 1, 1), (902, 'TESTE CONTAGEM', 0, 0)");
            var negocio = new NColetorLeituraTipo();
            // A fresh device has no file yet, so loading returns null; BuscaColetorLeituraTipo
            // must run first to fetch and store the types.
            Assert.Null(negocio.CarregarColetorLeituraTipo());
            negocio.BuscaColetorLeituraTipo();
            var tipos = negocio.CarregarColetorLeituraTipo();
            var validade = tipos.Single(t => t.CdColetorLeituraTipo == 901);
            Assert.Equal("TESTE VALIDADE", validade.NmColetorLeituraTipo);
            Assert.True(validade.InRepeteProduto && validade.InData);
            Assert.False(tipos.Single(t => t.CdColetorLeituraTipo == 902).InData);
        }

        [Fact]
        public void LeituraGuardadaNoArquivoEEnviadaNumaTransacao()
        {
            var negocio = new NColetorLeitura();
            // A GUID in the title makes it unique, so the header subquery below finds only this
            // run's reading.
            var leitura = new ColetorLeitura { CdPessoaFilial = 1, Titulo = "GONDOLA " + Guid.NewGuid().ToString("N"), CdUsuario = 7 };
            leitura.ColetorLeituraTipo = new ColetorLeituraTipo { CdColetorLeituraTipo = 901, NmColetorLeituraTipo = "TESTE VALIDADE", InData = true };
            leitura.ColetorLeituraItem.Add(new ColetorLeituraItem { CdEAN = 7891000001004, NmProduto = "ARROZ", QtLeitura = 2, DtInformada = "2030-12-25" });
            // Writing the reading creates the file. Inserting and altering items then work on that
            // file, and the alter matches by EAN, changing ARROZ from 2 to 2.5.
            negocio.GravarArquivoColetorLeitura(leitura);
            negocio.InserirItemNoArquivo(new ColetorLeituraItem { CdEAN = 7891000001011, NmProduto = "COLA", QtLeitura = 1 });
            negocio.AlterarItemNoArquivo(new ColetorLeituraItem { CdEAN = 7891000001004, QtLeitura = 2.5m });

            var lida = negocio.RecuperarColetorLeituraDoArquivo();
            // Items come back in file order, with the altered quantity.
            Assert.Equal(new[] { 2.5m, 1m }, lida.ColetorLeituraItem.Select(i => i.QtLeitura));
            // Num aparelho com ponto decimal o "2,5" gravado volta 2,5, não 25.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal(2.5m, negocio.RecuperarColetorLeituraDoArquivo().ColetorLeituraItem[0].QtLeitura);
            // The culture is restored to the host's locale so the later steps see the comma
            // decimal again.
            CultureInfo.CurrentCulture = Ui.Localidade;
            // Adicionar sends the header and both items to the central database.
            negocio.Adicionar(lida);

            // No transaction may be left open after sending.
            Assert.False(Dados.ExisteTrans());
            // The header is found by its unique title, type 901 and user 7, and ordering the items
            // by their key matches the order they were added.
            string cabecalho = $"(select cdColetorLeitura from tbColetorLeitura where Titulo = '{leitura.Titulo}' and cdColetorLeituraTipo = 901 and cdUsuario = 7)";
            var itens = Dados.SelectSQL($"select cdEAN, qtLeitura, dtInformada from tbColetorLeituraItem where cdColetorLeitura = {cabecalho} order by cdColetorLeituraItem", "t");
            Assert.Equal(2, itens.Rows.Count);
            Assert.Equal(2.5m, itens.Rows[0]["qtLeitura"]);
            // The date given as text is stored as a date, and the second item, which had none, is
            // stored as NULL.
            Assert.Equal(new DateTime(2030, 12, 25), itens.Rows[0]["dtInformada"]);
            Assert.Equal(DBNull.Value, itens.Rows[1]["dtInformada"]);
        }

        [Fact]
        public void InventarioInsereSomaESubstituiAContagem()
        {
            const long ean = 7890000099059;
            BancoTeste.Produto(9905, ean, "SABAO TESTE", 3.5m);
            // Earlier counts for this EAN are removed so the first JaExisteContagem returns false.
            BancoTeste.Sql($"delete from tbInventarioLoja where cdEAN = {ean}");
            var negocio = new NInventarioLoja();
            string descricao = null;
            // Reads the stored count at location 3 in mode 1, the mode this test registers as
            // Contagem.
            string contagem = $"select qtContagem from tbInventarioLoja where cdEAN = {ean} and cdLocal = 3 and cdModoInventario = 1";

            Assert.False(negocio.JaExisteContagem(ModoInventario.Contagem, 3, ean));
            // Insere creates the row with 5 and fills descricao through ref with the product name.
            negocio.Registrar(ModoInventario.Contagem, 3, 5, ean, InventarioRegistroTipo.Insere, ref descricao);
            Assert.Equal("SABAO TESTE", descricao);
            Assert.True(negocio.JaExisteContagem(ModoInventario.Contagem, 3, ean));
            // Counts are kept per mode, so the same EAN and location has none under Conferencia.
            Assert.False(negocio.JaExisteContagem(ModoInventario.Conferencia, 3, ean));
            // Soma adds to the stored 5 (5 + 2.5 = 7.5); Substitui then overwrites the value with
            // 4.
            negocio.Registrar(ModoInventario.Contagem, 3, 2.5m, ean, InventarioRegistroTipo.Soma, ref descricao);
            Assert.Equal(7.5m, Valor(contagem));
            negocio.Registrar(ModoInventario.Contagem, 3, 4, ean, InventarioRegistroTipo.Substitui, ref descricao);
            Assert.Equal(4m, Valor(contagem));

            // An EAN with no product throws a plain Exception instead of inserting.
            var erro = Assert.Throws<Exception>(() => negocio.Registrar(ModoInventario.Contagem, 3, 1, 123, InventarioRegistroTipo.Insere, ref descricao));
            Assert.Contains("Produto não encontrado", erro.Message);
        }

        [Fact]
        public void AuditoriaMostraAsSubclassificacoesESalvaClassificacoesEProdutos()
        {
            const long ean = 7890000099066;
            BancoTeste.Produto(9906, ean, "VASSOURA TESTE", 24.90m);
            // 9912 is a child of 9911, so the screen should list 9911 as a group and 9912 only
            // beneath it.
            BancoTeste.Sql("replace into tbClassificacaoProduto values (10, 9911, 'TESTE LIMPEZA', NULL, 0), (10, 9912, 'TESTE VASSOURAS', 9911, 0)");
            // Sets tier-1 wholesale at 3 units with 10 percent off, plus an active promotion of
            // 21.90.
            BancoTeste.Sql("update tbSuperProdutoVenda set AtacadoQtde = 3, AtacadoDesconto = 10, vlPromocao = 21.90, dtInicioPromocao = '2020-01-01', dtFimPromocao = '2099-12-31' " +
                           "where cdEmpresa = 10 and cdSuperProduto = 9906");
            BancoTeste.Sql("update tbSuperProduto set cdClassificacaoProduto = 9912 where cdEmpresa = 10 and cdSuperProduto = 9906");
            BancoTeste.Sql("replace into tbEstoque (cdPessoaFilial, cdEstoqueTipo, cdEmpresa, cdProduto, qtEstoque) values (1, 1, 10, 9906, 12.5)");
            BancoTeste.Sql("insert into tbMovimentacaoSolicitacao (cdPessoaFilial, cdCentroCusto, cdEstoqueTipo, cdEstoqueTipoDestino, dtMovimentacaoSolicitacao) values (1, 1, 1, 2, NOW())");
            // The item uses LAST_INSERT_ID() to point at the request inserted just before; its 2
            // released units are what ESTOQUE subtracts.
            BancoTeste.Sql("insert into tbMovimentacaoSolicitacaoItem (cdPessoaFilial, cdMovimentacaoSolicitacao, cdMovimentacaoSolicitacaoItem, cdEmpresaProduto, cdProduto, cdEmbalagem, qtEmbalagem, qtItem, qtVolumes, qtLiberada) " +
                           "values (1, LAST_INSERT_ID(), 1, 10, 9906, 'UN', 1, 2, 2, 2)");
            Aparelho.Abrir(typeof(Auditoria));
            var negocio = new NAuditoriaEstoque();

            var adapter = Aparelho.View<ExpandableListView>(Resource.Id.lvExp).ExpandableListAdapter;
            // Group titles are collected by asking the adapter for each group view and reading its
            // label.
            var grupos = Enumerable.Range(0, adapter.GroupCount).Select(g => adapter.GetGroupView(g, false, null, null).FindViewById<TextView>(Resource.Id.lblListaGrupo).Text).ToList();
            Assert.DoesNotContain("TESTE VASSOURAS", grupos);
            int limpeza = grupos.IndexOf("TESTE LIMPEZA");
            Assert.Equal("TESTE VASSOURAS", adapter.GetChildView(limpeza, 0, true, null, null).FindViewById<TextView>(Resource.Id.lblListaItem).Text);
            Assert.Equal(1, adapter.GetChildrenCount(limpeza));

            // Sem arquivo salvo: a caixa avisa e fica desmarcada; ESTOQUE avisa igual.
            Aparelho.Tocar(Resource.Id.checkBoxClassificacoesSalvas);
            Assert.StartsWith("Arquivo de Classificações não encontrado", Aparelho.Dialogo);
            Assert.False(Aparelho.View<CheckBox>(Resource.Id.checkBoxClassificacoesSalvas).Checked);
            Aparelho.Responder("OK");

            // With no file yet, saving writes the classifications without asking, so no dialog
            // appears.
            Aparelho.Tocar(Resource.Id.buttonSalvar);
            Assert.Empty(Screens.Dialogos);
            // The saved file keeps the tree: group 9911 holds 9912.
            Assert.Equal(new[] { "TESTE VASSOURAS" }, negocio.RecuperarClassificacoesDoArquivo().Single(c => c.Codigo == 9911).Classificacoes.Select(c => c.Nome));
            // Checking the box fills the spinner from the saved file, and unchecking it empties
            // the spinner again.
            Aparelho.Tocar(Resource.Id.checkBoxClassificacoesSalvas);
            var salvas = Aparelho.View<Spinner>(Resource.Id.spnClassificacoes);
            Assert.Contains("TESTE LIMPEZA", Enumerable.Range(0, salvas.Adapter.Count).Select(i => Aparelho.TextoDaLinha(Resource.Id.spnClassificacoes, i)));
            Aparelho.Tocar(Resource.Id.checkBoxClassificacoesSalvas);
            Assert.Equal(0, salvas.Adapter.Count);

            // ESTOQUE atualiza o estoque (12,5 - 2) antes de gravar os produtos.
            Aparelho.Tocar(Resource.Id.buttonEstoque);
            Assert.StartsWith("Produtos salvos: ", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            var produto = negocio.RecuperarProdutosDoArquivo().Single(p => p.EAN == ean);
            // Stock is 12.5 − 2 = 10.5, and the wholesale price is 24.90 less 10 percent = 22.41
            // for 3 units.
            Assert.Equal((10.5m, 24.90m, 22.41m, 3), (produto.Estoque, produto.Preco, produto.AtacadoPreco1, produto.AtacadoQtde1));

            // O operador offline consulta o preço no arquivo salvo.
            Global.UsuarioLoja.UsuarioOffLine = true;
            Aparelho.Tocar(Resource.Id.buttonPreco);
            Assert.IsType<AuditoriaPreco>(Screens.Atual);
            Aparelho.Ler(Resource.Id.edtEAN, ean.ToString());
            // O arquivo não guarda o fim da promoção: a linha mostra só o preço.
            Assert.Equal(("VASSOURA TESTE", "R$ 24,90", "R$ 21,90", "3 x R$ 22,41"), (Aparelho.View<TextView>(Resource.Id.textViewNmProduto).Text,
                Aparelho.View<TextView>(Resource.Id.textViewValorNormal).Text, Aparelho.View<TextView>(Resource.Id.textViewValorPromocao).Text,
                Aparelho.View<TextView>(Resource.Id.textViewValorAtacado).Text));
            // Cancel returns to the audit screen, where Salvar now finds existing files.
            Aparelho.Tocar(Resource.Id.buttonCancela);

            // Salvar de novo pergunta; SIM troca as classificações e apaga os produtos.
            Aparelho.Tocar(Resource.Id.buttonSalvar);
            // NÃO leaves the existing files untouched.
            Aparelho.Responder("NÃO");
            Assert.True(negocio.ArquivoProdutosExiste());
            Aparelho.Tocar(Resource.Id.buttonSalvar);
            Aparelho.Responder("SIM");
            Assert.False(negocio.ArquivoProdutosExiste());
        }

        [Fact]
        public void AuditoriaPrecoMostraOsPrecosDoEanERecusaODesconhecido()
        {
            const long ean = 7890000099073;
            BancoTeste.Produto(9907, ean, "RODO TESTE", 12.30m);
            BancoTeste.Sql("update tbSuperProdutoVenda set vlPromocao = 11.00, dtInicioPromocao = '2020-01-01', dtFimPromocao = '2099-12-31' where cdEmpresa = 10 and cdSuperProduto = 9907");
            Aparelho.Abrir(typeof(MenuLoja));
            Aparelho.Tocar(Resource.Id.btnAuditoriaPreco);

            // BUSCAR with an empty field warns, and reading an unknown EAN warns too; each dialog
            // must be dismissed before going on.
            Aparelho.Tocar(Resource.Id.buttonSalvar);
            Assert.Equal("Informe um produto.", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            Aparelho.Ler(Resource.Id.edtEAN, "7890000099998");
            Assert.Equal("Produto não encontrado.", Aparelho.Dialogo);
            Aparelho.Responder("OK");

            // Typing without Enter does not search, so the button triggers it.
            Aparelho.Digitar(Resource.Id.edtEAN, ean.ToString());
            Aparelho.Tocar(Resource.Id.buttonSalvar);
            // Online, the promotion text carries its end date with a two-digit year, unlike the
            // offline view read from the file.
            Assert.Equal(("RODO TESTE", ean.ToString(), "R$ 12,30", "R$ 11,00 até 31/12/99"), (Aparelho.View<TextView>(Resource.Id.textViewNmProduto).Text,
                Aparelho.View<TextView>(Resource.Id.textViewCodigoEAN).Text, Aparelho.View<TextView>(Resource.Id.textViewValorNormal).Text,
                Aparelho.View<TextView>(Resource.Id.textViewValorPromocao).Text));
            // Cancel closes the price screen and leaves the menu on top.
            Aparelho.Tocar(Resource.Id.buttonCancela);
            Assert.IsType<MenuLoja>(Screens.Atual);
        }
    }
}
