/*
 * Lets the operator search products by typed text, pick one match from a single-choice list, and
 * return its product code to the calling activity. OnCreate binds a shared layout, relabels its
 * buttons and hides the fields this screen does not use. Buscar queries DBComanda and rebuilds the
 * list, a row tap stores the selection, Selecionar returns it with Result.Ok, and Cancela returns
 * Result.Canceled. The search handler, tap handler and Selecionar handler share the result list,
 * its adapter and the selected item.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using System.Net.Http;
using Android.Widget;
using System;
using Android.Content;
using Android.Views;
using ColetorAndroid.Base;
using ColetorAndroid.Util;
using ColetorAndroid.ValreBex.DB;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.ValreBex.Entidades;
using System.Collections.Generic;
using MySql.Data.MySqlClient;


namespace ColetorAndroid.ValreBex.Formularios
{
    [Activity(Label = "Busca Produto", Icon = "@drawable/DalteNo")]
    public class BuscaProduto : BaseActivity
    {
        #region Componentes
        Button btnOk;
        Button btnCancela;
        Button btnFinaliza;
        TextView textViewOperador;
        TextView textViewVersao;
        EditText editTextProduto;
        EditText editTextQuantidade;
        EditText editTextEAN;
        TextView textViewReabastecer;
        TextView textViewItens;
        ListView listViewProdutos;

        #endregion

        #region Variaveis
        /// <summary>
        /// Holds the rows of the most recent search; the adapter shows each item's ToString text.
        /// </summary>
        List<ComandaItem> listaSugestao;
        ArrayAdapter<ComandaItem> adapter;
        DBComanda dbComanda;
        /// <summary>
        /// Stays null until a row is tapped, and is reset on each new search.
        /// </summary>
        ComandaItem itemSelecionado;


        #endregion

        protected override void OnCreate(Android.OS.Bundle bundle)
        {

            base.OnCreate(bundle);
            SetContentView(Resource.Layout.BuscaProduto);

            //Relaciona às variaveis c# aos layouts
            btnOk = FindViewById<Button>(Resource.Id.buttonRotinaExecuta);
            btnCancela = FindViewById<Button>(Resource.Id.buttonRotinaCancela);
            btnFinaliza = FindViewById<Button>(Resource.Id.buttonRotinaProximo);
            // The layout's execute, next and cancel buttons are reused here as Buscar, Selecionar
            // and Cancela.
            btnCancela.Text = "Cancela";
            btnFinaliza.Text = "Selecionar";
            btnOk.Text = "Buscar";

            textViewOperador = FindViewById<TextView>(Resource.Id.textViewUsuario);
            textViewVersao = FindViewById<TextView>(Resource.Id.textViewControleColetorVersao);
            // Appends to the text already set in the layout, so the layout label stays as a
            // prefix.
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text += Rotinas.VersaoColetor;
            textViewItens = FindViewById<TextView>(Resource.Id.number);
            textViewReabastecer = FindViewById<TextView>(Resource.Id.textViewReabastecerQtdeId);
            listViewProdutos = FindViewById<ListView>(Resource.Id.listViewMenu);
            editTextEAN = FindViewById<EditText>(Resource.Id.editTextContEAN);
            // The EAN, quantity and restock views belong to the shared layout and stay hidden,
            // leaving only the search text field visible.
            editTextEAN.Visibility = ViewStates.Gone;

            editTextQuantidade = FindViewById<EditText>(Resource.Id.editTextPropedadeLayourAgregarQtde);
            editTextQuantidade.Visibility = ViewStates.Gone;

            editTextProduto = FindViewById<EditText>(Resource.Id.editTextPropedadeLayourAgregarDesconto);

            textViewReabastecer.Visibility = ViewStates.Gone;

            editTextProduto.Hint = "Digite o texto para pesquisa";
            textViewItens.Text = "Itens Encontrados";

            // Single choice pairs with the SimpleListItemSingleChoice row layout, so exactly one
            // row shows as checked.
            listViewProdutos.ChoiceMode = ChoiceMode.Single;



            btnOk.Click += BtnOk_Click;
            btnCancela.Click += BtnCancela_Click;
            btnFinaliza.Click += BtnFinaliza_Click;
            listViewProdutos.ItemClick += ListViewProdutos_ItemClick;


            // One DBComanda instance is created here and reused for every search.
            dbComanda = new DBComanda();

            Rotinas.ChamaFocoParaEditText(this, editTextProduto, false);
        }

        private void ListViewProdutos_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {


            var listView = sender as ListView;
            // Marks the tapped row as checked, then reads the item from the current adapter at the
            // same position.
            listView.SetItemChecked(e.Position, true);
            itemSelecionado = adapter.GetItem(e.Position);


        }

        private void PreencheLista()
        {
            adapter = new ArrayAdapter<ComandaItem>(this, Android.Resource.Layout.SimpleListItemSingleChoice, listaSugestao);
            listViewProdutos.Adapter = adapter;
        }

        private async void BtnFinaliza_Click(object sender, EventArgs e)
        {
            try
            {
                // Blocks the return until a row from the current list has been tapped.
                if (itemSelecionado == null)
                {
                    await Rotinas.ShowDialog(this, "Favor buscar e selecionar um item!", ShowDialogResult.OK);
                    return;
                }
                var intent = new Intent();
                // The "ean" extra carries CdProduto converted to a string, so the caller reads the
                // product code under that key.
                intent.PutExtra("ean", itemSelecionado.CdProduto.ToString());
                // The result must be set before Finish, or the caller would not receive the
                // intent.
                SetResult(Result.Ok, intent);
                this.Finish();


            }
            catch (Exception ex)
            {
                // A failure is shown in a dialog and the activity stays open.
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK);
            }
        }

        private void BtnCancela_Click(object sender, EventArgs e)
        {
            // No intent is attached, so the caller gets no "ean" extra.
            SetResult(Result.Canceled);
            this.Finish();
        }

        private async void BtnOk_Click(object sender, EventArgs e)
        {
            string nome = editTextProduto.Text;
            // Only null or empty text is rejected; whitespace-only text still goes to the search.
            if (string.IsNullOrEmpty(nome))
            {
                await Rotinas.ShowDialog(this, "Digite um texto para pesquisa!", ShowDialogResult.OK);
                return;
            }
            // Replaces the previous result list and drops the earlier selection, so Selecionar
            // returns only a row tapped in this list.
            itemSelecionado = null;
            // The search is limited to the current company and branch from Banco.
            listaSugestao = dbComanda.BuscaEANsPorNome(Banco.CdEmpresa, Banco.CdEmpresaFilial, nome);
            // With no matches, the dialog is awaited, and the list is still rebuilt so rows from
            // the previous search disappear.
            if (listaSugestao.Count == 0)
            {
                await Rotinas.ShowDialog(this, "Nenhum produto encontrado!", ShowDialogResult.OK);
                //prossegue se mesmo não encontrar nada

            }
            PreencheLista();
        }
    }
}
