/*
 * Checks how NEtiquetaCartaz renders a product label to a Bitmap from the rows in tbLayOut and
 * tbLayOutCampo, how it records a print request, and how the Bluetooth printer path turns the same
 * label into raster bytes. The constructor points the session at branch 91, replaces that branch's
 * label parameters so layout 9901 is the normal label and 9902 the wholesale one, and seeds
 * product 9907. Every rendering uses 8 by 8 dots per millimetre, so layout millimetres become
 * pixels when multiplied by 8. Escuros counts dark pixels in a rectangle to check what landed
 * where.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Widget;
using ColetorAndroid.ColetorLoja.Negocio;
using ColetorAndroid.ImpressoraBlueTooth;
using ColetorAndroid.Util;
using ColetorLojaApp.Entidades;
using ColetorLojaApp.Enumeradores;
using Xunit;

namespace ColetorAndroid.Tests
{
    public class EtiquetaTests
    {
        const long Ean = 7890000099073;
        const int Filial = 91; // parâmetros de etiqueta próprios, fora da filial dos dados de exemplo

        public EtiquetaTests()
        {
            Aparelho.Novo();
            BancoTeste.Configurar("BancoLoja.txt");
            // Banco.CdEmpresaFilial and the user's branch are both set to 91, so the label lookups
            // read this branch's parameters.
            Banco.CdEmpresaFilial = Filial;
            Global.UsuarioLoja = new Usuario { Codigo = 7, Filial = new Filial { Codigo = Filial } };
            BancoTeste.Produto(9907, Ean, "DETERGENTE TESTE", 12.34m);
            // Layout 9901 (60 x 40 mm): preço em (2, 14) mm, código de barras em (2, 18) mm com 30 x 9 mm.
            // Layout 9902 (50 x 30 mm), o de atacado: preços das faixas 1 e 2 (campos 61 e 86) em (2, 20) mm.
            BancoTeste.Sql("replace into tbLayOut (cdLayOut, nmLayOut, DistVertical, DistHorizontal) values (9901, 'TESTE', 40, 60), (9902, 'TESTE ATACADO', 30, 50)");
            // Deleting the layouts' fields first makes the insert below repeatable on a database
            // that already holds them.
            BancoTeste.Sql("delete from tbLayOutCampo where cdLayOut in (9901, 9902)");
            // Each tuple is layout, field, X and Y in mm, width and height in mm, alignment, font,
            // size and bold flag. In layout 9901, field 0 is the price and field 4 is the barcode.
            BancoTeste.Sql("insert into tbLayOutCampo (cdLayOut, cdCampo, PosicaoX, PosicaoY, Largura, Altura, Alinhamento, nmFonte, TamanhoFonte, inNegrito) values " +
                           "(9901, 0, 2, 14, 28, 10, 0, 'sans-serif', 24, 1), (9901, 4, 2, 18, 30, 9, 0, 'sans-serif', 8, 0), (9902, 61, 2, 20, 28, 8, 0, 'sans-serif', 24, 1), (9902, 86, 2, 20, 28, 8, 0, 'sans-serif', 24, 1)");
            // The branch's parameters are cleared before inserting, so only these two layout
            // choices exist and a test can insert another without a key clash.
            BancoTeste.Sql($"delete from tbSolParametro where cdEmpresa = 10 and cdPessoaFilial = {Filial}");
            BancoTeste.Sql($"insert into tbSolParametro values (10, {Filial}, 'LayoutEtiquetaBlueTooth', '9901'), (10, {Filial}, 'LayoutEtiquetaBlueToothAtacado1', '9902')");
        }

        /// <summary>
        /// Counts pixels in the half-open rectangle x0..x1, y0..y1 whose RGB value, with alpha
        /// masked off, is below 0x808080 as an integer; for gray pixels that means darker than
        /// mid-gray. For example, (16, 144, 256, 216) scans 240 × 72 = 17280 pixels.
        /// </summary>
        static int Escuros(Bitmap b, int x0, int y0, int x1, int y1) =>
            Enumerable.Range(y0, y1 - y0).Sum(y => Enumerable.Range(x0, x1 - x0).Count(x => (b.GetPixel(x, y) & 0xFFFFFF) < 0x808080));

        [Fact]
        public void EtiquetaDesenhadaNoTamanhoDoLayoutComPrecoECodigoDeBarras()
        {
            var etiqueta = new NEtiquetaCartaz().GerarEtiqueta(Ean, 8, 8);

            // 60 × 40 mm at 8 dots per mm gives 480 × 320.
            Assert.Equal((480, 320), (etiqueta.Width, etiqueta.Height));
            // The price field at (2, 14) mm starts at x = 16. The rectangle starts 24 pixels above
            // the baseline, matching font size 24, and spans x 16 to 240.
            Assert.True(Escuros(etiqueta, 16, 112 - 24, 240, 113) > 100);   // "12,34" sobre a linha de base y = 112
            // The barcode at (2, 18) mm with 30 × 9 mm covers x 16..256 and y 144..216.
            Assert.True(Escuros(etiqueta, 16, 144, 256, 216) > 1000);       // as barras do EAN
            // Everything from y = 220 down must stay blank; this is the area the logo test fills.
            Assert.Equal(0, Escuros(etiqueta, 0, 220, 480, 320));
        }

        [Fact]
        public void LogoNoTamanhoDoLayout()
        {
            // Logo de 20 x 5 mm em (2, 30) mm: um PNG de um ponto preto esticado a 160 x 40 pontos.
            BancoTeste.Sql("update tbLayOut set Logo = X'89504e470d0a1a0a0000000d49484452000000010000000108000000003a7e9b550000000a49444154789c636000000002000148afa4710000000049454e44ae426082', " +
                "LogoLargura = 20, LogoAltura = 5, LogoDistHorizontal = 2, LogoDistVertical = 30 where cdLayOut = 9901");
            // The logo sits at (16, 240) and measures 160 × 40 pixels, entirely inside y 220..320.
            // The dark count must therefore equal exactly 6400: the stretched point fills its box
            // and nothing else is drawn there.
            Assert.Equal(160 * 40, Escuros(new NEtiquetaCartaz().GerarEtiqueta(Ean, 8, 8), 0, 220, 480, 320));
        }

        [Theory]
        [InlineData("AtacadoQtde = 6, AtacadoPreco = 11.5")]
        [InlineData("AtacadoQtde2 = 6, AtacadoPreco2 = 11.5")]  // só a faixa 2: sem quantidade nem desconto da faixa 1
        public void ProdutoComPrecoDeAtacadoUsaOLayoutDeAtacado(string faixa)
        {
            // Either tier alone must make the generator switch to the wholesale layout 9902.
            BancoTeste.Sql($"update tbSuperProduto set {faixa} where cdEmpresa = 10 and cdSuperProduto = 9907");
            var etiqueta = new NEtiquetaCartaz().GerarEtiqueta(Ean, 8, 8);

            // 50 × 30 mm gives 400 × 240, which shows layout 9902 was chosen.
            Assert.Equal((400, 240), (etiqueta.Width, etiqueta.Height));
            // Fields 61 and 86 both sit at (2, 20) mm with baseline y = 160, so whichever tier is
            // set, its price 11,50 lands in the same band.
            Assert.True(Escuros(etiqueta, 16, 160 - 24, 240, 161) > 100);   // "11,50"
        }

        /// <summary>
        /// Os tributos das faixas 1 e 3 (campos 110 e 112 do layout 9903) saem como o layout com os
        /// textos esperados fixos nos mesmos lugares (campos Extra01 e Extra03) os desenha.
        /// </summary>
        [Fact]
        public void TributosDasFaixasDeAtacadoTrazemValorEPercentual()
        {
            // All three tiers are set, and the test expects layout 9903, registered below as the
            // tier-3 layout, to be used. Taxes are 32.1 percent of each tier price: 11.5 × 0.321 =
            // 3.6915, shown as 3,69, and 10 × 0.321 = 3.21.
            BancoTeste.Sql("update tbSuperProduto set AtacadoQtde = 6, AtacadoPreco = 11.5, AtacadoQtde2 = 12, AtacadoPreco2 = 11, AtacadoQtde3 = 24, AtacadoPreco3 = 10, " +
                "prTotalTributos = 32.1 where cdEmpresa = 10 and cdSuperProduto = 9907");
            BancoTeste.Sql($"replace into tbLayOut (cdLayOut, nmLayOut, DistVertical, DistHorizontal) values (9903, 'TESTE TRIBUTOS', 30, 50); " +
                $"insert into tbSolParametro values (10, {Filial}, 'LayoutEtiquetaBlueToothAtacado3', '9903')");
            // Rewrites every field of layout 9903 and renders on the UI thread through Ui.Run, so
            // both bitmaps share the same layout size and differ only in field content.
            Bitmap Etiqueta(string campos)
            {
                BancoTeste.Sql("delete from tbLayOutCampo where cdLayOut = 9903; insert into tbLayOutCampo (cdLayOut, cdCampo, PosicaoX, PosicaoY, Largura, Altura, " +
                    "Alinhamento, nmFonte, TamanhoFonte, Texto) values " + campos);
                Bitmap b = null;
                Ui.Run(() => b = new NEtiquetaCartaz().GerarEtiqueta(Ean, 8, 8));
                return b;
            }
            var etiqueta = Etiqueta("(9903, 110, 2, 10, 48, 5, 0, 'sans-serif', 16, null), (9903, 112, 2, 20, 48, 5, 0, 'sans-serif', 16, null)");
            var esperada = Etiqueta("(9903, 49, 2, 10, 48, 5, 0, 'sans-serif', 16, 'Total de Tributos R$ 3,69 (32,10%)'), " +
                "(9903, 51, 2, 20, 48, 5, 0, 'sans-serif', 16, 'Total de Tributos R$ 3,21 (32,10%)')");

            // The expected image must contain ink; otherwise two blank images would compare equal
            // and the check below would prove nothing.
            Assert.True(Escuros(esperada, 0, 0, 400, 240) > 200);
            // Pixel-by-pixel equality over 400 × 240 means the computed tax fields draw exactly
            // the fixed strings.
            Assert.Equal(0, Enumerable.Range(0, 240).Sum(y => Enumerable.Range(0, 400).Count(x => etiqueta.GetPixel(x, y) != esperada.GetPixel(x, y))));
        }

        [Fact]
        public void PedidoDeImpressaoGravado()
        {
            // Old requests for this EAN are deleted so the select below finds a single row.
            BancoTeste.Sql($"delete from tbImpressoSolicitacao where cdEAN = {Ean}");
            new NEtiquetaCartaz().SolicitarImpresso(new Produto { CodigoProduto = 9907, EAN = Ean }, Impresso.Cartaz);
            // The request is stored under branch 91 and user 7 from the constructor's session,
            // with cdImpresso 2 for Impresso.Cartaz.
            Assert.Equal(2, Convert.ToInt32(Dal.Dados.SelectSQL($"select cdImpresso from tbImpressoSolicitacao where cdEAN = {Ean} and cdPessoaFilial = {Filial} and cdUsuario = 7")));
        }

        /// <summary>Quem pede a impressora à lista e recebe o endereço escolhido.</summary>
        public class Chamador : Activity
        {
            /// <summary>
            /// Null when the list returns any result other than Ok.
            /// </summary>
            public string Endereco;
            protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) =>
                Endereco = resultCode == Result.Ok ? data.GetStringExtra("BlueTooth") : null;
        }

        [Fact]
        public void ImpressoraEscolhidaNaListaRecebeAsLinhasDaEtiqueta()
        {
            const string endereco = "00:11:22:AA:BB:CC";
            // Registers a paired device on the host so the device list has one row to show.
            Device.PairDevice("PP10B", endereco);
            Aparelho.Abrir(typeof(Chamador));
            var chamador = (Chamador)Screens.Atual;
            // Started for a result with request code 1; the list screen finishes and hands the
            // chosen address back through OnActivityResult.
            Ui.Run(() => chamador.StartActivityForResult(typeof(BlueToothListActivity), 1));
            var lista = Aparelho.View<ListView>(Resource.Id.devicelist);
            // Each row shows the device name and its address on two lines.
            Assert.Equal("PP10B\n" + endereco, ((TextView)lista.Linha(0)).Text);
            // A short click on row 0 selects it; afterwards the list is gone and Chamador is on
            // top again, holding the address.
            Ui.Run(() => lista.ClicarLinha(0, false));
            Assert.Same(chamador, Screens.Atual);
            Assert.Equal(endereco, chamador.Endereco);

            using (var impressora = new BematechPP10B(chamador.Endereco)) impressora.GerarEtiqueta(Ean, chamador);

            // ESC @, LF, GS * 8 8, uma linha raster (GS v 0, 60 bytes de 8 pontos) por linha de
            // pontos da etiqueta de 480 x 320, ESC J 30.
            byte[] saida = File.ReadAllBytes(Device.PrinterOutput(endereco));
            // The header is 7 bytes (ESC @ is 2, LF is 1, GS * 8 8 is 4), followed by 320 rows of
            // 68 bytes and then 3 bytes for ESC J 30: 7 + 21760 + 3 = 21770.
            Assert.Equal(7 + 320 * (8 + 60) + 3, saida.Length);
            var linhas = Enumerable.Range(0, 320).Select(j => saida.Skip(7 + j * 68).Take(68).ToArray()).ToList();
            // Each row header is GS v 0 with mode 0, a width of 60 bytes (60 × 8 = 480 dots, low
            // byte then high byte) and a height of one row.
            Assert.All(linhas, l => Assert.Equal(new byte[] { 0x1d, 0x76, 0x30, 0, 60, 0, 1, 0 }, l.Take(8)));
            // Row 180 lies inside the barcode band y 144..216, so some byte in it must be set.
            Assert.Contains(linhas[180].Skip(8), b => b != 0);              // as barras do EAN
            // Rows 220 onward match the blank bottom area of the bitmap, so every data byte there
            // is zero.
            Assert.All(linhas.Skip(220), l => Assert.All(l.Skip(8), b => Assert.Equal(0, b)));
        }
    }
}
