/*
 * Drives the stock-transfer screens through a simulated device, from choosing a cost center and
 * entering a description to collecting two items. It then checks that the solicitation header and
 * its items land in the database as expected. The setup rows must exist before
 * TransferenciaEstoque opens, because the screen loads its choices when it starts.
 */
using System;
using System.Linq;
using Android.App;
using Android.Host;
using Android.Widget;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.ColetorComercial.Formularios;
using ColetorAndroid.Dal;
using Xunit;

namespace ColetorAndroid.Tests
{
    public class TransferenciaEstoqueTests
    {
        [Fact]
        public void ItensColetadosSaoGravadosComOCabecalhoNumaTransacao()
        {
            Aparelho.Novo();
            // Rows are written with replace, so reruns on the same test database overwrite them
            // instead of failing on duplicate keys.
            BancoTeste.Configurar();
            Global.UsuarioLormetia = new Usuario { Codigo = 810 };
            BancoTeste.Produto(9810, 7890000098103, "FEIJAO TESTE", 8);
            BancoTeste.Produto(9811, 7890000098110, "ARROZ TESTE", 5);
            BancoTeste.Sql("replace into tbEmbalagemSuperProduto (cdEmpresa, cdSuperProduto, cdEmbalagem, qtEmbalagem) values (10, 9810, 'UN', 1), (10, 9811, 'UN', 1)");
            // Cost center 981 is mapped to 981 as its exit stock type and to 982 as its
            // destination. The header check at the end expects exactly this pair.
            BancoTeste.Sql("replace into tbCentroCusto (cdCentroCusto, nmCentroCusto, inMorto) values (981, '  TESTE CC', 0); replace into tbEstoqueTipo values (981, 'LOJA TESTE'), (982, 'AVARIA TESTE')");
            BancoTeste.Sql("replace into tbEstoqueTipoCentroCustoTransferenciaSaida values (981, 981); replace into tbEstoqueTipoCentroCustoTransferencia values (981, 982)");
            Aparelho.Abrir(typeof(TransferenciaEstoque));
            // The spinner shows the name with its leading spaces, so the name is not trimmed
            // anywhere along the way.
            Assert.Equal("  TESTE CC", Aparelho.TextoDaLinha(Resource.Id.SPN_CentroCusto, 0));
            Aparelho.Digitar(Resource.Id.editTeste, "para avaria");
            Aparelho.Tocar(Resource.Id.buttonOk);
            // OK on the header screen moves straight to the item screen.
            Assert.IsType<TransferenciaEstoqueItem>(Screens.Atual);

            // O aparelho está em pt-BR: "1.5" e "2,25" valem 1,5 e 2,25. O segundo EAN vem do leitor (Enter): uma pergunta só.
            foreach (var (qtde, ean) in new[] { ("1.5", "7890000098103"), ("2,25", "7890000098110") })
            {
                Aparelho.Digitar(Resource.Id.editTextTransfEstQtdeEmbalagem, qtde);
                if (qtde == "1.5") { Aparelho.Digitar(Resource.Id.editTextTransfEstEAN, ean); Aparelho.Tocar(Resource.Id.btnOkTransfEst); }
                else Aparelho.Ler(Resource.Id.editTextTransfEstEAN, ean);
                // Each item raises exactly one dialog, and Single fails if there are more. Its
                // EditText is filled on the UI thread before the dialog is answered.
                Ui.Run(() => ((EditText)Screens.Dialogos.Single().Conteudo).Text = "1");
                Aparelho.Responder("OK");
            }
            // Both items must be listed before finishing.
            Assert.Equal(2, Aparelho.View<ListView>(Resource.Id.listViewItensTransfEst).Adapter.Count);
            Aparelho.Tocar(Resource.Id.btnFinalizaTransfEst);

            Assert.StartsWith("Movimentação ", Aparelho.Dialogo);
            // The confirmation message has the form "Movimentação <code> ...", so the second word
            // is the new cdMovimentacaoSolicitacao.
            long cd = long.Parse(Aparelho.Dialogo.Split(' ')[1]);
            var cab = Dados.SelectSQL("select cdCentroCusto, cdEstoqueTipo, cdEstoqueTipoDestino, Historico from tbMovimentacaoSolicitacao where cdMovimentacaoSolicitacao = " + cd, "t").Rows[0];
            Assert.Equal((981, 981, 982, "para avaria"), (Convert.ToInt32(cab[0]), Convert.ToInt32(cab[1]), Convert.ToInt32(cab[2]), cab[3]));
            var itens = Dados.SelectSQL("select cdProduto, qtItem, cdEmbalagem, inTravado from tbMovimentacaoSolicitacaoItem where cdMovimentacaoSolicitacao = " + cd + " order by cdProduto", "t").Rows.Cast<System.Data.DataRow>()
                .Select(i => (Convert.ToInt32(i[0]), Convert.ToDecimal(i[1]), i[2], Convert.ToBoolean(i[3])));
            // The quantities typed as 1.5 and 2,25 are stored as 1.5 and 2.25, each in its UN
            // packaging and marked inTravado.
            Assert.Equal(new[] { (9810, 1.5m, (object)"UN", true), (9811, 2.25m, "UN", true) }, itens);
        }
    }
}
