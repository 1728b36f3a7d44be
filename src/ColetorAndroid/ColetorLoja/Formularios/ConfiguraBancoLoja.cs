/*
 * Sets up the store module's entry screen on top of ConfiguraBanco by supplying its settings file,
 * module name and first screen. Online and offline login both go through Entrar. Entrar records
 * whether the session is offline and registers the operator from Global.UsuarioLoja.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Android.App;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorLoja.Negocio;

namespace ColetorAndroid.ColetorLoja.Formularios
{
    /// <summary>
    /// Entrada do Loja (BancoLoja.txt). O login guarda o usuário em Usuario.xml, que serve ao login
    /// sem o banco central.
    /// </summary>
    [Activity(Label = "Loja", Icon = "@drawable/LogoLoja")]
    public class ConfiguraBancoLoja : ConfiguraBanco
    {
        protected override string Arquivo => "BancoLoja.txt";
        protected override string Modulo => "LOJA";
        protected override Type PrimeiraTela => typeof(MenuLoja);

        protected override Task<bool> Login(string conta, string senha)
        {
            return Task.FromResult(Entrar(new NUsuario().UsuarioValido(conta, senha), false));
        }

        protected override Task<bool> LoginOffline(string conta, string senha, SqlException erro)
        {
            // Offline login validates against the saved user file; the SqlException that triggered
            // it is not used.
            return Task.FromResult(Entrar(new NUsuario().RecuperarUsuarioDoArquivo(conta, senha), true));
        }

        /// <summary>
        /// The UsuarioOffLine flag set here is what MenuLoja checks to disable Etiqueta Eletrônica.
        /// A failed login changes nothing and just returns false.
        /// </summary>
        static bool Entrar(bool valido, bool offline)
        {
            if (valido)
            {
                Global.UsuarioLoja.UsuarioOffLine = offline;
                Operador(Global.UsuarioLoja.Codigo, Global.UsuarioLoja.Nome);
            }
            return valido;
        }
    }
}
