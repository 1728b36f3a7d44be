/*
 * An Android activity for collecting the items of a stock transfer. The operator scans or types an
 * EAN, picks a transfer reason and gives a quantity, and each item is kept in a local store
 * through AcessoDados. OnCreate loads the reasons from tbMotivoTransferenciaEstoque and reads one
 * company parameter, then reloads items already stored along with the saved cdEstoqueTipo. Every
 * submission, whether from the OK button, the Enter key or the scanner, goes through BotaoOK.
 * BotaoOK validates the input, looks up the product and its packagings, then adds a new line or
 * merges into an existing one before saving and redrawing the list. A long press deletes an item,
 * and the Finalizar and Sair buttons close the activity with Ok or Canceled.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorComercial.DB;
using ColetorAndroid.Dal;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
using System;
using System.Linq;
using System.Collections.Generic;
using AdapterView = Android.Widget.AdapterView;
using Keycode = Android.Views.Keycode;
using View = Android.Views.View;
using ColetorAndroid.ColetorComercial.Classes;
using System.Data;
using System.Globalization;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Transf. Estoque", Icon = "@drawable/LogoComercial")]
    public class TransferenciaEstoqueItem : BaseActivity
    {

        #region Propriedades
        Button btnOk, btnFinaliza, btnSair;
        TextView textViewOperador, textViewVersao;
        EditText editTextHistorico, editTextEAN, editTextQtde;

        Spinner spnMotivo;
        ArrayAdapter<MotivoTransferenciaEstoque> adapterMotivo;

        ListView listViewProdutos;
        ArrayAdapter<ProdutoTransferenciaEstoque> adapterProdutos;
        /// <summary>
        /// The list backing the list view, assigned only after the first PreencheListView(true)
        /// finishes awaiting the local store.
        /// </summary>
        List<ProdutoTransferenciaEstoque> listaProdutos;
        /// <summary>
        /// Stays null until the spinner raises its first selection, so every use falls back to code
        /// 0 and an empty name.
        /// </summary>
        MotivoTransferenciaEstoque motivoSelecionado;
        /// <summary>
        /// Shared by the insert/update and delete paths; the initial load in PreencheListView uses
        /// its own AcessoDados instance.
        /// </summary>
        private AcessoDados<ProdutoTransferenciaEstoque> dbProd = new AcessoDados<ProdutoTransferenciaEstoque>();

        /// <summary>
        /// Read from the saved key "cdEstoqueTipo" on the first load, and passed as the second
        /// argument of fnCustoMedioEstoque in the product query.
        /// </summary>
        int _cdEstoqueTipo;
        /// <summary>
        /// When true, BotaoOK skips the packaging prompt and records every item as "UN" with
        /// packaging quantity 1.
        /// </summary>
        bool ColetorTransfEstMotivoObrigaUn;
        #endregion Propriedades

        #region Construtores
        /// <summary>
        /// PreencheListView(true) is async void and returns at its first await, so OnCreate sets
        /// the quantity to "1" before the stored items arrive.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.TransferenciaEstoqueItem);

            btnSair = FindViewById<Button>(Resource.Id.btnSairTransfEst);
            btnOk = FindViewById<Button>(Resource.Id.btnOkTransfEst);
            btnFinaliza = FindViewById<Button>(Resource.Id.btnFinalizaTransfEst);
            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            // Appends to the label text defined in the layout rather than replacing it.
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text += Rotinas.VersaoColetor;

            editTextHistorico = FindViewById<EditText>(Resource.Id.editTextItemNumeroDocumento);
            editTextQtde = FindViewById<EditText>(Resource.Id.editTextTransfEstQtdeEmbalagem);
            editTextEAN = FindViewById<EditText>(Resource.Id.editTextTransfEstEAN);
            spnMotivo = FindViewById<Spinner>(Resource.Id.spnTransfEstMotivo);
            listViewProdutos = FindViewById<ListView>(Resource.Id.listViewItensTransfEst);

            btnFinaliza.Click += BtnFinaliza_Click;
            btnOk.Click += BtnOk_Click;
            btnSair.Click += BtnSair_Click;
            spnMotivo.ItemSelected += SpnMotivo_ItemSelected;
            listViewProdutos.ItemLongClick += ListViewProdutos_ItemLongClick;
            editTextEAN.KeyPress += EditTextEAN_KeyPress;

            PreencheMotivos();
            BuscaParametros();
            PreencheListView(true);

            editTextQtde.Text = "1";

        }

        private void BuscaParametros()
        {
            try
            {
                // A missing parameter becomes "NAO", and only "SIM" in any letter case turns the
                // flag on.
                ColetorTransfEstMotivoObrigaUn = string.Compare(
                    Rotinas.NZ(Rotinas.GetParametro("ColetorTransfEstMotivoObrigaUn",
                    Banco.CdEmpresa, Banco.CdEmpresaFilial), "NAO").ToString(), "SIM", true) == 0;
            }
            catch
            {
                // Any failure while reading the parameter leaves the packaging prompt active.
                ColetorTransfEstMotivoObrigaUn = false;
            }
        }

        private async void ListViewProdutos_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            try
            {
                // The position indexes the adapter, which wraps listaProdutos, so the returned
                // object is the same one held in the list.
                var p = adapterProdutos.GetItem(e.Position);
                if (p == null) return;
                if (await Rotinas.ShowDialog(this, "Confirma exclusão do item?", ShowDialogResult.YES, ShowDialogResult.NO) == ShowDialogResult.YES)
                { RemoveProduto(p); };
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        private async void RemoveProduto(ProdutoTransferenciaEstoque p)
        {
            try
            {
                // The in-memory list changes first, and the view is rebuilt only after the store
                // delete completes; an exception skips the rebuild and is shown in a dialog.
                listaProdutos.Remove(p);
                await dbProd.DeleteItemAsync(p);
                PreencheListView(false);
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        private void SpnMotivo_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Index 0 is the blank reason with code 0, so selecting it matches items collected
            // with no reason at all.
            motivoSelecionado = adapterMotivo.GetItem(e.Position);
        }

        private void PreencheMotivos()
        {
            List<MotivoTransferenciaEstoque> listaMot = new List<MotivoTransferenciaEstoque>();
            // The blank first entry keeps the spinner from starting on a real reason, and its code
            // 0 equals the null fallback used elsewhere.
            listaMot.Add(new MotivoTransferenciaEstoque() { Codigo = 0, Nome = "" });
            var dt = Dados.SelectSQL(@"select * from tbMotivoTransferenciaEstoque", "tb");
            foreach (DataRow row in dt.Rows)
            {
                listaMot.Add(new MotivoTransferenciaEstoque()
                {
                    Codigo = Convert.ToInt32(row["cdMotivoTransferenciaEstoque"]),
                    Nome = row["nmMotivoTransferenciaEstoque"].ToString()
                });
            }

            // ArrayAdapter displays each reason through its ToString.
            adapterMotivo = new ArrayAdapter<MotivoTransferenciaEstoque>(this, Android.Resource.Layout.SimpleSpinnerItem, listaMot);
            spnMotivo.Adapter = adapterMotivo;
        }

        #endregion Construtores

        #region Eventos

        /// <summary>
        /// Closes with Canceled, and the items already saved to the local store are not removed
        /// here.
        /// </summary>
        private void BtnSair_Click(object sender, EventArgs e)
        {
            SetResult(Result.Canceled);
            Finish();
        }

        #endregion

        #region Metodos
        private void BtnOk_Click(object sender, EventArgs e)
        {
            BotaoOK();
        }

        /// <summary>
        /// Quantity is validated before the EAN, so with both fields empty the focus goes to the
        /// quantity field.
        /// </summary>
        private async void BotaoOK()
        {
            try
            {
                decimal qtEmb = 0;
                int cdProd;
                string cdEmb;

                decimal QtItem = new decimal();
                if (string.IsNullOrEmpty(editTextQtde.Text))
                { Rotinas.ChamaFocoParaEditText(this, editTextQtde); return; }
                else
                {
                    // Both "." and "," are accepted by turning commas into dots before parsing
                    // with the invariant culture. The valid range is above 0 and below 999999.
                    if (!Decimal.TryParse(editTextQtde.Text.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out QtItem) || QtItem <= 0 || QtItem >= 999999)
                    { await Rotinas.ShowDialog(this, "Quantidade inválida"); Rotinas.ChamaFocoParaEditText(this, editTextQtde); return; }
                }

                long ean = 0;
                // The EAN must parse as a 64-bit integer, so leading zeros are dropped: "0789"
                // becomes 789 in the query.
                if (string.IsNullOrEmpty(editTextEAN.Text))
                { Rotinas.ChamaFocoParaEditText(this, editTextEAN); return; }
                else
                {
                    if (!Int64.TryParse(editTextEAN.Text, out ean))
                    { await Rotinas.ShowDialog(this, "EAN inválido"); Rotinas.ChamaFocoParaEditText(this, editTextEAN); return; }
                }

                // The query returns one row per packaging of the product sold under this EAN for
                // the company. Because of the LEFT JOIN, a product with no packaging still yields
                // one row, with a null qtEmbalagem. All values are placed into the SQL text with
                // string.Format.
                DataTable dtP = Dados.SelectSQL(string.Format(@"SELECT DISTINCT 
            tbProduto.cdProduto 
          , dbo.fnNomeProduto(tbProduto.cdProduto, tbProduto.cdEmpresa) as nmProduto 
          , tbEmbalagemSuperProduto.cdEmbalagem 
          , tbEmbalagemSuperProduto.qtEmbalagem 
          , dbo.fnCustoMedioEstoque({0}, 0, tbProduto.cdProduto, tbProduto.cdEmpresa, {1}) AS vlItem
            FROM            
            tbProduto INNER JOIN tbSuperProduto ON tbProduto.cdSuperProduto = tbSuperProduto.cdSuperProduto AND tbProduto.cdEmpresa = tbSuperProduto.cdEmpresa 
                      INNER JOIN tbProdutoVenda ON tbProduto.cdProduto = tbProdutoVenda.cdProduto AND tbProduto.cdEmpresa = tbProdutoVenda.cdEmpresa 
                      LEFT OUTER JOIN tbEmbalagemSuperProduto ON tbSuperProduto.cdSuperProduto = tbEmbalagemSuperProduto.cdSuperProduto AND tbSuperProduto.cdEmpresa = tbEmbalagemSuperProduto.cdEmpresa 
	  WHERE
	  tbProdutoVenda.cdEmpresa = {2}
	  AND tbProdutoVenda.cdEAN = {3} ", Banco.CdEmpresaFilial, _cdEstoqueTipo, Banco.CdEmpresa, ean),
            "tbProdutoVenda");

                if (dtP.Rows.Count == 0)
                { await Rotinas.ShowDialog(this, "EAN não encontrado"); Rotinas.ChamaFocoParaEditText(this, editTextEAN); return; }

                // Starting qtEmb at -1 forces at least one prompt, unless the parameter has
                // already set it to 1.
                string msg = "Digite a quantidade de itens na caixa.";
                cdEmb = "UN";
                qtEmb = -1;

                if (ColetorTransfEstMotivoObrigaUn)
                { qtEmb = 1; cdEmb = "UN"; }

                // The loop repeats until a positive packaging quantity is accepted. With rows for
                // 1 and 12, typing 12 takes that row's cdEmbalagem. Typing 6 asks to continue: YES
                // gives "CX" because 6 > 1, and NO resets qtEmb to 0 and asks again.
                while (qtEmb <= 0)
                {
                    qtEmb = await Rotinas.PegaNumero(this, msg);
                    // Rows whose qtEmbalagem is null never match, so a product without packaging
                    // always takes the "not registered" path.
                    var embalagem = dtP.AsEnumerable().Where(row => row.Field<decimal?>("qtEmbalagem") == qtEmb);
                    var xEmb = embalagem.FirstOrDefault();
                    if (xEmb == null)
                    {
                        if (await Rotinas.ShowDialog(this, "Embalagem não cadastrada, deseja continuar?", ShowDialogResult.YES, ShowDialogResult.NO) == ShowDialogResult.YES)
                        {
                            cdEmb = qtEmb > 1 ? "CX" : "UN";
                        }
                        else
                        { qtEmb = 0; }
                    }
                    else
                    { cdEmb = xEmb["cdEmbalagem"].ToString(); }
                }

                // Product code and name are taken from the first row, whatever packaging was
                // chosen.
                cdProd = Convert.ToInt32(dtP.Rows[0]["cdProduto"]);

                // An existing line matches only when product, packaging code, packaging quantity
                // and reason code are all equal.
                var itemJaColetado = listaProdutos.FirstOrDefault(p => p.CdProduto == cdProd && p.CdEmbalagem == cdEmb && p.QtEmbalagem == qtEmb && p.CdMotivoTransferenciaEstoque == (motivoSelecionado?.Codigo ?? 0));
                if (itemJaColetado == null)
                {
                    itemJaColetado = new ProdutoTransferenciaEstoque()
                    {
                        EAN = ean,
                        CdProduto = cdProd,
                        NmProduto = dtP.Rows[0]["nmProduto"].ToString(),
                        QtItem = QtItem,
                        QtVolumes = Math.Max(1, Convert.ToInt32(QtItem)),
                        QtEmbalagem = qtEmb,
                        CdEmbalagem = cdEmb,
                        VlItem = Convert.ToDecimal(Rotinas.NZ(dtP.Rows[0]["vlItem"], 0)) * qtEmb
                    };
                    itemJaColetado.CdMotivoTransferenciaEstoque = motivoSelecionado?.Codigo ?? 0;
                    itemJaColetado.NmMotivoTransferenciaEstoque = motivoSelecionado?.Nome ?? "";
                    listaProdutos.Add(itemJaColetado);
                }
                else
                {
                    // Both answers keep the existing line's packaging and VlItem, and change only
                    // quantity and volumes.
                    var resposta = await Rotinas.ShowDialog(this, "Produto/Emb já coletado com o mesmo motivo, deseja somar ? \nYES = Soma \nNO = Substitui", ShowDialogResult.YES, ShowDialogResult.NO);
                    if (resposta == ShowDialogResult.YES)
                    {
                        itemJaColetado.QtItem += QtItem;
                        // The sum and replace paths count volumes as a new item does, at least 1,
                        // so a fractional quantity below 0.5 still adds or sets one volume.
                        itemJaColetado.QtVolumes += Math.Max(1, Convert.ToInt32(QtItem));
                    }
                    else
                    {
                        itemJaColetado.QtItem = QtItem;
                        itemJaColetado.QtVolumes = Math.Max(1, Convert.ToInt32(QtItem));
                    }
                }

                // The save is async void and not awaited, so the fields are reset and focus
                // returns to the EAN before the save completes.
                AtualizaProdutoBD(itemJaColetado);

                editTextQtde.Text = "1";
                Rotinas.ChamaFocoParaEditText(this, editTextEAN, true);
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        /// <summary>
        /// After the insert or update, the view is rebuilt from listaProdutos, not reread from the
        /// store.
        /// </summary>
        private async void AtualizaProdutoBD(ProdutoTransferenciaEstoque p)
        {
            try
            {
                await dbProd.InsertOrUpdateItemAsync(p);
                PreencheListView(false);
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message);
            }
        }

        /// <summary>
        /// Only the first call reads the local store; later calls just rebind the current in-memory
        /// list.
        /// </summary>
        private async void PreencheListView(bool primeiraVez)
        {
            if (primeiraVez)
            {
                var db = new AcessoDados<ProdutoTransferenciaEstoque>();
                listaProdutos = (await db.GetItemsAsync()).ToList();

                var dbObjSalvarDB = new AcessoDados<ObjetoParaSalvarDB>();
                var objetosSalvos = await dbObjSalvarDB.GetItemsAsync();
                var estoqueTipoSalvo = objetosSalvos.FirstOrDefault(p => p.Chave == "cdEstoqueTipo");
                try
                {
                    // A missing entry yields 0, and a non-numeric value throws, which is
                    // swallowed, leaving the earlier value of _cdEstoqueTipo.
                    _cdEstoqueTipo = Convert.ToInt32(estoqueTipoSalvo?.Valor ?? "0");
                }
                catch { };
            }

            // A new adapter is created on each call, which is how added, merged or removed items
            // appear on screen.
            adapterProdutos = new ArrayAdapter<ProdutoTransferenciaEstoque>(this, Android.Resource.Layout.SimpleListItem1, listaProdutos);
            listViewProdutos.Adapter = adapterProdutos;
        }

        private void BtnFinaliza_Click(object sender, EventArgs e)
        {
            // Closes with Ok; the collected items are not cleared here.
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// Scanning happens only while the EAN field has focus and iniciarLeitor is true. The read
        /// text replaces the field and is submitted at once, and a null read becomes an empty
        /// field, which BotaoOK answers by refocusing the EAN.
        /// </summary>
        protected override async void LerCodigosDeBarras(bool iniciarLeitor)
        {
            try
            {
                if (editTextEAN.IsFocused)
                {
                    if (iniciarLeitor)
                    {
                        string leitura = await Rotinas.Scanner();
                        editTextEAN.Text = Rotinas.NZ(leitura, string.Empty).ToString();
                        BotaoOK();
                    }
                }
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, "Não foi possivel ler o Código de Barras\n" + ex.Message);
            }
        }
        #endregion

        #region Outros Eventos

        private void EditTextEAN_KeyPress(object sender, View.KeyEventArgs e)
        {
            // Enter submits the code once, on key down. Other keys are left unhandled so the field
            // still receives typing.
            if (e.KeyCode == Keycode.Enter && e.Event.Action == Android.Views.KeyEventActions.Down)
            { BotaoOK(); }
            else
            { e.Handled = false; }
        }

        #endregion Outros Eventos
    }
}
