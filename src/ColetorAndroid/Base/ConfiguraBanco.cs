/*
 * Provides the shared entry screen of a module: it loads the module's database settings into the
 * form, saves edited settings back to the module's file, and logs the operator in before opening
 * the module's first screen. Subclasses supply the file name, title, first screen and the login
 * check. A login that throws SqlException falls back to LoginOffline. The base LoginOffline
 * rethrows that error, so the outer handler shows it. Settings and session values are kept in the
 * shared static Banco and Global, so later screens see what this one stored.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Widget;
using ColetorAndroid.Util;

namespace ColetorAndroid.Base
{
    /// <summary>
    /// Entrada de um módulo: os dados do banco do módulo (gravados no seu arquivo Banco*.txt) e o
    /// login do operador, que leva à primeira tela do módulo.
    /// </summary>
    public abstract class ConfiguraBanco : BaseActivity
    {
        /// <summary>
        /// Database connection fields, filled from Banco on start and copied back to Banco by the
        /// save button.
        /// </summary>
        EditText editTextServidor, editTextBanco, editTextUsuario, editTextSenha, editTextEmpresa, editTextFilial;
        EditText editTextConta, editTextSenhaOperador;
        CheckBox checkBoxMySQL;

        /// <summary>O arquivo do banco do módulo (Banco.txt, BancoLoja.txt, BancoDorsal.txt).</summary>
        protected abstract string Arquivo { get; }

        /// <summary>
        /// Shown as the screen title.
        /// </summary>
        protected abstract string Modulo { get; }

        /// <summary>A primeira tela do módulo depois do login.</summary>
        protected abstract Type PrimeiraTela { get; }

        /// <summary>
        /// Confere a conta e a senha no banco do módulo e guarda o usuário; SqlException quando o
        /// banco não responde.
        /// </summary>
        protected abstract Task<bool> Login(string conta, string senha);

        /// <summary>O login sem o banco central, quando o módulo tem um; sem ele o erro do banco é mostrado.</summary>
        protected virtual Task<bool> LoginOffline(string conta, string senha, SqlException erro)
        {
            // Rethrown inside BtnOk_Click's try, so the outer catch shows the database error's
            // message to the operator.
            throw erro;
        }

        /// <summary>
        /// Fills the form from the module's file if it can be read. On any read error, it shows a
        /// toast with the file name and still focuses the account field.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ConfiguraBanco);

            FindViewById<TextView>(Resource.Id.textViewTitulo).Text = Modulo;
            FindViewById<TextView>(Resource.Id.textViewVersao).Text += Rotinas.VersaoColetor;
            editTextServidor = FindViewById<EditText>(Resource.Id.editTextServidor);
            editTextBanco = FindViewById<EditText>(Resource.Id.editTextBanco);
            editTextUsuario = FindViewById<EditText>(Resource.Id.editTextUsuario);
            editTextSenha = FindViewById<EditText>(Resource.Id.editTextSenha);
            editTextEmpresa = FindViewById<EditText>(Resource.Id.editTextEmpresa);
            editTextFilial = FindViewById<EditText>(Resource.Id.editTextFilial);
            checkBoxMySQL = FindViewById<CheckBox>(Resource.Id.checkBoxMySQL);
            editTextConta = FindViewById<EditText>(Resource.Id.editTextConta);
            editTextSenhaOperador = FindViewById<EditText>(Resource.Id.editTextSenhaOperador);

            FindViewById<Button>(Resource.Id.btnSalvar).Click += BtnSalvar_Click;
            FindViewById<Button>(Resource.Id.btnOk).Click += BtnOk_Click;
            FindViewById<Button>(Resource.Id.btnCancela).Click += delegate
            {
                StartActivity(typeof(MainActivity));
                Finish();
            };

            // Points Banco at this module's file, for example Banco.diretorio + "/Banco.txt" for
            // the Comercial module, before reading it.
            Banco.Caminho = Banco.diretorio + "/" + Arquivo;
            try
            {
                if (Banco.LerArquivo())
                {
                    editTextServidor.Text = Banco.Servidor;
                    editTextBanco.Text = Banco.NmBanco;
                    editTextUsuario.Text = Banco.Usuario;
                    editTextSenha.Text = Banco.Senha;
                    editTextEmpresa.Text = Banco.CdEmpresa.ToString();
                    editTextFilial.Text = Banco.CdEmpresaFilial.ToString();
                    checkBoxMySQL.Checked = Banco.SGBD == Global.TipoSGBD.MySQL;
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, Arquivo + ": " + ex.Message, ToastLength.Long).Show();
            }
            Rotinas.ChamaFocoParaEditText(this, editTextConta);
        }

        /// <summary>
        /// Requires servidor, banco and usuário to be non-blank, and empresa and filial to parse as
        /// integers; "1a" or an empty filial stops here with a dialog. The database password may be
        /// empty and is stored untrimmed, unlike the other text fields.
        /// </summary>
        private async void BtnSalvar_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(editTextServidor.Text) || string.IsNullOrWhiteSpace(editTextBanco.Text)
                    || string.IsNullOrWhiteSpace(editTextUsuario.Text)
                    || !int.TryParse(editTextEmpresa.Text, out int empresa) || !int.TryParse(editTextFilial.Text, out int filial))
                {
                    await Rotinas.ShowDialog(this, "Preencha servidor, banco, usuário, empresa e filial.");
                    return;
                }
                Banco.Servidor = editTextServidor.Text.Trim();
                Banco.NmBanco = editTextBanco.Text.Trim();
                Banco.Usuario = editTextUsuario.Text.Trim();
                Banco.Senha = editTextSenha.Text;
                Banco.CdEmpresa = empresa;
                Banco.CdEmpresaFilial = filial;
                Banco.SGBD = checkBoxMySQL.Checked ? Global.TipoSGBD.MySQL : Global.TipoSGBD.SQLServer;
                // Sets the path again so the write goes to this module's file even if
                // Banco.Caminho was changed after OnCreate.
                Banco.Caminho = Banco.diretorio + "/" + Arquivo;
                Banco.GravarArquivo();
                Banco.LerArquivoBanco(Arquivo);
                await Rotinas.ShowDialog(this, Arquivo + " gravado!");
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        /// <summary>
        /// The account is trimmed but the password is used as typed, and both must be non-empty.
        /// Only a SqlException from Login leads to the offline attempt; any other exception, or one
        /// thrown by LoginOffline, goes to the outer catch and is shown as a dialog.
        /// </summary>
        private async void BtnOk_Click(object sender, EventArgs e)
        {
            try
            {
                string conta = editTextConta.Text.Trim();
                string senha = editTextSenhaOperador.Text;
                if (conta.Length == 0 || senha.Length == 0)
                {
                    await Rotinas.ShowDialog(this, "Informe a conta e a senha.");
                    return;
                }
                // Loads this module's file into Banco right before the check, so the login uses
                // the module's own settings.
                Banco.LerArquivoBanco(Arquivo);
                bool valido;
                try
                {
                    valido = await Login(conta, senha);
                }
                catch (SqlException erro)
                {
                    valido = await LoginOffline(conta, senha, erro);
                }
                if (!valido)
                {
                    await Rotinas.ShowDialog(this, "Conta ou senha inválida.");
                    Rotinas.ChamaFocoParaEditText(this, editTextSenhaOperador, true);
                    return;
                }
                // Finishing after starting the first screen keeps the back button from returning
                // to the login.
                StartActivity(PrimeiraTela);
                Finish();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        /// <summary>O operador logado, para o cabeçalho das telas e os registros do banco.</summary>
        protected static void Operador(int codigo, string nome)
        {
            // Stored in Global so any screen can show the operator and record the code.
            Global.cdOperador = codigo;
            Global.NmOperador = nome;
        }
    }
}
