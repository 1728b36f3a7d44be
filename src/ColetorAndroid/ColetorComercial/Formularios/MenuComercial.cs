/*
 * Shows the commercial module's main menu and sends the user to each of its screens. OnCreate
 * binds the layout, hides btnOk, labels ten of the fifteen numbered buttons and gives each a click
 * handler, then calls ValidaNivel. ValidaNivel enables or disables most entries from the user's
 * function permissions, or returns the user to MainActivity when the branch is not allowed. Every
 * click handler starts one activity and then calls Finish, so this menu is closed rather than left
 * beneath the new screen; "SAIR" reaches MainActivity the same way.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorComercial.DB;
using ColetorAndroid.Dal;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
using System.Data;
using System.Linq;
using Convert = System.Convert;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Menu", Icon = "@drawable/LogoComercial")]
    public class MenuComercial : BaseActivity
    {
        /// <summary>
        /// btnOk is hidden in OnCreate; btnCancela is relabelled "SAIR" and returns to
        /// MainActivity.
        /// </summary>
        Button btnOk, btnCancela;
        private TextView textViewOperador, textViewVersao;
        /// <summary>
        /// Ten of these get a label and a handler in OnCreate; btn11 to btn15 are only looked up
        /// and keep the state the layout gives them.
        /// </summary>
        private Button btn01, btn02, btn03, btn04, btn05, btn06, btn07, btn08, btn09, btn10;
        private Button btn11, btn12, btn13, btn14, btn15;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.EscolhaComercial);

            btnCancela = FindViewById<Button>(Resource.Id.btnCancela);
            btnOk = FindViewById<Button>(Resource.Id.btnOk);
            // Only the numbered buttons and SAIR act on this screen, so the layout's OK button is
            // taken out of view.
            btnOk.Visibility = Android.Views.ViewStates.Gone;
            textViewOperador = FindViewById<TextView>(Resource.Id.txtCodigoOperador);
            textViewVersao = FindViewById<TextView>(Resource.Id.txtCodigoVersao);

            // The layout text acts as a prefix, with the operator name and the app version
            // appended to it.
            textViewOperador.Text = textViewOperador.Text + Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text = textViewVersao.Text + Rotinas.VersaoColetor;

            btn01 = FindViewById<Button>(Resource.Id.btnProcuravel); //Transferência de Estoque
            btn02 = FindViewById<Button>(Resource.Id.btnProdutoPega); //Pega de Produto
            btn03 = FindViewById<Button>(Resource.Id.btnPedidos); //Pedidos
            btn04 = FindViewById<Button>(Resource.Id.btnConcorrencia); //Concorrencia
            btn05 = FindViewById<Button>(Resource.Id.btn05);
            btn06 = FindViewById<Button>(Resource.Id.btn06);
            btn07 = FindViewById<Button>(Resource.Id.btn07);
            btn08 = FindViewById<Button>(Resource.Id.btn08);
            btn09 = FindViewById<Button>(Resource.Id.btn09);
            btn10 = FindViewById<Button>(Resource.Id.btn10);
            btn11 = FindViewById<Button>(Resource.Id.btn11);
            btn12 = FindViewById<Button>(Resource.Id.btn12);
            btn13 = FindViewById<Button>(Resource.Id.btn13);
            btn14 = FindViewById<Button>(Resource.Id.btn14);
            btn15 = FindViewById<Button>(Resource.Id.btn15);

            btn01.Visibility = Android.Views.ViewStates.Visible;
            btn01.Click += BtnEstoqueTransferencia_Click;
            btn01.Text = "Transferência de Estoque";

            btn02.Visibility = Android.Views.ViewStates.Visible;
            btn02.Click += BtnProdutoPega;
            btn02.Text = "Pega de Produto";

            btn03.Visibility = Android.Views.ViewStates.Visible;
            btn03.Click += BtnPedidos_Click;
            btn03.Text = "Pedidos";

            btn04.Visibility = Android.Views.ViewStates.Visible;
            btn04.Click += BtnConcorrencia_Click;
            btn04.Text = "Concorrência";

            btn05.Visibility = Android.Views.ViewStates.Visible;
            btn05.Click += Btn05_Click;
            btn05.Text = "Produção (Setor)";

            btn06.Visibility = Android.Views.ViewStates.Visible;
            btn06.Click += Btn06_Click;
            btn06.Text = "Produção (Lote / UMA)";

            btn07.Visibility = Android.Views.ViewStates.Visible;
            btn07.Click += Btn07_Click;
            btn07.Text = "Liberar Canhoto de Entrada";

            btn08.Visibility = Android.Views.ViewStates.Visible;
            btn08.Click += Btn08_Click;
            btn08.Text = "Conferência Cega";

            btn09.Visibility = Android.Views.ViewStates.Visible;
            btn09.Click += Btn09_Click;
            btn09.Text = "Escanear Canhoto de Emissão";

            btn10.Visibility = Android.Views.ViewStates.Visible;
            btn10.Click += Btn10_Click;
            btn10.Text = "Coletagem";

            btnCancela.Text = "SAIR";
            btnCancela.Click += BtnSair_Click;

            // Called without await, so the permission query runs synchronously here; only the
            // no-access dialog is awaited, after OnCreate has already returned.
            ValidaNivel();
        }

        private void Btn10_Click(object sender, System.EventArgs e)
        {
            StartActivity(typeof(LeituraTipo));
            Finish();
        }

        private void Btn09_Click(object sender, System.EventArgs e)
        {
            StartActivity(typeof(EscanearCanhoto));
            Finish();
        }

        /// <summary>
        /// An offline user gets btn01, btn02 and btn05 to btn10 disabled, and no query runs.
        /// Otherwise the user needs access to the branch in Banco.CdEmpresaFilial. With that
        /// access, each gated button is enabled only when the user's function rows include its
        /// ComercialNivel value. Without it, a dialog is awaited and the user is sent to
        /// MainActivity. btn03 and btn04 are set in neither branch, and btn10 only in the offline
        /// one.
        /// </summary>
        private async void ValidaNivel()
        {
            if (Global.UsuarioLormetia.UsuarioOffLine)
            {
                btn01.Enabled = false;
                btn02.Enabled = false;
                btn05.Enabled = false;
                btn06.Enabled = false;
                btn07.Enabled = false;
                btn08.Enabled = false;
                btn09.Enabled = false;
                btn10.Enabled = false;
                return;
            }

            if (Rotinas.UsuarioTemAcessoFilial(Global.UsuarioLormetia.Codigo, Banco.CdEmpresaFilial))
            {
                // Builds the IN list from every ComercialNivel value (values 3, 7 and 12 give
                // "3,7,12"), so one query fetches all of the user's rows that any entry could
                // need.
                string funcoes = string.Join(",", System.Enum.GetValues(typeof(ComercialNivel)).Cast<int>().Select(x => x.ToString()));
                DataTable dtt = Dados.SelectSQL(string.Format("SELECT * FROM tbSolUsuarioFuncao" +
                    " WHERE (tbSolUsuarioFuncao.cdSistema = 9)" +
                    " AND (tbSolUsuarioFuncao.cdUsuario = {0})" +
                    " AND (tbSolUsuarioFuncao.cdEmpresa = 10)" +
                    " AND (tbSolUsuarioFuncao.cdFuncao IN ({1})) ", Global.UsuarioLormetia.Codigo, funcoes), "tbSolUsuarioFuncao");
                // DataTable.Select filters the rows already loaded without a new query. If the
                // rows hold cdFuncao 3 and 12 and EstoqueMovimentacaoSolicitacao is 3, one row
                // matches and btn01 is enabled; a value with no row gives an empty array and
                // disables its button.
                btn01.Enabled = dtt.Select(string.Format("cdFuncao = {0}", Convert.ToInt32(ComercialNivel.EstoqueMovimentacaoSolicitacao))).Length >= 1;
                btn02.Enabled = dtt.Select(string.Format("cdFuncao = {0}", Convert.ToInt32(ComercialNivel.CadastroEnderecoPega))).Length >= 1;
                btn05.Enabled = dtt.Select(string.Format("cdFuncao = {0}", Convert.ToInt32(ComercialNivel.EstoqueProducaoSolicitacaoPorSetor))).Length >= 1;
                btn06.Enabled = dtt.Select(string.Format("cdFuncao = {0}", Convert.ToInt32(ComercialNivel.EstoqueProducaoLoteUma))).Length >= 1;
                btn07.Enabled = dtt.Select(string.Format("cdFuncao = {0}", Convert.ToInt32(ComercialNivel.LiberarCanhoto))).Length >= 1;
                btn08.Enabled = dtt.Select(string.Format("cdFuncao = {0}", Convert.ToInt32(ComercialNivel.ConferenciaCega))).Length >= 1;
                btn09.Enabled = dtt.Select(string.Format("cdFuncao = {0}", Convert.ToInt32(ComercialNivel.EscanearCanhotoEmissao))).Length >= 1;

            }
            else
            {
                // The dialog is awaited, so the navigation below happens only after the user
                // confirms.
                await Rotinas.ShowDialog(this, "Usuário não tem acesso a esta filial", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                StartActivity(typeof(MainActivity));
                Finish();

            }
        }


        /// <summary>
        /// This and the handlers below share one pattern: start the target screen, then Finish this
        /// menu so it is not kept under it.
        /// </summary>
        private void Btn08_Click(object sender, System.EventArgs e)
        {
            StartActivity(typeof(ConferenciaCega));
            Finish();

        }

        private void Btn07_Click(object sender, System.EventArgs e)
        {
            StartActivity(typeof(LiberarCanhoto));
            Finish();

        }

        private void Btn06_Click(object sender, System.EventArgs e)
        {
            StartActivity(typeof(ProducaoPorLoteUma));
            Finish();

        }

        private void Btn05_Click(object sender, System.EventArgs e)
        {
            StartActivity(typeof(ProducaoPorSetor));
            Finish();

        }

        private void BtnProdutoPega(object sender, System.EventArgs e)
        {
            StartActivity(typeof(ProdutoPega));
            Finish();
        }

        private void BtnEstoqueTransferencia_Click(object sender, System.EventArgs e)
        {
            StartActivity(typeof(TransferenciaEstoque));
            Finish();
        }

        private void BtnConcorrencia_Click(object sender, System.EventArgs e)
        {
            StartActivity(typeof(Concorrentes));
            Finish();

        }

        /// <summary>
        /// btn03 is never disabled by ValidaNivel, so this handler is reachable for any online or
        /// offline user.
        /// </summary>
        private void BtnPedidos_Click(object sender, System.EventArgs e)
        {
            StartActivity(typeof(MenuPedidos));
            Finish();

        }

        /// <summary>
        /// SAIR leaves for MainActivity, the same screen ValidaNivel sends users to when they lack
        /// branch access.
        /// </summary>
        private void BtnSair_Click(object sender, System.EventArgs e)
        {
            StartActivity(typeof(MainActivity));
            Finish();
        }


    }
}
