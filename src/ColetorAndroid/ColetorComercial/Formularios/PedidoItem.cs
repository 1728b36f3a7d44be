/*
 * Builds a new order in memory and saves it only on finalization. OnCreate copies the client and
 * header values from the intent into the pedido field and fator. Each OK, Enter or camera read
 * goes through BotaoOK, which checks the quantity, resolves the EAN to a product in two local
 * lookups and appends an item. Every change to pedido.Itens is followed by PreencheLista, which
 * rebuilds the summary and the adapter from that list, so list positions match item indexes.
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
using System.Globalization;
using System.Linq;
using ItemDoPedido = ColetorAndroid.ColetorComercial.Classes.PedidoItem;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    /// <summary>
    /// Order items: the operator reads an EAN with its quantity and the product, found in the local
    /// registers, goes into the order at its price times the client's factor. FINALIZA saves the order
    /// in SQLite; SAIR drops it.
    /// </summary>
    [Activity(Label = "Item do Pedido", Icon = "@drawable/LogoComercial")]
    public class PedidoItem : BaseActivity
    {
        Button btnOk, btnFinaliza, btnSair;
        TextView textViewOperador, textViewVersao, textViewInfo;
        EditText editTextEAN, editTextQtde;
        ListView listViewProdutos;

        /// <summary>
        /// Shared by every handler; it exists only in memory until FINALIZA saves it.
        /// </summary>
        Pedido pedido = new Pedido();
        decimal fator;
        string nmPessoa;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.lyPedidoItem);

            btnSair = FindViewById<Button>(Resource.Id.btnSair);
            btnOk = FindViewById<Button>(Resource.Id.btnOk);
            btnFinaliza = FindViewById<Button>(Resource.Id.btnFinaliza);
            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            textViewInfo = FindViewById<TextView>(Resource.Id.lblInfo);
            editTextQtde = FindViewById<EditText>(Resource.Id.editTextQtde);
            editTextEAN = FindViewById<EditText>(Resource.Id.editTextEAN);
            listViewProdutos = FindViewById<ListView>(Resource.Id.listViewProdutos);
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text += Rotinas.VersaoColetor;

            // PedidoCabecalho sends the factor as text in the device culture.
            fator = Convert.ToDecimal(Intent.GetStringExtra("fator"));
            nmPessoa = Intent.GetStringExtra("nmPessoa");
            // Missing extras leave cdPessoaComercial and cdCondicao at 0 and cdVendedor at -1.
            pedido.cdPessoaComercial = Intent.GetIntExtra("cdPessoaComercial", 0);
            pedido.nmPedido = Intent.GetStringExtra("nmPedido");
            pedido.cdCondicao = Intent.GetIntExtra("cdCondicao", 0);
            pedido.cdVendedor = Intent.GetIntExtra("cdVendedor", -1);

            btnOk.Click += (s, e) => BotaoOK();
            btnFinaliza.Click += BtnFinaliza_Click;
            btnSair.Click += BtnSair_Click;
            listViewProdutos.ItemLongClick += ListViewProdutos_ItemLongClick;

            editTextQtde.Text = "1";
            PreencheLista();
            Rotinas.ChamaFocoParaEditText(this, editTextEAN);
        }

        private void PreencheLista()
        {
            var itens = pedido.Itens;
            // The total is the sum of price times quantity, shown as currency in the device
            // culture; 2 × 10.50 plus 1 × 3.00 gives 24.00.
            textViewInfo.Text = $" Cliente: {nmPessoa}\n Itens: {itens.Count} - Total: {itens.Sum(i => i.vlPedidoItem * i.qtPedidoItem):C2}";
            listViewProdutos.Adapter = new PedidoItemListAdapter(this, itens);
        }

        private async void BotaoOK()
        {
            // The quantity must parse and lie strictly between 0 and 999999: "2,5" becomes 2.5,
            // but "1.000,5" turns into "1.000.5" and is rejected.
            try
            {
                // Both "." and "," are accepted as the decimal separator.
                if (!decimal.TryParse(editTextQtde.Text.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal qtde) || qtde <= 0 || qtde >= 999999)
                { await Rotinas.ShowDialog(this, "Quantidade inválida"); Rotinas.ChamaFocoParaEditText(this, editTextQtde); return; }

                // An empty EAN only returns focus to the field, with no message.
                if (string.IsNullOrEmpty(editTextEAN.Text))
                { Rotinas.ChamaFocoParaEditText(this, editTextEAN); return; }

                // The parse result is ignored: non-numeric or overflowing text leaves ean at 0,
                // which is then looked up like any other code.
                Int64.TryParse(editTextEAN.Text, out long ean);
                var codigo = await new AcessoDados<EANs>().GetItemAsync(x => x.cdEAN == ean);
                // The product lookup runs only when the EAN row exists; either miss ends in the
                // same "EAN não encontrado" message.
                var produto = codigo == null ? null : await new AcessoDados<Produto>().GetItemAsync(p => p.cdProduto == codigo.cdProduto);
                if (produto == null)
                { await Rotinas.ShowDialog(this, "EAN não encontrado"); Rotinas.ChamaFocoParaEditText(this, editTextEAN, true); return; }

                // The unit price is vlVenda times fator, rounded by Math.Round to 2 places with
                // its default to-even rule: 1.25 × 0.5 = 0.625 gives 0.62.
                pedido.AdicionaItem(new ItemDoPedido
                {
                    cdProduto = produto.cdProduto,
                    nmProduto = produto.nmProduto,
                    cdEmbalagem = produto.cdEmbalagem,
                    qtEmbalagem = produto.qtEmbalagem,
                    Embalagem = produto.Embalagem,
                    qtPedidoItem = qtde,
                    vlPedidoItem = Math.Round(produto.vlVenda * fator, 2)
                });
                PreencheLista();

                editTextQtde.Text = "1";
                Rotinas.ChamaFocoParaEditText(this, editTextEAN, true);
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        private async void ListViewProdutos_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            // e.Position indexes pedido.Itens directly, which holds because the adapter was built
            // from that same list.
            var item = pedido.Itens[e.Position];
            if (await Rotinas.ShowDialog(this, $"Confirma a exclusão do item?\n({item.nmProduto})", ShowDialogResult.YES, ShowDialogResult.NO) == ShowDialogResult.YES)
            {
                // Builds a new list without the chosen index and keeps the rest in order: removing
                // position 1 from A, B, C leaves A, C.
                pedido.Itens = pedido.Itens.Where((i, n) => n != e.Position).ToList();
                PreencheLista();
            }
        }

        private async void BtnFinaliza_Click(object sender, EventArgs e)
        {
            try
            {
                var itens = pedido.Itens;
                if (itens.Count == 0)
                {
                    await Rotinas.ShowDialog(this, "Pedido sem itens!");
                    return;
                }

                // A fresh Guid string is made for each save; it is the Id that PedidoDetalhe later
                // looks up.
                pedido.Id = Guid.NewGuid().ToString();
                pedido.dtPedido = DateTime.Now;
                pedido.cdPessoaFilial = Banco.CdEmpresaFilial;
                // vlTotal matches the on-screen total; qtItens counts lines, not units, so 3 lines
                // of 5 units each give 3.
                pedido.vlTotal = itens.Sum(i => i.vlPedidoItem * i.qtPedidoItem);
                pedido.qtItens = itens.Count;
                // If saving throws, the catch shows the message and the screen stays open with the
                // items kept.
                await new AcessoDados<Pedido>().SaveItemAsync(pedido);

                StartActivity(typeof(Pedidos));
                Finish();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        private void BtnSair_Click(object sender, EventArgs e)
        {
            // PedidoCabecalho finished itself when it opened this screen.
            StartActivity(typeof(PedidoCabecalho));
            Finish();
        }

        protected override async void LerCodigosDeBarras(bool iniciarLeitor)
        {
            // Enter in the EAN field goes the same way as OK; the camera key first reads the EAN
            // into the field.
            if (!editTextEAN.IsFocused)
                return;
            // A null scanner result becomes an empty field, which BotaoOK answers by refocusing
            // without a message.
            if (iniciarLeitor)
                editTextEAN.Text = Rotinas.NZ(await Rotinas.Scanner(), string.Empty).ToString();
            BotaoOK();
        }
    }
}
