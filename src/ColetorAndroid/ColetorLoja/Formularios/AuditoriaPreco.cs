/*
 * Price audit screen: the operator types or scans an EAN and sees the product's name and its
 * normal, promotional, loyalty and wholesale prices. BuscarProduto does the lookup through
 * NAuditoriaPreco, against the database or against the saved product file when the user is
 * offline. The OK button calls it directly, and scanner input reaches it through
 * LerCodigosDeBarras. Some layout button ids are bound under other roles, and the buttons and the
 * electronic label field not used here are hidden.
 */
using ColetorAndroid.Base;
using ColetorAndroid.ColetorLoja.Entidades;
using ColetorAndroid.ColetorLoja.Negocio;
using ColetorAndroid.ColetorLoja.DB;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Android.Views;
using System;
using ColetorLojaApp.Entidades;

namespace ColetorAndroid.ColetorLoja.Formularios
{
    [Activity(Label = "AuditoriaPreco", Icon = "@drawable/LogoLoja")]
    public class AuditoriaPreco : BaseActivity
    {

        /// <summary>
        /// Bound to the layout's buttonSalvar, buttonCancela, buttonEstoque and buttonPreco, in
        /// that order; the last two are hidden in OnCreate.
        /// </summary>
        Button btnOk, btnCancela, btnCartaz, btnEtiqueta;
        TextView textViewOperador, textViewVersao, textViewNmProduto, textViewCodigoEAN;
        TextView textViewValorNormal, textViewValorPromocao, textViewValorFidelidade, textViewValorAtacado, textViewQtdeAtacado;
        EditText editTextEAN, editTextEtiquetaEletronica;
        TextView textViewEtiquetaEletronica;
        // Uma só para a tela: offline ela guarda o arquivo de produtos lido na primeira consulta.
        readonly NAuditoriaPreco oNAuditoriaPreco = new NAuditoriaPreco();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.layoutAuditoriaPreco);

            btnCancela = FindViewById<Button>(Resource.Id.buttonCancela);
            btnOk = FindViewById<Button>(Resource.Id.buttonSalvar );
            btnCartaz = FindViewById<Button>(Resource.Id.buttonEstoque);
            btnEtiqueta = FindViewById<Button>(Resource.Id.buttonPreco);

            textViewOperador = FindViewById<TextView>(Resource.Id.TextViewOperador);
            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text += Rotinas.VersaoColetor;

            textViewNmProduto = FindViewById<TextView>(Resource.Id.textViewNmProduto);
            textViewCodigoEAN = FindViewById<TextView>(Resource.Id.textViewCodigoEAN);

            textViewValorNormal = FindViewById<TextView>(Resource.Id.textViewValorNormal);
            textViewValorPromocao = FindViewById<TextView>(Resource.Id.textViewValorPromocao);
            textViewValorFidelidade = FindViewById<TextView>(Resource.Id.textViewValorFidelidade);
            textViewValorAtacado = FindViewById<TextView>(Resource.Id.textViewValorAtacado);

            editTextEAN = FindViewById<EditText>(Resource.Id.edtEAN);
            editTextEtiquetaEletronica = FindViewById<EditText>(Resource.Id.edtEtiquetaEletronica);
            textViewEtiquetaEletronica = FindViewById<TextView>(Resource.Id.textViewEtiquetaEletronica);
            // Cartaz, etiqueta and the electronic label input are not used on this screen; Gone
            // also removes them from the layout flow.
            btnCartaz.Visibility = ViewStates.Gone;
            btnEtiqueta.Visibility = ViewStates.Gone;
            editTextEtiquetaEletronica.Visibility = ViewStates.Gone;
            textViewEtiquetaEletronica.Visibility = ViewStates.Gone;

            btnOk.Click += delegate { BuscarProduto(); };
            btnCancela.Click += delegate { Finish(); };
            // Focus starts on the EAN field so that scanner input lands there.
            editTextEAN.RequestFocus();
        }

        /// <summary>A scanner's Enter searches the typed EAN; the camera key reads it first.</summary>
        protected override async void LerCodigosDeBarras(bool iniciarLeitor)
        {
            try
            {
                if (iniciarLeitor)
                {
                    // A null read becomes an empty string, which BuscarProduto then rejects with
                    // its own message.
                    editTextEAN.Text = Rotinas.NZ(await Rotinas.Scanner(), string.Empty).ToString();
                }
                // Runs whether or not the camera was used. BuscarProduto catches its own errors,
                // so the catch here only covers the scan.
                BuscarProduto();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, "Não foi possivel ler o Código de Barras\n" + ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// Looks the EAN up in the database, or in the saved product file for the offline user, and
        /// shows its prices in the formats of EtiquetaEletronica.
        /// </summary>
        private async void BuscarProduto()
        {
            try
            {
                // Clearing first means a rejected or unknown EAN never leaves the previous
                // product's prices on screen.
                foreach (TextView campo in new[] { textViewNmProduto, textViewCodigoEAN, textViewValorNormal, textViewValorPromocao, textViewValorFidelidade, textViewValorAtacado })
                {
                    campo.Text = string.Empty;
                }
                editTextEAN.RequestFocus();
                // Empty or non-numeric input stops here, and the typed text is kept so it can be
                // corrected.
                if (string.IsNullOrEmpty(editTextEAN.Text) || !Rotinas.IsNumeric(editTextEAN.Text))
                {
                    await Rotinas.ShowDialog(this, "Informe um produto.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                    return;
                }
                // Numeric text too long for Int64 throws OverflowException, which the catch shows
                // in a dialog.
                long ean = Convert.ToInt64(editTextEAN.Text);
                // Offline users are served from the saved product file and online users from the
                // database; a null result is treated as not found.
                Produto produto = Global.UsuarioLoja.UsuarioOffLine ? oNAuditoriaPreco.RecuperarProdutoArquivo(ean) : oNAuditoriaPreco.RecuperarProduto(ean);
                if (produto == null)
                {
                    await Rotinas.ShowDialog(this, "Produto não encontrado.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                    return;
                }
                textViewNmProduto.Text = produto.NomeProduto;
                textViewCodigoEAN.Text = produto.EAN.ToString();
                textViewValorNormal.Text = string.Format("{0:c}", produto.Preco);
                // The end date is shown only when the promotional price is positive and an end
                // date is set. Otherwise the price is shown alone, so a price of 0 appears as a
                // currency zero with no date.
                textViewValorPromocao.Text = produto.PrecoPromocao > 0 && produto.FimPromocao != DateTime.MinValue
                    ? string.Format("{0:c} até {1:dd/MM/yy}", produto.PrecoPromocao, produto.FimPromocao)
                    : string.Format("{0:c}", produto.PrecoPromocao);
                // A non-zero branch loyalty price takes precedence over the general one. For
                // example, branch 0 and general 4.99 shows 4.99.
                textViewValorFidelidade.Text = string.Format("{0:c}", produto.PromocaoFidelidadeFilial == 0 ? produto.PromocaoFidelidade : produto.PromocaoFidelidadeFilial);
                // The wholesale line stays blank unless both the first-tier quantity and price are
                // positive. With quantity 6 and price 3.50 it reads "6 x " followed by 3.50 in the
                // current currency format.
                if (produto.AtacadoQtde1 > 0 && produto.AtacadoPreco1 > 0)
                {
                    textViewValorAtacado.Text = string.Format("{1} x {0:c}", produto.AtacadoPreco1, produto.AtacadoQtde1.ToString());
                }
                // Cleared only after a successful display, so the next scan starts from an empty
                // field.
                editTextEAN.Text = string.Empty;
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }
    }
}
