/*
 * Keeps one database connection profile in static fields and saves it to, or loads it from, a text
 * file at Caminho under the app's external files directory. GravarArquivo joins the fields with
 * "!@#$" and runs the user and password through Rotinas.BitXor keyed by Servidor. LerArquivo
 * reverses this and then calls Dal.Dados.Conecta, so each load also opens a connection to that
 * profile. The branch-change methods chain these calls across Banco.txt, BancoLoja.txt and
 * BancoDorsal.txt, so the fields and Caminho always hold whichever file was handled last.
 */
using System;
using System.Linq;
using System.Text;
using Android.Content;
using Android.App;
using System.IO;

namespace ColetorAndroid.Util
{
    public static class Banco
    {
        public static string diretorio = string.Format("{0}", Application.Context.GetExternalFilesDir(null));

        public static string Servidor { get; set; }
        public static string NmBanco { get; set; }
        public static string Usuario { get; set; }
        public static string Senha { get; set; }
        public static int CdEmpresa { get; set; }
        public static int CdEmpresaFilial { get; set; }

        /// <summary>
        /// Used until a file sets it; LerArquivo also falls back to this value when the stored code
        /// is missing or cannot be parsed.
        /// </summary>
        public static Global.TipoSGBD SGBD = Global.TipoSGBD.SQLServer;

        /// <summary>
        /// Shared by every method here, and each one sets it before reading or writing, so callers
        /// must not expect it to keep an earlier path.
        /// </summary>
        public static string Caminho { get; set; }

        /// <summary>
        /// Writes seven fields in the fixed order LerArquivo expects. Usuario and Senha are keyed
        /// by the current Servidor, so changing Servidor before saving re-keys them to match the
        /// next read.
        /// </summary>
        public static void GravarArquivo()
        {
            string separador = "!@#$";
            System.Text.StringBuilder txt = new System.Text.StringBuilder();
            txt.Append(Servidor + separador);
            txt.Append(NmBanco + separador);
            txt.Append(Util.Rotinas.BitXor(Servidor, Usuario) + separador);
            txt.Append(Util.Rotinas.BitXor(Servidor, Senha) + separador);
            txt.Append(CdEmpresa.ToString() + separador);
            txt.Append(CdEmpresaFilial.ToString() + separador);
            // Stored as the enum's integer value, not its name.
            txt.Append(Convert.ToInt32(SGBD));
            Util.Rotinas.CriaArquivoTextoString(Caminho, txt.ToString());
        }

        /// <summary>
        /// Returns false only when the file is absent. Any parse or connection error is thrown,
        /// except in the legacy "#" retry case.
        /// </summary>
        public static Boolean LerArquivo(string separador = "!@#$")
        {
            try
            {
                if (File.Exists(Caminho))
                {
                    using FileStream file = File.OpenRead(Caminho);
                    int tamanhoArquivo = Convert.ToInt32(file.Length);
                    byte[] bytes = new byte[tamanhoArquivo];
                    file.Read(bytes, 0, tamanhoArquivo);


                    // A file written before the SGBD field existed splits into six parts. Then
                    // banco[6] throws inside the inner try, and SGBD becomes SQLServer.
                    string[] banco = new UTF8Encoding(true).GetString(bytes, 0, bytes.Length).Split(separador);

                    Servidor = banco[0];
                    NmBanco = banco[1];
                    Usuario = banco[2];
                    Senha = banco[3];
                    CdEmpresa = Convert.ToInt32(banco[4]);
                    CdEmpresaFilial = Convert.ToInt32(banco[5]);
                    try
                    {
                        if (Convert.ToInt32(banco[6]) == Convert.ToInt32(Global.TipoSGBD.MySQL))
                            Util.Banco.SGBD = Global.TipoSGBD.MySQL;
                        else
                            Util.Banco.SGBD = Global.TipoSGBD.SQLServer;
                    }
                    catch
                    {
                        Util.Banco.SGBD = Global.TipoSGBD.SQLServer;
                    }

                    // The same BitXor with the same Servidor key undoes the step in GravarArquivo.
                    // The trim drops padding around the recovered text.
                    Usuario = Rotinas.BitXor(Servidor, Usuario).Trim();
                    Senha = Rotinas.BitXor(Servidor, Senha).Trim();

                    // Connects with the values just loaded, which is why the branch-change methods
                    // read a file before querying or rewriting it.
                    Dal.Dados.Conecta();
                    file.Flush();
                    file.Close();
                    return true;
                }
            }
            catch
            {
                // Only a file without "!@#$" is read again in the old "#" format; any other error is the real one.
                if (separador == "!@#$" && !File.ReadAllText(Caminho).Contains(separador))
                    return LerArquivo("#");
                else
                    throw;
            }
            return false;
        }
        /// <summary>
        /// Runs three steps in order: load Banco.txt and connect, look up the new branch's store
        /// server, save Banco.txt. It then loads BancoLoja.txt, swaps in that server and the
        /// branch, and saves it. A query failure throws before either file is written.
        /// </summary>
        public static Boolean AlteraFilial(int cdFilialNova)
        {
            string servidorLoja = "";

            Caminho = diretorio + "/Banco.txt";

            if (Util.Banco.LerArquivo())
            {
                try
                {
                    // The query runs on the connection opened by the Banco.txt load above.
                    // ToString is applied to the raw result before any check, and the value
                    // becomes the Servidor written to BancoLoja.txt.
                    servidorLoja = Dal.Dados.SelectSQL(
                         string.Format(@"Select valor from
                                         tbSolParametro where nmParametro = 'DiretorioCupomPDV' AND
                                         cdEmpresa = {0} AND
                                         cdPessoaFilial = {1}",
                                         CdEmpresa, cdFilialNova)).ToString();
                }
                catch(Exception ex)
                {
                    throw new Exception("Não possivel alterar a filial: \n Verifique a conexão com o servidor central, ou se o filial existe!\n" + ex.Message);
                }

                CdEmpresaFilial = cdFilialNova;
                GravarArquivo();
            }
            else
            {
                throw new Exception("Banco.txt não existe!");
            }

            // Loading this file reconnects to the store profile, so the central connection is no
            // longer the current one afterwards.
            Caminho = diretorio + "/BancoLoja.txt";

            if (Util.Banco.LerArquivo())
            {
                Servidor = servidorLoja;
                CdEmpresaFilial = cdFilialNova;
                GravarArquivo();
            }
            else
            {
                throw new Exception("BancoLoja.txt não existe!");
            }
            return true;
        }
        /// <summary>
        /// Unlike AlteraFilial, it catches every failure and writes status lines to msg. It returns
        /// true if at least one file was rewritten, even when others failed.
        /// </summary>
        public static Boolean AlteraFilialNovo(int cdFilialNova, ref string msg)
        {
            bool retorno = false;
            StringBuilder sb = new StringBuilder();
            try
            {
                Caminho = diretorio + "/Banco.txt";

                if (Util.Banco.LerArquivo())
                {
                    CdEmpresaFilial = cdFilialNova;
                    GravarArquivo();
                    sb.AppendLine("Banco.txt alterado!");
                    retorno = true;
                }
                else
                {
                    sb.AppendLine("Banco.txt não existe!");
                }
            }
            catch
            {
                sb.AppendLine("Banco.txt NÃO alterado!");
            }
           
            string servidorLoja = string.Empty;
            try
            {
                // Runs on whatever connection is current, which after a successful Banco.txt load
                // is that profile's. A failure or an empty result skips both store files.
                servidorLoja = Dal.Dados.SelectSQL(
                    string.Format(@"Select valor from
                                         tbSolParametro where nmParametro = 'DiretorioCupomPDV' AND
                                         cdEmpresa = {0} AND
                                         cdPessoaFilial = {1}",
                                     CdEmpresa, cdFilialNova)).ToString();
            }
            catch
            {
                servidorLoja = string.Empty;
            }
            if (string.IsNullOrEmpty(servidorLoja))
            {
                sb.AppendLine(string.Format("Servidor Loja não parametrizado para a filial de código {0}!", cdFilialNova));
                sb.AppendLine("BancoLoja.txt NÃO alterado!");
                sb.AppendLine("BancoDorsal.txt NÃO alterado!");
            }
            else
            {
                try
                {
                    Caminho = diretorio + "/BancoLoja.txt";
                    if (Util.Banco.LerArquivo())
                    {
                        Servidor = servidorLoja;
                        CdEmpresaFilial = cdFilialNova;
                        GravarArquivo();
                        sb.AppendLine("BancoLoja.txt alterado!");
                        retorno = true;
                    }
                    else
                    {
                        sb.AppendLine("BancoLoja.txt não existe!");
                    }
                }
                catch
                {
                    sb.AppendLine("BancoLoja.txt NÃO alterado!");
                }
                try
                {
                    // BancoDorsal.txt gets the same store server and branch as BancoLoja.txt. Its
                    // outcome is logged separately, so one file can succeed while the other fails.
                    Caminho = diretorio + "/BancoDorsal.txt";
                    if (Util.Banco.LerArquivo())
                    {
                        Servidor = servidorLoja;
                        CdEmpresaFilial = cdFilialNova;
                        GravarArquivo();
                        sb.AppendLine("BancoDorsal.txt alterado!");
                        retorno = true;
                    }
                    else
                    {
                        sb.AppendLine("BancoDorsal.txt não existe!");
                    }
                }
                catch
                {
                    sb.AppendLine("BancoDorsal.txt NÃO alterado!");
                }
              }
            msg = sb.ToString();
            return retorno;
        }

        /// <summary>
        /// Loads and connects to a named profile file in the same directory. A missing file becomes
        /// an exception naming it, not a false return.
        /// </summary>
        public static void LerArquivoBanco(string arquivo)
        {
            Caminho = diretorio + "/" + arquivo;
            
            if (!Util.Banco.LerArquivo())
            {
                throw new Exception(arquivo + " não existe!");
            }
        }

    }
}
