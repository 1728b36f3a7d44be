using Android.OS;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    /// <summary>
    /// The menu entries whose function the collector has no code for (LeituraTipo, ConferenciaCega,
    /// LiberarCanhoto, ProdutoPega, Concorrentes): the common header and SAIR back to MenuComercial.
    /// </summary>
    public abstract class TelaComercial : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.TelaComercial);

            FindViewById<TextView>(Resource.Id.textViewVersao).Text += Rotinas.VersaoColetor;
            FindViewById<TextView>(Resource.Id.textViewOperador).Text += Rotinas.NomeOperador(Global.cdOperador);
            FindViewById<Button>(Resource.Id.btnSair).Click += (s, e) =>
            {
                StartActivity(typeof(MenuComercial));
                Finish();
            };
        }
    }
}
