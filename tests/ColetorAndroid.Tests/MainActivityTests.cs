/*
 * Starts the app's entry menu MainActivity on the host and checks its header, the screen each menu
 * button opens and the exit button. Every navigation replaces the menu rather than stacking on top
 * of it.
 */
using System;
using Android.Host;
using Android.Views;
using Android.Widget;
using Xunit;

namespace ColetorAndroid.Tests
{
    public class MainActivityTests
    {
        [Fact]
        public void AbreComVersaoDoManifesto()
        {
            Aparelho.Iniciar(typeof(MainActivity));
            Assert.IsType<MainActivity>(Screens.Atual);
            // Both the version label and Global.VersaoSoFinal are set as soon as the menu starts.
            Assert.Equal("Versão: 1.0.0", Aparelho.View<TextView>(Resource.Id.lblVersao).Text);
            Assert.Equal("0", Global.VersaoSoFinal);
            // The change-branch button is hidden on a fresh start.
            Assert.Equal(ViewStates.Gone, Aparelho.View<Button>(Resource.Id.btnAlterarFilial).Visibility);
        }

        [Theory]
        [InlineData(Resource.Id.btnDorsal, typeof(ValreBex.Formularios.ConfiguraBancoDorsal))]
        [InlineData(Resource.Id.btnColetorComercial, typeof(ColetorComercial.Formularios.ConfiguraBancoComercial))]
        [InlineData(Resource.Id.btnColetorWMS, typeof(ColetorWMS.Formularios.ConfiguraBancoWMS))]
        [InlineData(Resource.Id.btnColetorLoja, typeof(ColetorLoja.Formularios.ConfiguraBancoLoja))]
        [InlineData(Resource.Id.btnColetorConfig, typeof(Base.Configuracoes))]
        public void CadaBotaoAbreSuaTelaEFechaOMenu(int botao, Type tela)
        {
            Aparelho.Iniciar(typeof(MainActivity));
            Aparelho.Tocar(botao);
            // Only the new screen remains, so the menu closed itself after starting it.
            Assert.Single(Screens.Pilha);
            Assert.IsType(tela, Screens.Atual);
        }

        [Fact]
        public void SairFechaOMenu()
        {
            Aparelho.Iniciar(typeof(MainActivity));
            Aparelho.Tocar(Resource.Id.btnSair);
            // Leaving closes the menu completely and shows the Saindo... toast.
            Assert.Empty(Screens.Pilha);
            Assert.Contains("Saindo...", Screens.Toasts);
        }
    }
}
