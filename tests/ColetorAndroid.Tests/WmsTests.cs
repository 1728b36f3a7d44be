/*
 * Tests the WMS screen that deletes a pre-stored U.M.A., step by step as a barcode reader would
 * feed it: load, then U.M.A., then address. Each step enables only the next field, and wrong
 * readings open dialogs that must be dismissed. A second test covers per-branch parameters and
 * weight taken from a price label.
 */
using System;
using Android.App;
using Android.Host;
using Android.Widget;
using ColetorAndroid.ColetorWMS.Formularios;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;
using Xunit;

namespace ColetorAndroid.Tests
{
    public class WmsTests
    {
        [Fact]
        public void ExcluiUmaPreArmazenadaPelasEtapasDoLeitor()
        {
            Aparelho.Novo();
            BancoTeste.Configurar();
            Global.cdOperador = 5;
            // Leftover rows from earlier runs are deleted first, so the counts and lookups below
            // see only this test's data.
            BancoTeste.Sql("delete from tbWmsCargaUma where cdWmsCarga = 4401; delete from tbWmsEndereco where Bairro = 'T01'; delete from tbSolLog where iDocTipo = 254");
            // Load 4401 gets U.M.A. 123 at T01-0101 and U.M.A. 124 at T01-0102. Only T01-0101 has
            // an address row that holds U.M.A. 123.
            BancoTeste.Sql("insert into tbWmsCargaUma (cdPessoaFilial, cdWmsCargaUma, cdWmsCarga, Bairro, Endereco, cdProduto) values (1, 123, 4401, 'T01', '0101', 9), (1, 124, 4401, 'T01', '0102', 9)");
            BancoTeste.Sql("insert into tbWmsEndereco (cdPessoaFilial, Bairro, Endereco, inPega, inBloqueadoSistema, qtEstoque, cdWmsCargaUma, cdProduto) values (1, 'T01', '0101', 0, 2, 5, 123, 9)");
            Aparelho.Abrir(typeof(ExcluirUMAPreArmazenada));
            var carga = Aparelho.View<EditText>(Resource.Id.editTextCarga);
            var uma = Aparelho.View<EditText>(Resource.Id.editTextUma);
            Assert.True(carga.Enabled && !uma.Enabled);

            Aparelho.Ler(Resource.Id.editTextCarga, "4401");
            Assert.True(uma.Enabled && uma.IsFocused && !carga.Enabled);
            // Each remaining U.M.A. of the load is listed as "code: bairro - endereco".
            Assert.Contains("123: T01 - 0101", Aparelho.View<TextView>(Resource.Id.textViewUmasRestantes).Text);

            Aparelho.Ler(Resource.Id.editTextUma, "999");
            Assert.Equal("U.M.A inválida.", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            // The 996 mask turns this reading into U.M.A. 123.
            Aparelho.Ler(Resource.Id.editTextUma, "996000000123");
            // T01-0102 belongs to U.M.A. 124, so the screen refuses it for U.M.A. 123.
            Aparelho.Ler(Resource.Id.editTextEndereco, "T01-0102");
            Assert.Equal("Endereço incorreto.", Aparelho.Dialogo);
            Aparelho.Responder("OK");
            Aparelho.Ler(Resource.Id.editTextEndereco, "T01-0101");

            // SelectSQL without a table name returns a single value here. This line and the two
            // below check that the U.M.A. row is gone, the address no longer points to it, and a
            // log entry exists.
            Assert.Equal(0, Convert.ToInt32(Dados.SelectSQL("select count(*) from tbWmsCargaUma where cdWmsCargaUma = 123")));
            Assert.Equal(DBNull.Value, Dados.SelectSQL("select cdWmsCargaUma from tbWmsEndereco where Bairro = 'T01'"));
            Assert.Equal("0000010000000000123", Dados.SelectSQL("select iDocChave from tbSolLog where iDocTipo = 254 and cdSistema = 8"));
            // The deleted U.M.A. also drops out of the on-screen list.
            Assert.DoesNotContain("123:", Aparelho.View<TextView>(Resource.Id.textViewUmasRestantes).Text);
        }

        [Fact]
        public void ParametroEPesoPeloPrecoDaBalanca()
        {
            Aparelho.Novo();
            BancoTeste.Configurar();
            BancoTeste.Sql("delete from tbSolParametro where nmParametro = 'TesteParametro'; insert into tbSolParametro (cdEmpresa, cdPessoaFilial, nmParametro, valor) values (10, 1, 'TesteParametro', 'SIM')");
            Assert.Equal("SIM", Rotinas.GetParametro("TesteParametro", 10, 1));
            // The parameter is looked up per company and branch, and branch 2 has no row, so the
            // result is null.
            Assert.Null(Rotinas.GetParametro("TesteParametro", 10, 2));

            // Balança de preço: 2 | 9871 | 0002500 (R$ 25,00) | dígito; o quilo custa R$ 10,00.
            BancoTeste.Produto(9123, 9871, "QUEIJO KG", 10);
            // The true flag reads the field as a price: R$ 25,00 at R$ 10,00 per kilo gives 2.5.
            Assert.Equal(2.5m, Rotinas.ExtraiPesoDaEtiqueta(null, "2987100025007", 4, true, 3, false, false).Result);
        }
    }
}
