/*
 * Binds the shared login screen to the Comercial module's Banco.txt and MenuComercial. A
 * successful online login caches the user in the device's SQLite with a SenhaFator value instead
 * of the typed password. That cached record lets LoginOffline accept the same account and password
 * when the central database throws SqlException. Either path ends in Entrar, which sets the global
 * user and operator.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.ColetorComercial.DB;
using ColetorAndroid.ColetorLoja.DB;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    /// <summary>
    /// Entrada do Comercial (Banco.txt). O usuário de cada login fica no SQLite do coletor, para o
    /// login sem o banco central.
    /// </summary>
    [Activity(Label = "Comercial", Icon = "@drawable/LogoComercial")]
    public class ConfiguraBancoComercial : ConfiguraBanco
    {
        protected override string Arquivo => "Banco.txt";
        protected override string Modulo => "COMERCIAL";
        protected override Type PrimeiraTela => typeof(MenuComercial);

        /// <summary>
        /// A null row from BuscarUsuario means a wrong account or password and returns false
        /// without touching the local cache.
        /// </summary>
        protected override async Task<bool> Login(string conta, string senha)
        {
            DataRow linha = DBUsuario.BuscarUsuario(conta, senha);
            if (linha == null)
                return false;
            var usuario = new Usuario
            {
                Codigo = Convert.ToInt32(linha["cdUsuario"]),
                Nome = linha["nmUsuario"].ToString(),
                Conta = linha["Conta"].ToString(),
                Senha = Rotinas.SenhaFator(conta, senha).ToString(),
                UsuarioOffLine = false
            };
            await new AcessoDados<Usuario>().InsertOrUpdateItemAsync(usuario);
            Entrar(usuario);
            return true;
        }

        /// <summary>
        /// The account matches case-insensitively, but the SenhaFator value must match exactly. An
        /// account never logged in online has no cached record and is refused. UsuarioOffLine set
        /// here is what MenuPedidos checks to block the register download.
        /// </summary>
        protected override async Task<bool> LoginOffline(string conta, string senha, SqlException erro)
        {
            string fator = Rotinas.SenhaFator(conta, senha).ToString();
            var usuario = (await new AcessoDados<Usuario>().GetItemsAsync())
                .FirstOrDefault(u => string.Equals(u.Conta, conta, StringComparison.OrdinalIgnoreCase) && u.Senha == fator);
            if (usuario == null)
                return false;
            usuario.UsuarioOffLine = true;
            Entrar(usuario);
            return true;
        }

        /// <summary>
        /// Sets both globals: the full user for the Comercial screens, and the operator code and
        /// name through the base Operador.
        /// </summary>
        static void Entrar(Usuario usuario)
        {
            Global.UsuarioLormetia = usuario;
            Operador(usuario.Codigo, usuario.Nome);
        }
    }
}
