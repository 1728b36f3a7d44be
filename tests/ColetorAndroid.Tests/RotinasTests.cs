/*
 * Tests the static Rotinas helpers without a device: scale-label parsing, code conversion,
 * address-label splitting, BitXor and SenhaFator. The async weight extraction is read through
 * Result.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Host;
using ColetorAndroid.Util;
using Xunit;

namespace ColetorAndroid.Tests
{
    public class EtiquetaBalancaTests
    {
        [Fact]
        public void CodigoEPesoComDecimais()
        {
            // 2 | 0123 (código) | 0012345 (peso, 3 decimais) | 7 (dígito verificador)
            const string etiqueta = "2012300123457";
            // The 4 is the code field's length, so the digits 0123 after the leading 2 give 123.
            Assert.Equal(123, Rotinas.ExtraiEanDaEtiqueta(etiqueta, 4));
            Assert.Equal(12.345m, Rotinas.ExtraiPesoDaEtiqueta(null, etiqueta, 4, false, 3, false, false).Result);
            // Only the decimal count changes: the field 0012345 gives 12.345 with 3 places and
            // 123.45 with 2.
            Assert.Equal(123.45m, Rotinas.ExtraiPesoDaEtiqueta(null, etiqueta, 4, false, 2, false, false).Result);
        }

        [Fact]
        public void EtiquetaQueNaoEDeBalancaEhRecusada()
        {
            // An ordinary EAN fails the scale-label check, and the thrown Exception is read
            // through Result.
            var erro = Assert.ThrowsAsync<Exception>(() => Rotinas.ExtraiPesoDaEtiqueta(null, "7891234567895", 4, false, 3, false, false)).Result;
            Assert.Contains("inválida", erro.Message);
        }
    }

    public class CodigosTests
    {
        [Theory]
        [InlineData("996000001234", 1234)]   // máscara da U.M.A.
        [InlineData("995000001234", 0)]      // outra máscara
        [InlineData("1234", 1234)]           // número simples
        [InlineData("123456789", 123456789)]
        [InlineData("1234567890", 0)]        // longo demais sem máscara
        [InlineData("12A4", 0)]
        [InlineData("", 0)]
        public void ConverteCodigo12(string codigo, int esperado)
        {
            // Only the 996 mask yields a number. Otherwise the input must be plain digits, at most
            // nine of them, or the result is 0.
            Assert.Equal(esperado, Rotinas.ConverteCodigo12(codigo, Rotinas.MascaraCodigo12.UMA));
        }

        [Fact]
        public void EtiquetaDeEndereco()
        {
            var endereco = Rotinas.LeEtiquetaEndereco("A01-0203");
            Assert.Equal("A01", endereco.Bairro);
            Assert.Equal("0203", endereco.Endereco);
            // A label with no hyphen, or with nothing after it, throws.
            Assert.Throws<Exception>(() => Rotinas.LeEtiquetaEndereco("A010203"));
            Assert.Throws<Exception>(() => Rotinas.LeEtiquetaEndereco("A01-"));
        }

        [Fact]
        public void BitXorVoltaAoTextoESenhaFatorDependeDaContaSemCaixa()
        {
            string codificado = Rotinas.BitXor("127.0.0.1", "coletor");
            Assert.NotEqual("coletor", codificado);
            // Applying BitXor twice with the same key gives back the text, once padding is
            // trimmed.
            Assert.Equal("coletor", Rotinas.BitXor("127.0.0.1", codificado).Trim());
            // SenhaFator ignores the case of the account but changes with the password.
            Assert.Equal(Rotinas.SenhaFator("joao", "123"), Rotinas.SenhaFator("JOAO", "123"));
            Assert.NotEqual(Rotinas.SenhaFator("JOAO", "123"), Rotinas.SenhaFator("JOAO", "124"));
        }
    }
}
