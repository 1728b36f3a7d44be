/*
 * Runs a three-step entry screen that adds entry UMAs to a production lot received from the
 * previous screen. Each scan or OK press goes through BotaoOK, which reads the UMA, then the
 * product EAN, then a quantity, and picks the step by which of the three fields is enabled. A
 * ProducaoLoteUmaItem is filled field by field across the steps and is appended to
 * lote.UmasEntrada once the quantity is accepted, after which the list view is rebuilt. Finalizing
 * saves the lot, updating it when it already has a code and inserting it otherwise. Cancel walks
 * back one step at a time before leaving for the exit-UMA screen, and the lot travels between
 * screens through Global.ObjsIntent under the key "lote".
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.Dal;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "UMAs de Entrada", Icon = "@drawable/LogoComercial")]
    public class ProducaoPorLoteUmaEntrada : BaseActivity
    {
        private Button btnOk;
        private Button btnCancela;
        private Button btnFinaliza;
        private TextView textViewOperador;
        private TextView textViewVersao;
        private ListView listViewProdutos;
        private TextView textViewTitulo;
        private EditText editTextUMA;
        private EditText editTextEAN;
        private EditText editTextQtde;
        /// <summary>
        /// Item under construction: BotaoOK sets its UMA in the first step and its product,
        /// packaging and quantities in the later ones. It is replaced by a fresh instance each time
        /// it is added to the lot.
        /// </summary>
        private ProducaoLoteUmaItem itemAtual = new ProducaoLoteUmaItem();
        private ArrayAdapter<ProducaoLoteUmaItem> adapter;

        /// <summary>
        /// Scale-label settings used to split 13-digit labels that start with 2. These initializers
        /// match the fallbacks in BuscaParametros and are overwritten in OnCreate.
        /// </summary>
        public bool balancaPreco = true;
        public int balancaTamanhoCodigo = 4;
        public int balancaDecimaisPeso = 3;
        /// <summary>
        /// Lot being edited, read from Global.ObjsIntent in OnCreate; its UmasEntrada list backs
        /// the list view.
        /// </summary>
        private ProducaoLoteUma lote;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.producaoPorLoteUmaEntrada);

            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            textViewVersao.Text += Rotinas.VersaoColetor;

            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);

            btnCancela = FindViewById<Button>(Resource.Id.btnCancela);
            btnCancela.Click += BtnCancela_Click;

            btnOk = FindViewById<Button>(Resource.Id.btnOk);
            btnOk.Click += BtnOk_Click;

            btnFinaliza = FindViewById<Button>(Resource.Id.btnNovo);
            btnFinaliza.Click += BtnFinaliza_Click;
            btnFinaliza.Text = "Finalizar";

            editTextUMA = FindViewById<EditText>(Resource.Id.editTextParametro1);
            editTextEAN = FindViewById<EditText>(Resource.Id.editTextParametro2);
            editTextQtde = FindViewById<EditText>(Resource.Id.editTextParametro3);

            listViewProdutos = FindViewById<ListView>(Resource.Id.listViewProdutos);
            listViewProdutos.ItemLongClick += ListViewProdutos_ItemLongClick;

            textViewTitulo = FindViewById<TextView>(Resource.Id.textViewTitulo);
            // Reads the lot stored under "lote", whether by the calling screen or by
            // OnSaveInstanceState when the activity is recreated.
            lote = (ProducaoLoteUma)Rotinas.Get_IntentGlobal("lote");
            textViewTitulo.Text = "Lote: " + lote?.NmWmsCargaUmaProducaoLote;

            // Loads the scale settings before any scan, because the EAN step needs them to decode
            // weighted labels.
            BuscaParametros(out balancaPreco, out balancaTamanhoCodigo, out balancaDecimaisPeso);

            PreencheListView();

            List<EditText> edits = new List<EditText>();
            edits.Add(editTextUMA);
            edits.Add(editTextEAN);
            edits.Add(editTextQtde);

            ConfiguraListaEditText(edits);

            // Starts at the UMA step; the enabled field decides which branch BotaoOK takes.
            SelecionaEditText(this, editTextUMA);
        }

        /// <summary>
        /// Each of the three parameters has its own try block, so a failure reading one falls back
        /// to its own default (true, 4, 3) without resetting the others. BalancaPreco is true when
        /// the value equals "SIM" ignoring case, and "SIM" is also passed to NZ as the fallback.
        /// </summary>
        internal static void BuscaParametros(out bool balancaPreco, out int balancaTamanhoCodigo, out int balancaDecimaisPeso)
        {
            try
            {

                balancaPreco = string.Compare(Rotinas.NZ(Rotinas.GetParametro("BalancaPreco", Banco.CdEmpresa, Banco.CdEmpresaFilial), "SIM").ToString(), "SIM", true) == 0;
            }
            catch (Exception)
            {
                balancaPreco = true;
            }
            try
            {

                balancaTamanhoCodigo = Convert.ToInt32(Rotinas.NZ(Rotinas.GetParametro("BalancaTamanhoCodigo", Banco.CdEmpresa, Banco.CdEmpresaFilial), 4));
            }
            catch (Exception)
            {
                balancaTamanhoCodigo = 4;
            }

            try
            {

                balancaDecimaisPeso = Convert.ToInt32(Rotinas.NZ(Rotinas.GetParametro("BalancaDecimaisPeso", Banco.CdEmpresa, Banco.CdEmpresaFilial), 3));
            }
            catch (Exception)
            {
                balancaDecimaisPeso = 3;
            }
        }

        /// <summary>
        /// Asks for confirmation, then removes the long-pressed item from the lot and rebuilds the
        /// adapter so that list positions match the lot again.
        /// </summary>
        private async void ListViewProdutos_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            try
            {
                var item = adapter.GetItem(e.Position);
                if (item != null &&
                    await Rotinas.ShowDialog(this, "Confirma exclusão do item?", ShowDialogResult.YES, ShowDialogResult.NO, "Coletor") == ShowDialogResult.YES)
                {
                    lote.UmasEntrada.Remove(item);
                    PreencheListView();
                }
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        protected override async void OnSaveInstanceState(Bundle outState)
        {
            try
            {
                // Replaces the whole global map with just the lot, so that OnCreate can read it
                // back under "lote" when the activity is recreated.
                Global.ObjsIntent = new Dictionary<string, object>
                {
                    {"lote", lote },
                };
                base.OnSaveInstanceState(outState);
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// A scanned code goes into the UMA field when that field is enabled, and into the EAN
        /// field otherwise. BotaoOK then runs whenever nothing throws, including when no scan was
        /// started or the quantity step is active, so the current field is submitted.
        /// </summary>
        protected override async void LerCodigosDeBarras(bool iniciarLeitor)
        {
            try
            {
                if (editTextUMA.Enabled || editTextEAN.Enabled)
                {
                    if (iniciarLeitor)
                    {
                        var codigo = Rotinas.NZ(await Rotinas.Scanner(), string.Empty).ToString();
                        if (editTextUMA.Enabled)
                        {
                            editTextUMA.Text = codigo;
                        }
                        else
                        {
                            editTextEAN.Text = codigo;
                        }
                    }
                }
                BotaoOK();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, "Não foi possivel ler o Código de Barras\n" + ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        private async void BtnFinaliza_Click(object sender, EventArgs e)
        {
            try
            {
                // A positive code means the lot already exists, so it is updated and its lock is
                // released; otherwise it is inserted. The dialog then shows
                // lote.CdWmsCargaUmaProducaoLote. If Modifica throws, the unlock is skipped and
                // the screen stays open showing the error.
                if (lote.CdWmsCargaUmaProducaoLote > 0)
                {
                    lote.Modifica();
                    Rotinas.UnlockChave(lote.cdLock, lote.iDocChave);
                }
                else
                {
                    lote.Adiciona();
                }

                await Rotinas.ShowDialog(this, $"Lote {lote.CdWmsCargaUmaProducaoLote} salvo com sucesso!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");

                // Returns to the lot screen only after the save succeeded, because the catch below
                // keeps this activity open.
                StartActivity(typeof(ProducaoPorLoteUma));

                this.Finish();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, "Não foi possível salvar. Erro: " + ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                return;
            }
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            BotaoOK();
        }

        /// <summary>
        /// Steps back one stage. From the quantity step it returns to EAN and keeps the UMA; from
        /// EAN it returns to UMA and clears the UMA too. From the UMA step it leaves for
        /// ProducaoPorLoteUmaSaida and hands it the lot through Global.ObjsIntent.
        /// </summary>
        private void BtnCancela_Click(object sender, EventArgs e)
        {
            if (editTextQtde.Enabled)
            {
                LimpaItemAtual(false);
                SelecionaEditText(this, editTextEAN);
            }
            else if (editTextEAN.Enabled)
            {
                LimpaItemAtual(true);
                SelecionaEditText(this, editTextUMA);
            }
            else
            {
                Global.ObjsIntent = new Dictionary<string, object>
                {
                    {"lote", lote },
                };
                StartActivity(typeof(ProducaoPorLoteUmaSaida));

                Finish();
            }
        }

        /// <summary>
        /// Resets the product, packaging and quantity fields of itemAtual. The UMA is kept unless
        /// limpaUma is true, so stepping back from quantity to EAN does not lose the scanned UMA.
        /// Fracionado is left as is, and the EAN step sets it again.
        /// </summary>
        private void LimpaItemAtual(bool limpaUma)
        {
            itemAtual.QtVolumes = 0;
            itemAtual.QtItem = 0;
            itemAtual.CdProduto = 0;
            itemAtual.Produto = "";
            itemAtual.CdEmbalagem = "";
            itemAtual.QtEmbalagem = 0;
            itemAtual.Embalagem = "";
            if (limpaUma)
            {
                itemAtual.CdWmsCargaUma = 0;
            }
        }

        private void PreencheListView()
        {
            // A new adapter over lote.UmasEntrada is built on every change, and SimpleListItem1
            // shows each item's ToString text.
            adapter = new ArrayAdapter<ProducaoLoteUmaItem>(this, Android.Resource.Layout.SimpleListItem1, lote.UmasEntrada);
            listViewProdutos.Adapter = adapter;
        }

        /// <summary>
        /// Handles the step whose field is enabled, checking UMA first, then EAN, then quantity.
        /// Every rejection shows a message and reselects the same field so the user can retry, and
        /// each success selects the next field.
        /// </summary>
        private async void BotaoOK()
        {
            try
            {
                if (editTextUMA.Enabled)
                {
                    if (string.IsNullOrEmpty(editTextUMA.Text))
                    {
                        SelecionaEditText(this, editTextUMA);
                        return;
                    }

                    // Converts the typed or scanned text with the UMA mask; a result of zero or
                    // less is rejected as an invalid UMA.
                    long uma = Rotinas.ConverteCodigo12(editTextUMA.Text, Rotinas.MascaraCodigo12.UMA);
                    if (uma <= 0)
                    {
                        await Rotinas.ShowDialog(this, "UMA inválida.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        SelecionaEditText(this, editTextUMA);
                        return;
                    }
                    // Rejects a UMA that is already in this lot's entry list, so each UMA appears
                    // only once.
                    foreach (var item in lote.UmasEntrada)
                    {
                        if (uma == item.CdWmsCargaUma)
                        {
                            await Rotinas.ShowDialog(this, "UMA já informada.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                            SelecionaEditText(this, editTextUMA);
                            return;
                        }
                    }

                    // The UMA must exist in the current branch and must have no product yet; a
                    // non-null cdProduto is reported as a UMA that is not empty.
                    var dtUma = Dados.SelectSQL($"select *, dbo.fnNomeProduto(cdProduto, cdEmpresaProduto) as Produto, dbo.fnNomeEmbalagem(cdEmbalagem, qtEmbalagem) as Emb from tbWmsCargaUma where cdPessoaFilial={Banco.CdEmpresaFilial} and cdWmsCargaUma={uma}", "tb");
                    if (dtUma.Rows.Count > 0)
                    {
                        if (dtUma.Rows[0]["cdProduto"] != DBNull.Value)
                        {
                            await Rotinas.ShowDialog(this, "UMA não está vazia.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                            SelecionaEditText(this, editTextUMA);
                            return;
                        }
                    }
                    else
                    {
                        await Rotinas.ShowDialog(this, "UMA não encontrada.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        SelecionaEditText(this, editTextUMA);
                        return;
                    }

                    itemAtual.CdWmsCargaUma = uma;
                    SelecionaEditText(this, editTextEAN);
                }
                else if (editTextEAN.Enabled)
                {
                    // Parsing to long drops leading zeros, so the 13-digit test below applies to
                    // the numeric value: a scanned "0789…" has only 12 digits after parsing.
                    if (!long.TryParse(editTextEAN.Text, out long _ean))
                    {
                        await Rotinas.ShowDialog(this, "EAN inválido.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        SelecionaEditText(this, editTextEAN);
                        return;
                    }
                    decimal pesoEncontrado = 0;
                    var dsEAN = _ean.ToString();
                    // A 13-digit code starting with 2 is treated as a scale label. The product EAN
                    // is extracted with balancaTamanhoCodigo and shown in the field, and the
                    // weight is read from the same label. Any error while reading the weight
                    // leaves it at 0, so the code then goes through the quantity prompt like a
                    // plain EAN.
                    if (dsEAN.Length == 13 && dsEAN.Substring(0, 1) == "2")
                    {
                        _ean = Rotinas.ExtraiEanDaEtiqueta(dsEAN, balancaTamanhoCodigo);
                        editTextEAN.Text = _ean.ToString();
                        try
                        {
                            pesoEncontrado = await Rotinas.ExtraiPesoDaEtiqueta(this, dsEAN, balancaTamanhoCodigo, balancaPreco, balancaDecimaisPeso, false, false);
                        }
                        catch 
                        {
                            pesoEncontrado = 0;
                        }
                    }

                    // Returns one row per packaging of the product with this EAN in the current
                    // company. The left join leaves the packaging columns null when there are no
                    // packaging rows.
                    string sql = $@"
                    SELECT DISTINCT 
	                    tbProduto.cdProduto
                        , tbProdutoVenda.qtVenda
	                    , dbo.fnNomeProduto(tbProduto.cdProduto, tbProduto.cdEmpresa) as nmProduto
	                    , tbEmbalagemSuperProduto.cdEmbalagem
	                    , tbEmbalagemSuperProduto.qtEmbalagem
	                    , dbo.fnNomeEmbalagem(tbEmbalagemSuperProduto.cdEmbalagem, tbEmbalagemSuperProduto.qtEmbalagem) as Embalagem 
                        , tbSuperProduto.inFracionado
                    FROM 
	                    tbProduto 
	                    INNER JOIN tbSuperProduto 
		                    ON tbProduto.cdSuperProduto = tbSuperProduto.cdSuperProduto 
		                    AND tbProduto.cdEmpresa = tbSuperProduto.cdEmpresa 
	                    INNER JOIN tbProdutoVenda 
		                    ON tbProduto.cdProduto = tbProdutoVenda.cdProduto 
		                    AND tbProduto.cdEmpresa = tbProdutoVenda.cdEmpresa 
	                    LEFT OUTER JOIN tbEmbalagemSuperProduto 
		                    ON tbSuperProduto.cdSuperProduto = tbEmbalagemSuperProduto.cdSuperProduto 
		                    AND tbSuperProduto.cdEmpresa = tbEmbalagemSuperProduto.cdEmpresa 
		                    /*AND tbProdutoVenda.qtVenda = tbEmbalagemSuperProduto.qtEmbalagem*/
                    WHERE 
	                    tbProdutoVenda.cdEmpresa = {Banco.CdEmpresa} 
	                    AND tbProdutoVenda.cdEAN = {_ean} 
                    ";
                    DataTable dtb = Dados.SelectSQL(sql, "tbProdutoVenda");
                    if (dtb.Rows.Count == 0)
                    {
                        await Rotinas.ShowDialog(this, "EAN não encontrado.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        SelecionaEditText(this, editTextEAN);
                        return;
                    }
                    string nmEmb = "UN";
                    string cdEmb = "UN";
                    // qtVenda, or 1 when it is null, is the number of units per package. When it
                    // is 1 and the label gave no weight, the user types the count per box, with 1
                    // as the default.
                    decimal qtEmb = Convert.ToDecimal(Rotinas.NZ(dtb.Rows[0]["qtVenda"], 1));
                    if (qtEmb == 1 && pesoEncontrado==0)
                    {
                        qtEmb = await Rotinas.PegaNumero(this, "Digite a quantidade de itens na caixa.", false, "Coletor", "1", false);
                    }
                    // Formats with a dot as the decimal separator so the DataTable filter parses
                    // it on any device culture: 1.5 gives "qtEmbalagem = 1.5" and not "1,5".
                    string qtEmbTemp = qtEmb.ToString(CultureInfo.InvariantCulture);
                    DataRow[] embs = dtb.Select("qtEmbalagem = " + qtEmbTemp);
                    // With no matching packaging, the user may continue with a generated one:
                    // qtEmb 6 gives code CX and name CX-06, while qtEmb 1 gives UN. Declining
                    // returns to the EAN field.
                    if (embs.Length == 0)
                    {
                        var result = await Rotinas.ShowDialog(this, "Embalagem não cadastrada, deseja continuar?", ShowDialogResult.YES, ShowDialogResult.NO, "Coletor");
                        if (result == ShowDialogResult.YES)
                        {
                            cdEmb = qtEmb > 1 ? "CX" : "UN";
                            nmEmb = qtEmb > 1 ? $"CX-{qtEmb:00}" : "UN";
                        }
                        else
                        {
                            SelecionaEditText(this, editTextEAN);
                            return;
                        }
                    }
                    else
                    {
                        cdEmb = embs[0]["cdEmbalagem"].ToString();
                        nmEmb = embs[0]["Embalagem"].ToString();
                    }

                    // Product data is taken from the first row, while the packaging came from the
                    // filtered rows above.
                    itemAtual.Fracionado = Convert.ToBoolean(Rotinas.NZ(dtb.Rows[0]["inFracionado"], false));
                    itemAtual.CdProduto = Convert.ToInt32(dtb.Rows[0]["cdProduto"]);
                    itemAtual.Produto = dtb.Rows[0]["nmProduto"].ToString();
                    itemAtual.Embalagem = nmEmb;
                    itemAtual.CdEmbalagem = cdEmb;
                    itemAtual.QtEmbalagem = qtEmb;

                    SelecionaEditText(this, editTextQtde);
                    // With a weight from the label, the weight is written as the quantity with up
                    // to six decimals (2.345 stays 2.345, 2.000 becomes 2). BotaoOK is then
                    // re-entered so that, with the quantity field now selected, the weight is
                    // submitted without typing.
                    if (pesoEncontrado> 0)
                    {
                        editTextQtde.Text = $"{pesoEncontrado:0.######}";
                        BotaoOK();
                    }
                }
                else if (editTextQtde.Enabled)
                {
                    if (string.IsNullOrEmpty(editTextQtde.Text))
                    {
                        SelecionaEditText(this, editTextQtde);
                        return;
                    }
                    // Swaps ',' for '.' before an invariant parse, so "1.5" and "1,5" both read as
                    // one and a half whatever the device culture. Quantities must fall strictly
                    // between 0 and 999999.
                    bool ok = decimal.TryParse(editTextQtde.Text.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal _qtde);
                    if (!ok || _qtde <= 0 || _qtde >= 999999)
                    {
                        await Rotinas.ShowDialog(this, "Quantidade inválida", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        SelecionaEditText(this, editTextQtde);
                        return;
                    }

                    itemAtual.QtItem = _qtde;
                    // A fractional product counts as one volume whatever the quantity. Otherwise
                    // the volumes equal the quantity rounded by Convert.ToInt32, which rounds
                    // halves to even: 2.5 gives 2 and 3.5 gives 4.
                    if (itemAtual.Fracionado)
                    {
                        itemAtual.QtVolumes = 1;
                    }
                    else
                    {
                        itemAtual.QtVolumes = Convert.ToInt32(_qtde);
                    }

                    AdicionaItemAtualNaLista();

                    SelecionaEditText(this, editTextUMA);
                }
            }
            catch (Exception exc)
            {
                await Rotinas.ShowDialog(this, exc.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// Stores the current item in the lot, then replaces itemAtual with a new instance. Without
        /// the replacement, LimpaItemAtual or the next entry would change the item already in the
        /// list.
        /// </summary>
        private void AdicionaItemAtualNaLista()
        {
            lote.UmasEntrada.Add(itemAtual);
            PreencheListView();

            itemAtual = new ProducaoLoteUmaItem();
        }
    }
}
