/*
 * Validates a login by deriving a numeric password factor and calling a stored login procedure in
 * the syntax of the configured database engine. On a returned row it builds the user and stores it
 * in a global field. When a positive branch code is configured, the branch is first looked up
 * through DBFilial and attached to the user. No rows gives false, and an unconfigured engine
 * raises an exception.
 */
using ColetorAndroid.Dal;
using ColetorAndroid.Util;
using System;
using System.Data;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using ColetorAndroid.ValreBex.DB;
using ColetorAndroid.ValreBex.Entidades;

namespace ColetorAndroid.ValreBex.DB
{
    using Banco = ColetorAndroid.Util.Banco;

    public class DBUsuario
    {
        public bool UsuarioValido(string conta, string senha)
        {
            try
            {
                int intSenha;
                // The account is trimmed and upper-cased before deriving the password factor, as
                // it is for the query, so the same letters in any case give the same value.
                intSenha = Rotinas.SenhaFator(conta.Trim().ToUpper(), senha);

                DataTable dt;
                switch (Banco.SGBD)
                {
                    case Global.TipoSGBD.SQLServer:
                        // Single quotes in the account are doubled so they stay inside the SQL
                        // string literal; the factor is formatted as digits only.
                        dt = Dados.SelectSQL(string.Format(@"EXEC [dbo].[sp_valrebex_login] '{0}', '{1}'", conta.Trim().ToUpper().Replace("'", "''"), intSenha.ToString()), "Usuario");
                        break;
                    case Global.TipoSGBD.MySQL:
                        // MySQL string literals also treat backslash as an escape, so backslashes
                        // are doubled as well as quotes.
                        dt = Dados.SelectSQL(string.Format(@"CALL sp_valrebex_login ('{0}', '{1}') ", conta.Trim().ToUpper().Replace("\\", "\\\\").Replace("'", "''"), intSenha.ToString()), "Usuario");
                        break;
                    default:
                        throw new Exception("SGBD não configurado!");
                }

                
                if (dt.Rows.Count > 0)
                {
                    Usuario usuario = new Usuario
                    {
                        Codigo = Convert.ToInt32(dt.Rows[0]["cdUsuario"]),
                        Nome = Convert.ToString(dt.Rows[0]["nmUsuario"]),
                        Conta = Convert.ToString(dt.Rows[0]["Conta"]),
                        Senha = Convert.ToString(dt.Rows[0]["Senha"])
                    };
                    // A branch code of zero or less skips the lookup and leaves Filial unset; the
                    // lookup itself may also yield null.
                    if(Banco.CdEmpresaFilial > 0)
                    {
                        DBFilial dbfilial = new DBFilial();
                        usuario.Filial = dbfilial.RecuperaFilial(Banco.CdEmpresaFilial);
                    }
                   
                    // Set only on success, so a failed login leaves any earlier user in place.
                    Global.UsuarioDorsal = usuario;
                    
                    return true;
                }
                else
                    return false;
            }
            catch (SqlException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
