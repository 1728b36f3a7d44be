/*
 * Runs the app's launcher menu. OnCreate loads the Menu layout, binds and labels its buttons,
 * hides two of them, asks for runtime permissions and records the installed version in Global
 * before wiring the click handlers. Four buttons each open a different database configuration
 * screen and one opens the settings screen, then close the menu; an exception from starting a
 * screen is shown in a dialog. The exit button shows a short toast and closes the activity.
 * Permission answers go straight to the base class, so nothing here waits on or reacts to them.
 */
using System;
using ColetorAndroid.Base;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ColetorAndroid
{
    [Activity(Label = "Coletor", MainLauncher = true, Icon = "@drawable/LogoWMS")]
    public class MainActivity : BaseActivity
    {
        /// <summary>
        /// Request code sent with the permission request and handed back in
        /// OnRequestPermissionsResult, where an answer can be matched to it.
        /// </summary>
        const int MY_PERMISSIONS_REQUEST = 666;

        TextView lblVersao;
        Button btnColetorWMS, btnColetorComercial, btnColetorLoja, btnDorsal, btnColetorConfig, btnAlterarFilial, btnApagarArquivos, btnSair;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Menu);

            lblVersao = FindViewById<TextView>(Resource.Id.lblVersao);
            btnColetorWMS = FindViewById<Button>(Resource.Id.btnColetorWMS);
            btnColetorComercial = FindViewById<Button>(Resource.Id.btnColetorComercial);
            btnColetorLoja = FindViewById<Button>(Resource.Id.btnColetorLoja);
            btnDorsal = FindViewById<Button>(Resource.Id.btnDorsal);
            btnColetorConfig = FindViewById<Button>(Resource.Id.btnColetorConfig);
            btnAlterarFilial = FindViewById<Button>(Resource.Id.btnAlterarFilial);
            btnApagarArquivos = FindViewById<Button>(Resource.Id.btnApagarArquivos);
            btnSair = FindViewById<Button>(Resource.Id.btnSair);

            // Captions set here replace any text the layout gives these buttons.
            btnDorsal.Text = "DORSAL";
            btnColetorLoja.Text = "LOJA";
            btnColetorWMS.Text = "WMS";
            btnColetorComercial.Text = "COMERCIAL";
            btnColetorConfig.Text = "CONFIGURAÇÕES";
            btnSair.Text = "SAIR";

            // Gone rather than Invisible, so the hidden buttons take no space in the menu.
            btnAlterarFilial.Visibility = ViewStates.Gone;
            btnApagarArquivos.Visibility = ViewStates.Gone;

            // The permission request is asynchronous; OnCreate carries on at once without the
            // user's answer.
            VerificaPermissoes();

            Global.VersaoCompleta = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).VersionName;
            // Keeps the third dot-separated part of the version name, e.g. "2.1.35" gives "35";
            // the name must have at least three parts or the index throws.
            Global.VersaoSoFinal = Global.VersaoCompleta.Split(".")[2];

            // Appends to the label's existing layout text instead of replacing it.
            lblVersao.Text += Rotinas.VersaoColetor;

            // Async only so the error dialog can be awaited inside the catch.
            btnDorsal.Click += async delegate
            {
                try
                {
                    StartActivity(typeof(ColetorAndroid.ValreBex.Formularios.ConfiguraBancoDorsal));
                    // Finishing the menu means Back from the opened screen does not return here.
                    Finish();
                }
                catch (Exception ex)
                {
                    // Passes the exception message to Rotinas.ShowDialog with OK and NONE as the
                    // button results and "Coletor" as the title; the other screen buttons handle
                    // errors the same way.
                    await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                }
            };

            btnColetorComercial.Click += async delegate
            {
                try
                {
                    StartActivity(typeof(ColetorAndroid.ColetorComercial.Formularios.ConfiguraBancoComercial));
                    Finish();
                }
                catch (Exception ex)
                {
                    await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                }
            };

            btnColetorWMS.Click += async delegate
            {
                try
                {
                    StartActivity(typeof(ColetorAndroid.ColetorWMS.Formularios.ConfiguraBancoWMS));
                    Finish();
                }
                catch (Exception ex)
                {
                    await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                }
            };

            btnColetorLoja.Click += async delegate
            {
                try
                {
                    StartActivity(typeof(ColetorAndroid.ColetorLoja.Formularios.ConfiguraBancoLoja));
                    Finish();
                }
                catch (Exception ex)
                {
                    await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                }
            };

            btnColetorConfig.Click += async delegate
            {
                try
                {
                    StartActivity(typeof(Configuracoes));
                    Finish();
                }
                catch (Exception ex)
                {
                    await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                }
            };

            // Plain delegate since nothing is awaited; Finish closes only this activity.
            btnSair.Click += delegate
            {
                Toast.MakeText(this, "Saindo...", ToastLength.Short).Show();
                Finish();
            };
        }

        void VerificaPermissoes()
        {
            try
            {
                // Asks for all five permissions in one call; Android prompts only for dangerous
                // ones not yet granted, while Vibrate and Internet are normal permissions granted
                // at install.
                ActivityCompat.RequestPermissions(this, new String[]{Android.Manifest.Permission.WriteExternalStorage,
                                                                     Android.Manifest.Permission.ReadExternalStorage,
                                                                     Android.Manifest.Permission.Vibrate,
                                                                     Android.Manifest.Permission.Camera,
                                                                     Android.Manifest.Permission.Internet}, MY_PERMISSIONS_REQUEST);
            }
            catch (Exception e)
            {
                // Any exception goes back to OnCreate, which has no handler around this call.
                throw e;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Only forwards to the base; grantResults are not checked, so the menu works the same
            // whether or not access was granted.
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
