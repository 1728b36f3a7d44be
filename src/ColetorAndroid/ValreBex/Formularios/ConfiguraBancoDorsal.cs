/*
 * Configures ConfiguraBanco for the DORSAL module: its settings file, its module name,
 * ColetorComanda as the first screen, and a login that checks the account through DBUsuario.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using ColetorAndroid.Base;
using ColetorAndroid.ValreBex.DB;

namespace ColetorAndroid.ValreBex.Formularios
{
    /// <summary>Entrada do Dorsal (BancoDorsal.txt), em SQL Server ou MySQL.</summary>
    [Activity(Label = "Dorsal")]
    public class ConfiguraBancoDorsal : ConfiguraBanco
    {
        protected override string Arquivo => "BancoDorsal.txt";
        protected override string Modulo => "DORSAL";
        protected override Type PrimeiraTela => typeof(ColetorComanda);

        protected override Task<bool> Login(string conta, string senha)
        {
            bool valido = new DBUsuario().UsuarioValido(conta, senha);
            if (valido)
                Operador(Global.UsuarioDorsal.Codigo, Global.UsuarioDorsal.Nome);
            return Task.FromResult(valido);
        }
    }
}
