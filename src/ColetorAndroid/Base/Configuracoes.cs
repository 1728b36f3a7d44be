/*
 * Shows the configuration screen, which labels itself with the current operator and app version.
 * From here the operator can open the device registration screen, change the branch written in the
 * database files, or return to the main menu. The branch change asks for a number, passes it to
 * Banco.AlteraFilialNovo, and shows the message that call fills in.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using ColetorAndroid.Util;

namespace ColetorAndroid.Base
{
    /// <summary>
    /// Configurações do coletor: o registro do aparelho (ConfiguraColetor) e a troca de filial nos
    /// arquivos de banco.
    /// </summary>
    [Activity(Label = "Configurações")]
    public class Configuracoes : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Configuracoes);

            FindViewById<TextView>(Resource.Id.textViewOperador).Text += Rotinas.NomeOperador(Global.cdOperador);
            FindViewById<TextView>(Resource.Id.textViewVersao).Text += Rotinas.VersaoColetor;

            FindViewById<Button>(Resource.Id.btnColetorConfig).Click += delegate
            {
                StartActivity(typeof(ConfiguraColetor));
                Finish();
            };

            FindViewById<Button>(Resource.Id.btnAlterarFilial).Click += async delegate
            {
                try
                {
                    // A result of zero or less, such as a cancelled or empty entry, ends the
                    // action silently.
                    decimal filial = await Rotinas.PegaNumero(this, "Código da nova filial");
                    if (filial <= 0)
                        return;
                    string msg = "";
                    // Convert.ToInt32 rounds a fractional entry to the nearest even integer, so
                    // 2.5 becomes 2. The message shown next is whatever AlteraFilialNovo writes
                    // into msg.
                    Banco.AlteraFilialNovo(Convert.ToInt32(filial), ref msg);
                    await Rotinas.ShowDialog(this, msg);
                }
                catch (Exception ex)
                {
                    await Rotinas.ShowDialog(this, ex.Message);
                }
            };

            FindViewById<Button>(Resource.Id.btnSair).Click += delegate
            {
                StartActivity(typeof(MainActivity));
                Finish();
            };
        }
    }
}
