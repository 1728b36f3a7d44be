/*
 * Loads one saved order for display. OnCreate fills the header labels, builds the title from the
 * intent extras and passes the id extra to CarregaPedido. CarregaPedido reads the Pedido from the
 * local store and binds its Linha2 text and its Itens list to the views. A failure during that
 * load appears in a dialog, and the screen stays open.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.ColetorComercial.DB;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
using System;
using System.Linq;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    /// <summary>
    /// Shows one local order (extras id, titulo, sincronizado) with its items. Pedidos finished
    /// itself when it opened this screen, so VOLTAR opens it again.
    /// </summary>
    [Activity(Label = "Detalhe do Pedido", Icon = "@drawable/LogoComercial")]
    public class PedidoDetalhe : BaseActivity
    {
        Button btnSair;
        TextView textViewOperador, textViewVersao, textViewTitulo, textViewInfo;
        ListView listViewProdutos;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.lyPedidoDetalhe);

            btnSair = FindViewById<Button>(Resource.Id.btnSair);
            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            textViewTitulo = FindViewById<TextView>(Resource.Id.textViewTitulo);
            textViewInfo = FindViewById<TextView>(Resource.Id.lblInfo);
            listViewProdutos = FindViewById<ListView>(Resource.Id.listViewProdutos);
            // Both labels keep their layout text as a prefix and get the value appended to it.
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text += Rotinas.VersaoColetor;

            // A missing sincronizado extra reads as false, so the title falls back to "<PENDENTE>
            // "; sincronizado true with titulo "X" gives "<SINCRONIZADO> X".
            textViewTitulo.Text = (Intent.GetBooleanExtra("sincronizado", false) ? "<SINCRONIZADO> " : "<PENDENTE> ") + Intent.GetStringExtra("titulo");
            btnSair.Click += BtnSair_Click;

            // CarregaPedido is async void, so OnCreate returns before the order arrives and the
            // list stays empty until the lookup completes.
            CarregaPedido(Intent.GetStringExtra("id"));
        }

        private async void CarregaPedido(string id)
        {
            try
            {
                var pedido = await new AcessoDados<Pedido>().GetItemAsync(p => p.Id == id);
                // If no order matches the id and the lookup yields null, reading Linha2 throws and
                // the catch shows that message.
                textViewInfo.Text = pedido.Linha2;
                listViewProdutos.Adapter = new PedidoItemListAdapter(this, pedido.Itens);
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        private void BtnSair_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(Pedidos));
            // Finishing right after StartActivity keeps this screen off the back stack.
            Finish();
        }
    }
}
