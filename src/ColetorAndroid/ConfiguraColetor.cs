/*
 * Lets the user check one or more collector kinds and, on OK, runs the same configuration call
 * once for each checked kind, each time after calling LerArquivoBanco with that kind's file name.
 * The device identifier is filled in at start. On success, OK opens Configuracoes and closes this
 * screen; Cancel always does.
 */
using System;
using ColetorAndroid.Util;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace ColetorAndroid
{   
    [Activity(Label ="Configurar Coletor")]
    public class ConfiguraColetor : ColetorAndroid.Base.BaseActivity
    {
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.configuracoescoletor);

            EditText editTextID = FindViewById<EditText>(Resource.Id.editTextIdColetor);
            EditText editTextCodigoColetor = FindViewById<EditText>(Resource.Id.editTextCodigoCaptador);
            CheckBox checkBoxWMS = FindViewById<CheckBox>(Resource.Id.checkBoxColetorWMS);
            CheckBox checkBoxLoja = FindViewById<CheckBox>(Resource.Id.checkBoxColetorLoja);
            CheckBox checkBoxDorsal = FindViewById<CheckBox>(Resource.Id.checkBoxValreBex);
            Button btnOk = FindViewById<Button>(Resource.Id.buttonOkConfigColetor);
            Button btnCancela = FindViewById<Button>(Resource.Id.buttonCancelaConfiguracaoColetor);
            TextView textViewVersao = FindViewById<TextView>(Resource.Id.versaoColetor);
            // Appends to the label text set by the layout, so the version follows whatever prefix
            // the layout holds.
            textViewVersao.Text += Rotinas.VersaoColetor;

            try
            {
                // If reading the device identifier fails, only a dialog is shown, and the field
                // keeps whatever text the layout gave it.
                editTextID.Text = Rotinas.DeviceId();

            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }

            btnOk.Click += async delegate 
            {
                try
                {
                    // With nothing checked, the exception goes straight to the catch below, so no
                    // file is read and the screen stays open.
                    if (!checkBoxWMS.Checked && !checkBoxLoja.Checked && !checkBoxDorsal.Checked)
                    {
                        throw new Exception("Selecione ao menos um coletor");
                    }

                    // The three checks are independent, not else-if: checking two boxes runs the
                    // read and configure pair twice, in the order WMS, Loja, Dorsal. An exception
                    // in one pair stops the pairs after it.
                    if (checkBoxWMS.Checked)
                    {
                        Util.Banco.LerArquivoBanco("Banco.txt");
                        Rotinas.ConfiguraColetor(editTextCodigoColetor.Text, editTextID.Text);
                    }

                    if (checkBoxLoja.Checked)
                    {
                        Util.Banco.LerArquivoBanco("BancoLoja.txt");
                        Rotinas.ConfiguraColetor(editTextCodigoColetor.Text, editTextID.Text);
                    }

                    if (checkBoxDorsal.Checked)
                    {
                        Util.Banco.LerArquivoBanco("BancoDorsal.txt");
                        Rotinas.ConfiguraColetor(editTextCodigoColetor.Text, editTextID.Text);
                    }

                    // Awaited so the success dialog shows before this screen is replaced; a
                    // failure in any earlier step skips it and the navigation.
                    await Rotinas.ShowDialog(this, "Coletor Configurado!");



                    StartActivity(typeof(Base.Configuracoes)); //leva pra outra janela

                    Finish(); //Finaliza a atividade atual


                }
                catch (Exception ex)
                {
                    await Rotinas.ShowDialog(this, ex.Message);
                }

            };

            btnCancela.Click += delegate {
                StartActivity(typeof(Base.Configuracoes));
                Finish();
            };

        }
    }
}
