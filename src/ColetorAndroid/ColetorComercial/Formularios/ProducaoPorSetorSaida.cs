/*
 * Collects the ingredients that leave stock for a sector production request, using the objects and
 * scale settings received through Global.ObjsIntent. BotaoOk is a two-step flow that branches on
 * which field is enabled. In the EAN step it unpacks scale labels, looks the product up with
 * ProducaoPorSetorEntrada.ConsultaProdutoPorEan and resolves the packaging into itemAtual. In the
 * quantity step it validates the amount and appends itemAtual to solicitacao.Ingredientes. A long
 * press deletes an ingredient, and Cancela steps back one stage or leaves. Finaliza needs at least
 * one ingredient and forwards the same objects, under the same keys, to ProducaoPorSetorEntrada.
 * The scanner override fills the EAN field and reruns BotaoOk.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Android.App;
using Android.OS;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
using static ColetorAndroid.Util.Rotinas;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    /// <summary>
    /// The ingredients that leave stock for the sector production request. Uses the layout of
    /// ProducaoPorSetorEntrada; FINALIZA hands the request over to it.
    /// </summary>
    [Activity(Label = "Produção por Setor - Saída")]
    public class ProducaoPorSetorSaida : BaseActivity
    {
        /// <summary>
        /// These initial values are overwritten in OnCreate by the values from Global.ObjsIntent or
        /// by identical defaults.
        /// </summary>
        private bool balancaPreco = true;
        private int balancaTamanhoCodigo = 4;
        private int balancaDecimaisPeso = 3;
        private string cdFilialTipo = "L";

        private Button btnOk, btnCancela, btnFinaliza;
        private TextView textViewOperador, textViewVersao, textViewSetor, textViewItem;
        private EditText editTextQtde, editTextEAN;
        private ListView listViewIngredientes;
        /// <summary>
        /// Rebuilt over solicitacao.Ingredientes by PreencheListView; long-press positions index
        /// into it.
        /// </summary>
        private ArrayAdapter<SetorProducaoItem> adapter;

        private SetorProducao setor;
        private SetorProducaoSolicitacao solicitacao;
        /// <summary>
        /// The ingredient between the EAN and quantity steps; null when no EAN has been resolved
        /// yet.
        /// </summary>
        private SetorProducaoItem itemAtual;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ProducaoPorSetorEntrada);

            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            textViewVersao.Text += Rotinas.VersaoColetor;
            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);

            btnCancela = FindViewById<Button>(Resource.Id.btnCancela);
            btnCancela.Click += BtnCancela_Click;
            btnOk = FindViewById<Button>(Resource.Id.btnOk);
            btnOk.Click += (s, e) => BotaoOk();
            btnFinaliza = FindViewById<Button>(Resource.Id.btnFinaliza);
            btnFinaliza.Click += BtnFinaliza_Click;

            textViewSetor = FindViewById<TextView>(Resource.Id.textViewSetor);
            textViewItem = FindViewById<TextView>(Resource.Id.textViewItem);
            editTextQtde = FindViewById<EditText>(Resource.Id.editTextQtde);
            editTextEAN = FindViewById<EditText>(Resource.Id.editTextEAN);
            listViewIngredientes = FindViewById<ListView>(Resource.Id.listViewProdutos);
            listViewIngredientes.ItemLongClick += ListViewIngredientes_ItemLongClick;

            // The same keys and defaults as ProducaoPorSetorEntrada.
            setor = (SetorProducao)Get_IntentGlobal("setor", null);
            solicitacao = (SetorProducaoSolicitacao)Get_IntentGlobal("solicitacao", null);
            // ToString lets the branch type arrive as any object, and it is compared later as
            // text.
            cdFilialTipo = (Get_IntentGlobal("cdFilialTipo", "L")).ToString();
            balancaPreco = (bool)Get_IntentGlobal("balancaPreco", true);
            balancaTamanhoCodigo = (int)Get_IntentGlobal("balancaTamanhoCodigo", 4);
            balancaDecimaisPeso = (int)Get_IntentGlobal("balancaDecimaisPeso", 3);

            // Shows the sector through its ToString, or nothing if no sector was passed.
            textViewSetor.Text = setor?.ToString();
            PreencheListView();

            ConfiguraListaEditText(new List<EditText> { editTextEAN, editTextQtde });
            SelecionaEditText(this, editTextEAN);
        }

        /// <summary>
        /// EAN first (scale labels as in ProducaoPorSetorEntrada), then the quantity, which adds the
        /// ingredient to the request.
        /// </summary>
        private async void BotaoOk()
        {
            try
            {
                // The EAN step; the quantity step below runs only while the EAN field is disabled.
                if (editTextEAN.Enabled)
                {
                    // Any half-entered ingredient is dropped before a new lookup, so a failed
                    // lookup never leaves a stale item behind.
                    LimpaItemAtual();

                    if (string.IsNullOrEmpty(editTextEAN.Text)) { SelecionaEditText(this, editTextEAN); return; }

                    // The code must fit in a long. Leading zeros are lost here, so "0123" becomes
                    // 123, and the length check below sees the shorter number.
                    if (!Int64.TryParse(editTextEAN.Text, out Int64 ean))
                    {
                        await ShowDialog(this, "EAN inválido.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        SelecionaEditText(this, editTextEAN);
                        return;
                    }

                    decimal peso = 0;
                    string tmpEAN = ean.ToString();
                    // A 13-digit code starting with "2" is treated as a scale label. The product
                    // code is extracted with balancaTamanhoCodigo and shown in the field, and the
                    // weight is read with the other scale settings.
                    if ((tmpEAN.Length == 13) && (tmpEAN.Substring(0, 1) == "2"))
                    {
                        ean = ExtraiEanDaEtiqueta(tmpEAN, balancaTamanhoCodigo);
                        editTextEAN.Text = ean.ToString();
                        try
                        {
                            peso = await ExtraiPesoDaEtiqueta(this, tmpEAN, balancaTamanhoCodigo, balancaPreco, balancaDecimaisPeso, false, false);
                        }
                        catch
                        {
                            // An unreadable weight leaves peso at zero, so the operator types the
                            // quantity by hand.
                            peso = 0;
                        }
                    }

                    DataTable cDataTable = ProducaoPorSetorEntrada.ConsultaProdutoPorEan(ean);
                    // The product must exist and be flagged as an ingredient. A missing flag is
                    // treated as false, so the product is refused.
                    if (cDataTable.Rows.Count == 0 || !Convert.ToBoolean(NZ(cDataTable.Rows[0]["inSetorProducaoIngrediente"], false)))
                    {
                        await ShowDialog(this, cDataTable.Rows.Count == 0 ? "EAN não encontrado." : "Este produto não é um ingrediente.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        SelecionaEditText(this, editTextEAN);
                        return;
                    }

                    // ProducaoPorSetorEntrada.PegaEmbalagem picks the packaging using the branch
                    // type.
                    itemAtual = await ProducaoPorSetorEntrada.PegaEmbalagem(this, cDataTable, cdFilialTipo);
                    textViewItem.Text = $"{itemAtual.NmProduto}\nEmbalagem: {itemAtual.Embalagem}";
                    SelecionaEditText(this, editTextQtde);

                    // When the label carried a weight, it becomes the quantity and BotaoOk runs
                    // again to validate it and add the ingredient without manual input. The text
                    // uses the current culture's separator, and the parse below turns a comma into
                    // a point.
                    if (peso > 0)
                    {
                        editTextQtde.Text = peso.ToString();
                        BotaoOk();
                    }
                }
                else if (editTextQtde.Enabled)
                {
                    // An empty quantity only refocuses the field.
                    if (string.IsNullOrEmpty(editTextQtde.Text)) { SelecionaEditText(this, editTextQtde); return; }

                    // Parsed as ProducaoPorSetorEntrada parses the produced quantity.
                    if (!Decimal.TryParse(editTextQtde.Text.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal qtItem) || qtItem <= 0 || qtItem >= 999999)
                    {
                        // Accepted quantities are above 0 and below 999999. For example, "2,5"
                        // parses as 2.5 and is accepted, while "0" or "999999" is refused.
                        await ShowDialog(this, "Quantidade inválida", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        SelecionaEditText(this, editTextQtde);
                        return;
                    }

                    // The object from the lookup is stored as it is, and clearing itemAtual
                    // afterwards means the next OK starts a fresh EAN step.
                    itemAtual.QtItem = qtItem;
                    solicitacao.Ingredientes.Add(itemAtual);
                    LimpaItemAtual();
                    PreencheListView();
                    SelecionaEditText(this, editTextEAN);
                }
            }
            catch (Exception ex)
            {
                await ShowDialog(this, "Erro: " + ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        private void LimpaItemAtual()
        {
            itemAtual = null;
            textViewItem.Text = "";
        }

        private void PreencheListView()
        {
            // A new adapter over the live ingredient list after every change keeps positions in
            // step with the list.
            adapter = new ArrayAdapter<SetorProducaoItem>(this, Android.Resource.Layout.SimpleListItem1, solicitacao.Ingredientes);
            listViewIngredientes.Adapter = adapter;
        }

        private async void ListViewIngredientes_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            var item = adapter.GetItem(e.Position);
            if (item != null &&
                await ShowDialog(this, "Confirma exclusão do item?", ShowDialogResult.YES, ShowDialogResult.NO, "Coletor") == ShowDialogResult.YES)
            {
                // Removes that exact item object, then redraws.
                solicitacao.Ingredientes.Remove(item);
                PreencheListView();
            }
        }

        /// <summary>From the quantity it steps back to the EAN; from the EAN it returns to ProducaoPorSetor.</summary>
        private void BtnCancela_Click(object sender, EventArgs e)
        {
            // During the quantity step, cancel discards only the pending ingredient and returns to
            // the EAN field. From the EAN step, it goes back to the first screen and the collected
            // ingredients are dropped.
            if (editTextQtde.Enabled)
            {
                LimpaItemAtual();
                SelecionaEditText(this, editTextEAN);
            }
            else
            {
                StartActivity(typeof(ProducaoPorSetor));
                Finish();
            }
        }

        private async void BtnFinaliza_Click(object sender, EventArgs e)
        {
            // An empty request cannot move on to the produced item.
            if (solicitacao.Ingredientes.Count == 0)
            {
                await ShowDialog(this, "Informe ao menos um ingrediente.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                SelecionaEditText(this, editTextEAN);
                return;
            }

            // Forwards the same request object, now holding its ingredients, together with the
            // settings exactly as received.
            Global.ObjsIntent = new Dictionary<string, object>
            {
                {"setor", setor},
                {"solicitacao", solicitacao},
                {"cdFilialTipo", cdFilialTipo},
                {"balancaPreco", balancaPreco},
                {"balancaTamanhoCodigo", balancaTamanhoCodigo},
                {"balancaDecimaisPeso", balancaDecimaisPeso},
            };

            StartActivity(typeof(ProducaoPorSetorEntrada));
            Finish();
        }

        protected override async void LerCodigosDeBarras(bool iniciarLeitor)
        {
            try
            {
                // The scanner is read only while the EAN field has focus. Otherwise BotaoOk simply
                // processes whichever field is active, such as a typed quantity.
                if (editTextEAN.IsFocused && iniciarLeitor)
                {
                    var leitura = await Scanner();
                    editTextEAN.Text = NZ(leitura, string.Empty).ToString();
                }

                // Runs the same path as the OK button, so a scanned EAN goes through the same
                // label and ingredient checks as a typed one.
                BotaoOk();
            }
            catch (Exception ex)
            {
                await ShowDialog(this, "Não foi possivel ler o Código de Barras\n" + ex.Message,
                    ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }
    }
}
