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

namespace ColetorAndroid.ColetorLoja.Formularios
{
    /// <summary>
    /// Price audit screen; it shows a product's normal, promotion, loyalty and wholesale prices.
    /// </summary>
    [Activity(Label = "AuditoriaPreco", Icon = "@drawable/LogoLoja")]
    public class AuditoriaPreco : BaseActivity
    {

        Button btnOk, btnCancela, btnCartaz, btnEtiqueta;
        TextView textViewOperador, textViewVersao, textViewNmProduto, textViewCodigoEAN;
        TextView textViewValorNormal, textViewValorPromocao, textViewValorFidelidade, textViewValorAtacado, textViewQtdeAtacado;
        EditText editTextEAN, editTextEtiquetaEletronica;
        TextView textViewEtiquetaEletronica;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.layoutAuditoriaPreco);

            btnCancela = FindViewById<Button>(Resource.Id.buttonCancela);
            // Reuses the layout's save, stock and price buttons as OK, poster and label.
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
            // The poster and label buttons and the electronic label field start hidden.
            btnCartaz.Visibility = ViewStates.Gone;
            btnEtiqueta.Visibility = ViewStates.Gone;
            editTextEtiquetaEletronica.Visibility = ViewStates.Gone;
            textViewEtiquetaEletronica.Visibility = ViewStates.Gone;
        }
    }
}
