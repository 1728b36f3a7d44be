/*
 * Builds the store menu in order: header texts, one handler per button, and then the permission
 * check for Etiqueta Eletrônica. Exit returns to MainActivity and closes this menu. The permission
 * query runs synchronously during OnCreate. Any error from it leaves the button off and shows the
 * message in a dialog.
 */
using System;
using System.Data.SqlClient;
using Android.App;
using Android.OS;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.Dal;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorLoja.Formularios
{
    /// <summary>
    /// Menu do Loja. A Etiqueta Eletrônica só fica habilitada para o usuário online com a função
    /// no tbSolUsuarioFuncao; para o usuário offline ela fica desabilitada.
    /// </summary>
    [Activity(Label = "Loja", Icon = "@drawable/LogoLoja")]
    public class MenuLoja : BaseActivity
    {
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.MenuLoja);

            // Appends to the label text already in the layout.
            FindViewById<TextView>(Resource.Id.textViewOperador).Text += Rotinas.NomeOperador(Global.cdOperador);
            FindViewById<TextView>(Resource.Id.textViewVersao).Text += Rotinas.VersaoColetor;

            Button btnEtiquetaEletronica = FindViewById<Button>(Resource.Id.btnEtiquetaEletronica);
            FindViewById<Button>(Resource.Id.btnAuditoria).Click += delegate { StartActivity(typeof(Auditoria)); };
            FindViewById<Button>(Resource.Id.btnAuditoriaPreco).Click += delegate { StartActivity(typeof(AuditoriaPreco)); };
            // A tela de etiqueta volta ao menu abrindo outro, então este sai da pilha.
            btnEtiquetaEletronica.Click += delegate
            {
                StartActivity(typeof(EtiquetaEletronica));
                Finish();
            };
            FindViewById<Button>(Resource.Id.btnSair).Click += delegate
            {
                StartActivity(typeof(MainActivity));
                Finish();
            };

            // The early return skips the permission query entirely for offline users.
            if (Global.UsuarioLoja.UsuarioOffLine)
            {
                btnEtiquetaEletronica.Enabled = false;
                return;
            }
            try
            {
                // Any matching row enables the button; the column selected is never read.
                btnEtiquetaEletronica.Enabled = Dados.SelectSQL(
                    "SELECT cdFuncao FROM tbSolUsuarioFuncao WHERE cdSistema = @cdSistema AND cdUsuario = @cdUsuario AND cdEmpresa = @cdEmpresa AND cdFuncao = @cdFuncao",
                    "tbSolUsuarioFuncao",
                    new[]
                    {
                        new SqlParameter("@cdSistema", (int)Global.Sistema.LOJA),
                        new SqlParameter("@cdUsuario", Global.UsuarioLoja.Codigo),
                        new SqlParameter("@cdEmpresa", Banco.CdEmpresa),
                        new SqlParameter("@cdFuncao", (int)LojaNivel.ColetorEtiquetaEletronica)
                    }).Rows.Count > 0;
            }
            catch (Exception ex)
            {
                // The button is disabled before the dialog is awaited, so a failed check never
                // leaves it usable.
                btnEtiquetaEletronica.Enabled = false;
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }
    }
}
