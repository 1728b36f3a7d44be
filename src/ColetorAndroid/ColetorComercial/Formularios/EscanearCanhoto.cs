/*
 * Asks for an invoice number, typed, read by a scanner's Enter, or read from a camera photo. The
 * number is checked against tbNotaEmitida for the configured branch, and the photo screen opens
 * only for an invoice that exists. The only field is registered as the sole step field, so the
 * base Enter handling routes a scanner read to LerCodigosDeBarras(false). That method and the OK
 * button both end in BotaoOk. A valid invoice replaces Global.ObjsIntent with just cdNota before
 * the next screen starts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Android.App;
using Android.OS;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.Dal;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    /// <summary>
    /// The invoice whose receipt stub is photographed: read or typed, it must be one of the
    /// branch's issued invoices; TirarSalvaFoto takes it from Global.ObjsIntent["cdNota"].
    /// </summary>
    [Activity(Label = "Escanear Canhoto")]
    public class EscanearCanhoto : BaseActivity
    {
        private Button btnOk, btnSair;
        private TextView textViewOperador, textViewVersao;
        private EditText editTextNota;

        /// <summary>
        /// Registering the invoice field as the only step field enables it, focuses it and makes
        /// its Enter trigger the read.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.EscanearCanhoto);

            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            textViewVersao.Text += Rotinas.VersaoColetor;
            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);

            btnOk = FindViewById<Button>(Resource.Id.btnOk);
            btnOk.Click += (s, e) => BotaoOk();
            btnSair = FindViewById<Button>(Resource.Id.btnSair);
            btnSair.Click += BtnSair_Click;

            editTextNota = FindViewById<EditText>(Resource.Id.editTextParametro1);
            ConfiguraListaEditText(new List<EditText> { editTextNota });
            SelecionaEditText(this, editTextNota);
        }

        /// <summary>
        /// An empty field only refocuses it. Text that is not a positive integer, such as "0", "-5"
        /// or "12a", shows an error. A number not issued by Banco.CdEmpresaFilial shows "não
        /// encontrada". Each failure refocuses the field for another read.
        /// </summary>
        private async void BotaoOk()
        {
            try
            {
                if (string.IsNullOrEmpty(editTextNota.Text)) { SelecionaEditText(this, editTextNota); return; }

                if (!int.TryParse(editTextNota.Text.Trim(), out int cdNota) || cdNota <= 0)
                {
                    await Rotinas.ShowDialog(this, "Número da nota inválido.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                    SelecionaEditText(this, editTextNota);
                    return;
                }

                DataTable dt = Dados.SelectSQL("SELECT cdNotaEmitida FROM tbNotaEmitida WHERE cdPessoaFilial = @cdPessoaFilial AND cdNotaEmitida = @cdNotaEmitida", "tbNotaEmitida",
                    new[] {
                        new SqlParameter { ParameterName = "@cdPessoaFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32 },
                        new SqlParameter { ParameterName = "@cdNotaEmitida", Value = cdNota, DbType = DbType.Int32 } });
                if (dt.Rows.Count == 0)
                {
                    await Rotinas.ShowDialog(this, $"Nota {cdNota} não encontrada.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                    SelecionaEditText(this, editTextNota);
                    return;
                }

                // Replaces the whole dictionary, so nothing left by an earlier screen reaches
                // TirarSalvaFoto.
                Global.ObjsIntent = new Dictionary<string, object>
                {
                    {"cdNota", cdNota },
                };
                StartActivity(typeof(TirarSalvaFoto));
                Finish();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, "Erro: " + ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// With true (the camera key), the scanned code is written into the field first, and a null
        /// result becomes an empty string. With false, the scanner has already typed into the
        /// field. BotaoOk is async void and catches its own errors, so the catch here only sees
        /// failures from Scanner.
        /// </summary>
        protected override async void LerCodigosDeBarras(bool iniciarLeitor)
        {
            try
            {
                if (iniciarLeitor)
                {
                    editTextNota.Text = Rotinas.NZ(await Rotinas.Scanner(), string.Empty).ToString();
                }
                BotaoOk();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, "Não foi possivel ler o Código de Barras\n" + ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// Returns to the Comercial menu and finishes, so back does not reopen this screen.
        /// </summary>
        private void BtnSair_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(MenuComercial));
            Finish();
        }
    }
}
