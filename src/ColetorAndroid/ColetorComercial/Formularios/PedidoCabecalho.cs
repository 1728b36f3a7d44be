/*
 * Collects the header of a commercial order (client, payment condition, seller and order name) and
 * hands it to the PedidoItem screen. OnCreate binds the views, wires the buttons and spinners, and
 * loads the condition and seller lists through AcessoDados. btnOk searches clients by CPF/CNPJ or
 * by name words and fills the client spinner; choosing a client shows its data and preselects its
 * own condition. The three spinner handlers keep clienteSelecionado, condicaoSelecionada and
 * vendedorSelecionado current, and BotaoFinaliza reads them once DadosValidos passes.
 * listaCondicoes must be loaded before a client is picked, because SpnClientes_ItemSelected looks
 * the client's condition up in it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.ColetorComercial.DB;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Convert = System.Convert;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Pedido", Icon = "@drawable/LogoComercial")]
    public class PedidoCabecalho : BaseActivity
    {
        /// <summary>
        /// btnOk runs the client search, btnFinaliza (labelled "CONTINUA") opens PedidoItem, and
        /// btnSair returns to Pedidos.
        /// </summary>
        Button btnOk, btnFinaliza, btnSair;
        private TextView textViewOperador, textViewVersao;
        private EditText editTextCliente, editTextNomePedido;
        private TextView textViewInfo;

        private Spinner spnClientes;
        /// <summary>
        /// Replaced on each search by PreencheComboCliente; SpnClientes_ItemSelected reads the
        /// chosen client from it by position.
        /// </summary>
        private ArrayAdapter<Cliente> adapter;
        private Cliente clienteSelecionado;
        /// <summary>
        /// Filled once by PreencheComboCondicaoEVendedor. It backs adapterCondicao, so an index in
        /// this list is also the spinner position.
        /// </summary>
        private List<CondicoesPgto> listaCondicoes;

        private Spinner spnCondicao;
        private ArrayAdapter<CondicoesPgto> adapterCondicao;
        private CondicoesPgto condicaoSelecionada;

        /// <summary>
        /// Holds a "NENHUM" entry at index 0, ahead of the stored sellers.
        /// </summary>
        private List<Vendedor> listaVendedor;
        private Spinner spnVendedor;
        private ArrayAdapter<Vendedor> adapterVendedor;
        private Vendedor vendedorSelecionado;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.CriarPedidoComercial);

            btnSair = FindViewById<Button>(Resource.Id.btnCancela);
            btnOk = FindViewById<Button>(Resource.Id.btnOk);
            btnFinaliza = FindViewById<Button>(Resource.Id.btnFinaliza);
            textViewOperador = FindViewById<TextView>(Resource.Id.txtCodigoOperador);
            textViewVersao = FindViewById<TextView>(Resource.Id.txtCodigoVersao);
            textViewOperador.Text = textViewOperador.Text + Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text = textViewVersao.Text + Rotinas.VersaoColetor;
            spnClientes = FindViewById<Spinner>(Resource.Id.spnClientes);
            spnCondicao = FindViewById<Spinner>(Resource.Id.spnCondicao);
            spnVendedor = FindViewById<Spinner>(Resource.Id.spnVendedor);
            editTextCliente = FindViewById<EditText>(Resource.Id.txtCliente);
            editTextNomePedido = FindViewById<EditText>(Resource.Id.txtNomePedido);
            textViewInfo = FindViewById<TextView>(Resource.Id.lblInfo);

            btnSair.Text = "SAIR";
            btnFinaliza.Text = "CONTINUA";
            btnOk.Click += BtnOk_Click;
            btnFinaliza.Click += BtnFinaliza_Click;
            btnSair.Click += BtnSair_Click;
            spnClientes.ItemSelected += SpnClientes_ItemSelected;
            spnCondicao.ItemSelected += SpnCondicao_ItemSelected;
            spnVendedor.ItemSelected += SpnVendedor_ItemSelected;

            // Not awaited: OnCreate returns while the lists load. The condition spinner gets its
            // adapter after the first read and the seller spinner after the second.
            PreencheComboCondicaoEVendedor();
        }

        private void SpnVendedor_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Position 0 is the "NENHUM" entry, so choosing it gives a seller with cdVendedor -1.
            vendedorSelecionado = adapterVendedor.GetItem(e.Position);
        }

        private async void SpnClientes_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            clienteSelecionado = adapter.GetItem(e.Position);
            if (clienteSelecionado != null)
            {
                textViewInfo.Text = " Cliente: " + clienteSelecionado.nmPessoa + "\n" +
                        " CPF/CNPJ: " + clienteSelecionado.CpfCnpjFormatado + "\n" +
                        " Tabela: " + clienteSelecionado.nmTabela;
                try
                {
                    // Preselects the client's own payment condition. SetSelection fires
                    // SpnCondicao_ItemSelected, which sets condicaoSelecionada again from the
                    // adapter; the user can still change it afterwards. A condition missing from
                    // the list keeps the one shown.
                    condicaoSelecionada = listaCondicoes.FirstOrDefault(c => c.CdCondicao == clienteSelecionado.cdCondicao) ?? condicaoSelecionada;
                    int index = listaCondicoes.IndexOf(condicaoSelecionada);
                    spnCondicao.SetSelection(index);
                }
                catch (Exception ex)
                {
                    // Reached, for example, when listaCondicoes is still null because loading has
                    // not finished; the exception text is shown and the client stays selected.
                    await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                }


            }


        }

        private void SpnCondicao_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            condicaoSelecionada = adapterCondicao.GetItem(e.Position);

        }

        private void BtnFinaliza_Click(object sender, EventArgs e)
        {
            BotaoFinaliza();
        }

        /// <summary>
        /// Passes the header to PedidoItem as intent extras and closes this screen; PedidoItem
        /// receives the header only through these keys. Fator travels as a string via ToString, and
        /// cdVendedor is -1 when NENHUM is chosen. Invalid data or any exception keeps the user
        /// here with a dialog.
        /// </summary>
        private async void BotaoFinaliza()
        {
            try
            {
                if (DadosValidos())
                {
                    Intent itemForm = new Intent(this, typeof(PedidoItem));
                    itemForm.PutExtra("cdTabela", clienteSelecionado.cdTabela);
                    itemForm.PutExtra("fator", clienteSelecionado.Fator.ToString());
                    itemForm.PutExtra("cdPessoaComercial", clienteSelecionado.cdPessoaComercial);
                    itemForm.PutExtra("nmPessoa", clienteSelecionado.nmPessoa);
                    itemForm.PutExtra("nmPedido", editTextNomePedido.Text);
                    itemForm.PutExtra("cdCondicao", condicaoSelecionada.CdCondicao);
                    itemForm.PutExtra("cdVendedor", vendedorSelecionado.cdVendedor);
                    StartActivity(itemForm);
                    Finish();
                }
                else
                {
                    await Rotinas.ShowDialog(this, "Dados inválidos!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");

                }

            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");

            }
        }

        private void BtnSair_Click(object sender, EventArgs e)
        {
            // Drops the header being built and goes back to the Pedidos screen.
            StartActivity(typeof(Pedidos));
            Finish();
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            PesquisaClientes();

        }



        /// <summary>
        /// Picks the search by the shape of the input. After ".", "-" and "/" are removed, text
        /// that IsNumeric accepts is treated as a CPF/CNPJ and anything else as name words. For
        /// example, "123.456.789-09" becomes "12345678909" and goes to PesquisaPorCpfCnpj, while
        /// "joao silva" goes to PesquisaPorNome.
        /// </summary>
        private async void PesquisaClientes()
        {
            try
            {
                string texto = editTextCliente.Text;
                List<Cliente> listaCliente;
                if (Rotinas.IsNumeric(texto.Replace(".", "").Replace("-", "").Replace("/", "")))
                {
                    listaCliente = await PesquisaPorCpfCnpj(texto);
                }
                else
                {
                    listaCliente = await PesquisaPorNome(texto);


                }

                // A match replaces the client spinner's list. No match clears the input and
                // reports it, leaving the previous list in the spinner.
                if (listaCliente.Count() > 0)
                {
                    PreencheComboCliente(listaCliente);
                }
                else
                {
                    editTextCliente.Text = string.Empty;
                    await Rotinas.ShowDialog(this, "Cliente não encontrado!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                }
                    
                    

            }
            catch (Exception ex)
            {
                // Errors, such as a digit string too large for Int64, also clear the input before
                // the message is shown.
                editTextCliente.Text = string.Empty;
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        private void PreencheComboCliente(List<Cliente> lista)
        {
            // A new adapter is built for each search, so earlier results are dropped from the
            // spinner.
            int resource = Android.Resource.Layout.SimpleSpinnerItem;
            adapter = new ArrayAdapter<Cliente>(this, resource, lista);
            spnClientes.Adapter = adapter;

        }

        /// <summary>
        /// Conditions keep the order GetItemsAsync returns. Sellers get a sentinel at index 0, so
        /// the spinner starts on "NENHUM" and a header can go on without a real seller.
        /// </summary>
        private async void PreencheComboCondicaoEVendedor()
        {
            var repListasCondicoes = new AcessoDados<CondicoesPgto>();
            var queryListasCondicoes = await repListasCondicoes.GetItemsAsync();
            listaCondicoes = queryListasCondicoes.ToList();
            adapterCondicao = new ArrayAdapter<CondicoesPgto>(this, Android.Resource.Layout.SimpleSpinnerItem, listaCondicoes);
            spnCondicao.Adapter = adapterCondicao;

            var repListasVendedor = new AcessoDados<Vendedor>();
            var queryListasVendedor = await repListasVendedor.GetItemsAsync();
            listaVendedor = queryListasVendedor.ToList();
            listaVendedor.Insert(0, new Vendedor { cdVendedor = -1, Nome = "NENHUM" });
            adapterVendedor = new ArrayAdapter<Vendedor>(this, Android.Resource.Layout.SimpleSpinnerItem, listaVendedor);
            spnVendedor.Adapter = adapterVendedor;
        }

        /// <summary>
        /// Loads every client and keeps those whose nmPessoa contains all the typed words, ignoring
        /// case. Spaces become dots before the split, so either one separates words, and empty
        /// pieces from repeated separators are skipped. For example, "joao  silva" splits into
        /// "joao", "" and "silva" and keeps only names holding both "JOAO" and "SILVA".
        /// </summary>
        private async Task<List<Cliente>> PesquisaPorNome(string texto)
        {
            var filtro = texto.Replace(" ", ".").Split(".");
            var repListasClientes = new AcessoDados<Cliente>();
            var queryListasClientes = await repListasClientes.GetItemsAsync();
            var lista = queryListasClientes.ToList();

            var combinedQuery = lista;

            foreach (var item in filtro)
            {
                if (!String.IsNullOrEmpty(item))
                {
                    // Each pass narrows the previous result, so the words combine with AND and
                    // their order in the name does not matter.
                    combinedQuery = combinedQuery.Where(p => p.nmPessoa.ToUpper().Contains(item.ToUpper())).ToList();
                }
            }
            return combinedQuery;
        }

        /// <summary>
        /// Compares the stripped digits as a number, so leading zeros do not count:
        /// "012.345.678-90" becomes 1234567890 and must equal CpfCnpj exactly. Values beyond
        /// Int64.MaxValue throw OverflowException, which PesquisaClientes catches.
        /// </summary>
        private async Task<List<Cliente>> PesquisaPorCpfCnpj(string texto)
        {
            Int64 codigo = Convert.ToInt64(texto.Replace(".", "").Replace("-", "").Replace("/", ""));
            var repListasClientes = new AcessoDados<Cliente>();
            var queryListasClientes = await repListasClientes.GetItemsAsync();
            return queryListasClientes.Where(p => p.CpfCnpj == codigo).ToList();
        }

        /// <summary>
        /// Requires a chosen client and condition; the seller is not checked here.
        /// </summary>
        private Boolean DadosValidos()
        {
            if (clienteSelecionado == null || condicaoSelecionada == null)
            {
                return false;
            }

            return true;
        }
    }
}
