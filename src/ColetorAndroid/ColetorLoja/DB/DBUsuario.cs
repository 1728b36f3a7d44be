using System;
using System.Data;
using System.Data.SqlClient;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;
using ColetorAndroid.ValreBex.DB;
using ColetorLojaApp.Entidades;

namespace ColetorAndroid.ColetorLoja.DB
{
    public class DBUsuario
    {
        /// <summary>
        /// O usuário do banco central com esta conta e senha (tbSolUsuario guarda o
        /// Rotinas.SenhaFator da conta e da senha); null quando não confere.
        /// </summary>
        public static DataRow BuscarUsuario(string conta, string senha)
        {
            DataTable dt = Dados.SelectSQL("select cdUsuario, nmUsuario, Conta from tbSolUsuario where upper(Conta) = @Conta and Senha = @Senha", "tbSolUsuario",
                new[]
                {
                    new SqlParameter("@Conta", conta.Trim().ToUpper()),
                    new SqlParameter("@Senha", Rotinas.SenhaFator(conta.Trim().ToUpper(), senha))
                });
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }

        /// <summary>
        /// Confere a conta e a senha no banco central e, quando conferem, guarda o usuário da
        /// filial em Global.UsuarioLoja (com a senha digitada, que o NUsuario grava cifrada).
        /// </summary>
        public bool UsuarioValido(string conta, string senha)
        {
            DataRow usuario = BuscarUsuario(conta, senha);
            if (usuario == null)
                return false;
            Global.UsuarioLoja = new Usuario
            {
                Codigo = Convert.ToInt32(usuario["cdUsuario"]),
                Nome = usuario["nmUsuario"].ToString(),
                Conta = usuario["Conta"].ToString(),
                Senha = senha,
                Filial = new DBFilial().RecuperaFilial(Banco.CdEmpresaFilial) ?? new Filial { Codigo = Banco.CdEmpresaFilial }
            };
            return true;
        }
    }
}
