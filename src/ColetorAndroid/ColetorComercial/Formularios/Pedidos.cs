/*
 * Shows the locally stored orders in a list and lets the operator open, delete or create them. The
 * list is reloaded each time the screen starts, and every tap position is looked up in
 * listaPedidos, which holds the same items in the same order as the adapter. A tap opens the
 * detail screen with the order's id, title and sync flag. A long press asks for confirmation,
 * deletes the order and reloads the list. Every navigation closes this screen with Finish.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.ColetorComercial.DB;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Pedidos", Icon = "@drawable/LogoComercial")]
    public class Pedidos : Base.BaseActivity
    {
        private Button btnNovo;

        private Button btnSair;

        private TextView textViewOperador;

        private TextView textViewVersao;

        private ListView listViewPedidos;
        /// <summary>
        /// Stays null until the first load finishes, and is replaced on each reload together with
        /// the adapter.
        /// </summary>
        private List<Pedido> listaPedidos;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.lyPedidos);

            //Botões
            btnSair = this.FindViewById<Button>(Resource.Id.btnSair);
            btnNovo = this.FindViewById<Button>(Resource.Id.btnNovo);
            listViewPedidos = this.FindViewById<ListView>(Resource.Id.listViewPedidos);

            //TextBoxes
            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);

            //Atribui dados as textboxes
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text += Rotinas.VersaoColetor;

            //Nomes dos Botões
            btnSair.Text = "VOLTAR";
            btnNovo.Text = "NOVO";

            btnNovo.Click += BtnNovo_Click;
            btnSair.Click += BtnSair_Click;
            listViewPedidos.ItemLongClick += ListViewPedidos_ItemLongClick;
            listViewPedidos.ItemClick += ListViewPedidos_ItemClick;
        }

        private void ListViewPedidos_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The position is valid here because the adapter was built from this same list.
            var itemClicado = listaPedidos[e.Position];
            if (itemClicado != null)
            {
                var intent = new Intent(this, typeof(PedidoDetalhe));
                intent.PutExtra("id", itemClicado.Id);
                intent.PutExtra("titulo", itemClicado.nmPedido);
                intent.PutExtra("sincronizado", itemClicado.Sincronizado);
              
                StartActivity(intent);

                // Closing this screen means that whichever screen reopens the list creates it
                // again, and OnStart then loads fresh data.
                Finish();
            }
        }

        private async void ListViewPedidos_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            try
            {
                var itemClicado = listaPedidos[e.Position];
                if (itemClicado != null)
                {
                    // The dialog is awaited, so the delete only runs after the operator answers.
                    var opcAcao = await Rotinas.ShowDialog(this, $"Confirma a Exclusão do Item Selecionado? \n({itemClicado.ToString_Old()})", ShowDialogResult.YES, ShowDialogResult.NO, "Coletor");

                    if (opcAcao == ShowDialogResult.YES)
                    {
                        var dados = new AcessoDados<Pedido>();
                        await dados.DeleteItemAsync(itemClicado);
                        // The list and adapter are rebuilt from storage so that positions match
                        // the remaining items.
                        PreencheLista();
                    }
                }
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// The caller does not wait, so the list is filled only after the stored items are
        /// returned.
        /// </summary>
        private async void PreencheLista()
        {
            var dados = new AcessoDados<Pedido>();
            var lstRetorno = await dados.GetItemsAsync();

            // Because false sorts before true, orders not yet synchronized come first, each group
            // in ascending date order.
            listaPedidos = lstRetorno
                          .OrderBy(p => p.Sincronizado)
                          .ThenBy(p => p.dtPedido)
                          .ToList();

            // SimpleListItem1 shows each order as the text of its ToString.
            listViewPedidos.Adapter = new ArrayAdapter<Pedido>(this, Android.Resource.Layout.SimpleListItem1, listaPedidos);
        }

        private void BtnSair_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(MenuPedidos));
            Finish();
        }

        private void BtnNovo_Click(object sender, EventArgs e)
        {
        
            StartActivity(typeof(PedidoCabecalho));
            Finish();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Loading here rather than in OnCreate also refreshes the list when the screen comes
            // back into view.
            PreencheLista();
        }
    }
}
