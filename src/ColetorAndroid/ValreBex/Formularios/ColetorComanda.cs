/*
 * Drives the comanda screen. Scanner or keyboard input goes to either the comanda field or the EAN
 * field, and the focused field decides what happens. Opening a comanda calls
 * InsereComandaDoPedido, then loads the open order into the comanda member. Every later add or
 * cancel uses that member for branch, ficha and item list. Each change is written through
 * DBComanda and followed by a full reload, so the list always shows what the database holds.
 * Product search returns through OnActivityResult and joins the same add path as a scan.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
using ColetorAndroid.ValreBex.DB;
using ColetorAndroid.ValreBex.Entidades;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ColetorAndroid.ValreBex.Formularios
{
    /// <summary>
    /// A comanda (DorsalNivel.ColetorComanda): o operador digita a comanda, que é aberta e tem o seu
    /// pedido aberto listado; cada EAN lido (ou produto escolhido na BuscaProduto) entra no pedido
    /// com a quantidade digitada; um toque longo cancela o item.
    /// </summary>
    [Activity(Label = "Comanda", Icon = "@drawable/DalteNo")]
    public class ColetorComanda : BaseActivity
    {
        #region Componentes
        Button btnBuscar, btnSair;
        TextView textViewOperador, textViewVersao;
        EditText editTextComanda, editTextQtde, editTextEAN;
        ListView listViewProdutos;
        #endregion

        #region Variaveis
        DBComanda dbComanda = new DBComanda();
        /// <summary>
        /// Null until PreencheLista runs for the first time. It is replaced wholesale on every
        /// reload, and the long-click positions index its Itens.
        /// </summary>
        Comanda comanda;
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ColetorComanda);

            btnBuscar = FindViewById<Button>(Resource.Id.btnBuscar);
            btnSair = FindViewById<Button>(Resource.Id.btnSair);
            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text += Rotinas.VersaoColetor;
            editTextComanda = FindViewById<EditText>(Resource.Id.editTextComanda);
            editTextQtde = FindViewById<EditText>(Resource.Id.editTextQtde);
            editTextEAN = FindViewById<EditText>(Resource.Id.editTextEAN);
            listViewProdutos = FindViewById<ListView>(Resource.Id.listViewProdutos);

            btnBuscar.Click += BtnBuscar_Click;
            btnSair.Click += BtnSair_Click;
            listViewProdutos.ItemLongClick += ListViewProdutos_ItemLongClick;

            // Os produtos só entram depois que a comanda é aberta.
            btnBuscar.Enabled = false;
            // Quantity defaults to 1 and is reset to 1 after each product is added.
            editTextQtde.Text = "1";
            // The quantity field is left out of this list.
            ConfiguraListaEditText(new List<EditText> { editTextComanda, editTextEAN });
            SelecionaEditText(this, editTextComanda);
        }

        protected override async void LerCodigosDeBarras(bool iniciarLeitor)
        {
            try
            {
                // When any field other than comanda has focus, including quantity, the reading
                // goes to the EAN field.
                EditText campo = editTextComanda.IsFocused ? editTextComanda : editTextEAN;
                // The scanner is read only when iniciarLeitor is true; otherwise the field's
                // current text is processed as it stands.
                if (iniciarLeitor)
                    campo.Text = Rotinas.NZ(await Rotinas.Scanner(), string.Empty).ToString();

                if (campo == editTextComanda)
                    AbreComanda();
                else if (long.TryParse(editTextEAN.Text, out long ean))
                    AdicionaProduto(ean);
                else
                    await Rotinas.ShowDialog(this, "EAN inválido!");
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        private async void AbreComanda()
        {
            try
            {
                // Zero, negative or non-numeric comanda numbers are rejected before the database
                // is touched.
                if (!int.TryParse(editTextComanda.Text, out int numero) || numero <= 0)
                {
                    await Rotinas.ShowDialog(this, "Comanda inválida!");
                    Rotinas.ChamaFocoParaEditText(this, editTextComanda, true);
                    return;
                }
                // Called every time a comanda number is read, before its open order is loaded.
                dbComanda.InsereComandaDoPedido(Banco.CdEmpresaFilial, numero);
                PreencheLista(numero);
                // Only from here on can products also come from BuscaProduto.
                btnBuscar.Enabled = true;
                SelecionaEditText(this, editTextEAN);
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        /// <summary>O produto (EAN, ou código da BuscaProduto) entra no pedido com a quantidade digitada.</summary>
        private async void AdicionaProduto(long ean)
        {
            try
            {
                // The comma is turned into a dot and the text is parsed with the invariant
                // culture, so "1,5" and "1.5" both give 1.5. Zero or negative quantities are
                // refused.
                if (!decimal.TryParse(editTextQtde.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal qtd) || qtd <= 0)
                {
                    await Rotinas.ShowDialog(this, "Quantidade inválida!");
                    Rotinas.ChamaFocoParaEditText(this, editTextQtde, true);
                    return;
                }
                // DBComanda resolves the product and its price for the comanda's branch and the
                // typed quantity.
                ComandaItem item = dbComanda.BuscaItemPorEAN(comanda.CdFilial, ean, qtd);
                if (item == null)
                {
                    await Rotinas.ShowDialog(this, "Produto não encontrado ou sem preço!");
                    SelecionaEditText(this, editTextEAN);
                    return;
                }
                // Links the item to the open comanda before it is inserted.
                item.ComandaFicha = comanda.ComandaFicha;
                dbComanda.InsereProdutoNoPedido(item);
                // Reloads from the database instead of appending locally, so the list reflects
                // what was actually stored.
                PreencheLista(comanda.ComandaFicha);
                editTextQtde.Text = "1";
                SelecionaEditText(this, editTextEAN);
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        /// <summary>Lê de novo o pedido aberto da comanda e o lista: nome, quantidade e preço.</summary>
        private void PreencheLista(int numero)
        {
            // Replacing comanda here keeps the list positions aligned with comanda.Itens.
            comanda = dbComanda.BuscaPedidoAbertoPorComanda(Banco.CdEmpresaFilial, numero);
            // DAVItem serves only as a display row: CdEAN receives the product code, not an EAN.
            // Linha2 shows the quantity with three decimals and the price with two; under pt-BR, 2
            // and 3.5 appear as "2,000 x R$ 3,50".
            List<DAVItem> itens = comanda.Itens.Select(i => new DAVItem()
            {
                CdEAN = i.CdProduto,
                NmProduto = i.NmProduto,
                QtPedido = i.Qtde,
                VlProduto = i.Valor,
                Linha1 = i.NmProduto,
                Linha2 = string.Format("{0:N3} x R$ {1:N2}", i.Qtde, i.Valor)
            }).ToList();
            // A new adapter is built on every reload rather than updating the old one.
            listViewProdutos.Adapter = new SeparacaoDavItemListAdapter(this, itens, Android.Resource.Layout.SimpleListItem2);
        }

        private async void ListViewProdutos_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            try
            {
                // e.Position indexes comanda.Itens directly, which works because the list was
                // built from that same list in the same order.
                ComandaItem item = comanda.Itens[e.Position];
                if (await Rotinas.ShowDialog(this, "Confirma o cancelamento de " + item.NmProduto + "?", ShowDialogResult.YES, ShowDialogResult.NO) == ShowDialogResult.YES)
                {
                    // The item is cancelled in the database and the list is then reloaded, so
                    // positions stay aligned.
                    dbComanda.CancelaProdutoNoPedido(item);
                    PreencheLista(comanda.ComandaFicha);
                }
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        private void BtnBuscar_Click(object sender, EventArgs e)
        {
            // The request code TipoActivity.DorsalComanda is what OnActivityResult uses to route
            // the result back to AdicionaProduto.
            StartActivityForResult(typeof(BuscaProduto), (int)TipoActivity.DorsalComanda);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A BuscaProduto devolve o código do produto como texto no extra "ean".
            if (requestCode == (int)TipoActivity.DorsalComanda && resultCode == Result.Ok)
                AdicionaProduto(Convert.ToInt64(data.GetStringExtra("ean")));
        }

        private void BtnSair_Click(object sender, EventArgs e)
        {
            // Exit returns to MainActivity and closes this screen. The order stays as it was
            // stored.
            StartActivity(typeof(MainActivity));
            Finish();
        }
    }
}
