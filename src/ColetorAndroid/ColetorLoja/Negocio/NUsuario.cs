/*
 * Handles login for the store collector, online against the database and offline against a local
 * XML file. A successful online check replaces that file with the current user and stores the
 * password as a random 16-byte salt plus a PBKDF2 hash. The offline path loads the file, matches
 * the account without regard to case, checks the password with SenhaConfere and puts the user in
 * Global.UsuarioLoja. An online login therefore has to succeed once before the offline path can
 * find anyone.
 */
using System.Data;
using ColetorAndroid.Util;
using ColetorLojaApp.Entidades;
using ColetorAndroid.ColetorLoja.DB;
using ColetorAndroid.Enumeradores;
using System.Data.SqlClient;
using System.Xml.Linq;
using System.Linq;
using System.IO;
using System;
using System.Security.Cryptography;

namespace ColetorAndroid.ColetorLoja.Negocio
{
   public  class NUsuario
    {
        public string ArquivoUsuario
            { get { return Banco.diretorio + @"/Usuario.xml"; } }

        #region Usuarios
        /// <summary>
        /// The file is rewritten only after a valid login. SalvarArquivoUsuario reads
        /// Global.UsuarioLoja, so that field must hold the user by the time the check returns true.
        /// </summary>
        public bool UsuarioValido(string conta, string senha)
        {
            try
            {
                DBUsuario oDBUsuario = new DBUsuario();
                bool valido = oDBUsuario.UsuarioValido(conta, senha);
                if (valido)
                {
                    if (ArquivoUsuarioExiste())
                    {
                        ApagarArquivoUsuario();
                    }
                    SalvarArquivoUsuario();
                
                }
                return valido;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool ArquivoUsuarioExiste()
        {  return File.Exists(ArquivoUsuario); }
        public void ApagarArquivoUsuario()
        {
            File.Delete(ArquivoUsuario);
        }
        private void SalvarArquivoUsuario()
        {
            try
            {
                // One Usuarios root with a single Usuario element, so a new login replaces the
                // previous user rather than adding another one.
                XElement root = new XElement("Usuarios",
                   new XElement("Usuario",
                        new XElement("cdPessoaFilial", Banco.CdEmpresaFilial),
                        new XElement("Codigo", Global.UsuarioLoja.Codigo),
                        new XElement("Nome", Global.UsuarioLoja.Nome),
                    new XElement("Conta", Global.UsuarioLoja.Conta),
                    new XElement("Senha", GerarHashSenha(Global.UsuarioLoja.Senha, NovoSal()))));
                root.Save(ArquivoUsuario);
            }
            catch (Exception e)
            {
                throw e;
            }
        

        }
        /// <summary>
        /// Returns true only when the file exists and an entry matches both account and password. A
        /// missing element makes .Value throw, and the exception is rethrown with
        /// Global.UsuarioLoja left null.
        /// </summary>
        public bool RecuperarUsuarioDoArquivo( string conta, string senha)
        {
            try
            {
                // A user from an earlier session does not count: without the file nobody logs in.
                Global.UsuarioLoja = null;
                if (File.Exists(ArquivoUsuario))
                {


                    XDocument xmlFile = XDocument.Load(ArquivoUsuario);


         
                Global.UsuarioLoja  =
                    (from x in xmlFile.Element("Usuarios").Elements("Usuario")
                     select new Usuario
                     {
                         Codigo = Convert.ToInt32(x.Element("Codigo").Value),
                         Nome = x.Element("Nome").Value,
                         Conta = x.Element("Conta").Value,
                         Senha = x.Element("Senha").Value,
                         Filial = new Filial { Codigo = Convert.ToInt32(x.Element("cdPessoaFilial").Value) }
                     }).Where(y => y.Conta.ToUpper() == conta.ToUpper() && SenhaConfere(y.Senha, senha)).FirstOrDefault();

                    if (Global.UsuarioLoja != null)
                    {
                        // Replaces the stored hash with the typed password, so the user in memory
                        // carries the plain password.
                        Global.UsuarioLoja.Senha = senha;
                    }
                }
                if (Global.UsuarioLoja == null)
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                
                throw e;
            }
        }

        private static byte[] NovoSal()
        {
            byte[] sal = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(sal);
            }
            return sal;
        }

        /// <summary>
        /// The result is base64(salt), then ":", then base64 of a 32-byte key from 10000 PBKDF2
        /// iterations. A 16-byte salt gives 24 characters and the key gives 44, 69 characters in
        /// all. A null password is hashed as empty.
        /// </summary>
        private static string GerarHashSenha(string senha, byte[] sal)
        {
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(senha ?? string.Empty, sal, 10000))
            {
                return Convert.ToBase64String(sal) + ":" + Convert.ToBase64String(pbkdf2.GetBytes(32));
            }
        }

        private static bool SenhaConfere(string armazenada, string senha)
        {
            string[] partes = armazenada.Split(':');
            if (partes.Length == 2)
            {
                try
                {
                    byte[] sal = Convert.FromBase64String(partes[0]);
                    // This only checks that the second part is valid base64; a FormatException
                    // from either part drops through to the plain comparison below.
                    Convert.FromBase64String(partes[1]);
                    return GerarHashSenha(senha, sal) == armazenada;
                }
                catch (FormatException)
                {
                }
            }
            // A stored value that is not in salt:hash form is compared as plain text.
            return armazenada == senha;
        }
        #endregion
    }
}
