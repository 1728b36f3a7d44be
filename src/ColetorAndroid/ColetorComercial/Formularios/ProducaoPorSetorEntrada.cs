/*
 * Runs the screen where the operator enters the finished product of a sector production request
 * and its quantity, then saves the whole request. OnCreate reads the sector, the request with its
 * ingredients and the scale-label settings through Get_IntentGlobal. BotaoOk then works in two
 * steps, choosing the step by which field is enabled: the EAN step checks the product and asks its
 * packaging through PegaEmbalagem, and the quantity step may compare weights before saving inside
 * a transaction. Cancel and OnSaveInstanceState put the same keyed state into Global.ObjsIntent,
 * so ProducaoPorSetorSaida or a recreated screen can read it back.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.Dal;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
using static ColetorAndroid.Util.Rotinas;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Produto Produzido", Icon = "@drawable/LogoComercial")]
    public class ProducaoPorSetorEntrada : BaseActivity
    {
        #region Atributos

        /// <summary>
        /// Passed to ExtraiPesoDaEtiqueta when a scale label is read; OnCreate overwrites it from
        /// the "balancaPreco" intent value, defaulting to true.
        /// </summary>
        public bool balancaPreco = true;
        /// <summary>
        /// Number of code digits given to both label extraction helpers; comes from
        /// "balancaTamanhoCodigo", default 4.
        /// </summary>
        public int balancaTamanhoCodigo = 4;
        /// <summary>
        /// Decimal places used when reading a weight from a scale label; comes from
        /// "balancaDecimaisPeso", default 3.
        /// </summary>
        public int balancaDecimaisPeso = 3;
        /// <summary>
        /// Branch type from "cdFilialTipo"; "L" makes PegaEmbalagem use a single unit without
        /// asking the operator.
        /// </summary>
        private string cdFilialTipo = "L";

        Button btnOk;
        Button btnCancela;
        Button btnFinaliza;
        TextView textViewOperador;
        TextView textViewVersao;
        TextView textViewSetor;
        TextView textViewItem;
        EditText editTextQtde;
        EditText editTextEAN;

        /// <summary>
        /// Sector chosen earlier; when null or its code is 0 or less, the EAN step skips the sector
        /// check.
        /// </summary>
        SetorProducao setor;
        /// <summary>
        /// The request being built. It carries the ingredients read from the previous screen, and
        /// this screen fills its ItemProduzido before Adiciona saves it.
        /// </summary>
        SetorProducaoSolicitacao solicitacao;

        #endregion

        #region Eventos da Activity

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
            btnOk.Click += BtnOk_Click;

            btnFinaliza = FindViewById<Button>(Resource.Id.btnFinaliza);
            // The finish button is never wired here; saving happens at the end of the quantity
            // step instead.
            btnFinaliza.Visibility = ViewStates.Invisible;

            textViewSetor = FindViewById<TextView>(Resource.Id.textViewSetor);
            textViewItem = FindViewById<TextView>(Resource.Id.textViewItem);

            editTextQtde = FindViewById<EditText>(Resource.Id.editTextQtde);
            editTextEAN = FindViewById<EditText>(Resource.Id.editTextEAN);

            // Both objects are cast directly, so a missing key yields null rather than an
            // exception at this point.
            setor = (SetorProducao)Get_IntentGlobal("setor", null);
            solicitacao = (SetorProducaoSolicitacao)Get_IntentGlobal("solicitacao", null);
            cdFilialTipo = (Get_IntentGlobal("cdFilialTipo", "L")).ToString();
            balancaPreco = (bool)Get_IntentGlobal("balancaPreco", true);
            balancaTamanhoCodigo = (int)Get_IntentGlobal("balancaTamanhoCodigo", 4);
            balancaDecimaisPeso = (int)Get_IntentGlobal("balancaDecimaisPeso", 3);

            // Registers the two input fields in scan order: EAN first, then quantity.
            List<EditText> editTexts = new List<EditText>();
            editTexts.Add(editTextEAN);
            editTexts.Add(editTextQtde);
            ConfiguraListaEditText(editTexts);

            // Starts in the EAN step; BotaoOk tells the steps apart by which field is enabled.
            SelecionaEditText(this, editTextEAN);
        }

        #endregion

        #region Eventos dos Controles

        private void BtnOk_Click(object sender, EventArgs e)
        {
            BotaoOk();
        }

        /// <summary>
        /// Called by the OK button, by barcode reads and by itself after a scale weight is filled
        /// in. The outer catch turns any exception into an error dialog, including a null request
        /// when a step dereferences it.
        /// </summary>
        private async void BotaoOk()
        {
            try
            {
                // EAN step. Each failed check shows a message and reselects the EAN field, so the
                // operator stays in this step.
                if (editTextEAN.Enabled)
                {
                    int cdProduto;

                    // Clears the previous product first, so a rejected EAN never leaves an old
                    // item on the request.
                    LimpaDadosProduto();

                    if (string.IsNullOrEmpty(editTextEAN.Text)) { SelecionaEditText(this, editTextEAN); return; }

                    // Parsing as Int64 drops leading zeros. For example, "0789" becomes 789, which
                    // changes the length tested below.
                    if (!Int64.TryParse(editTextEAN.Text, out Int64 ean))
                    {
                        await ShowDialog(this, "EAN inválido.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        SelecionaEditText(this, editTextEAN);
                    }
                    else
                    {
                        decimal peso = 0;
                        string tmpEAN = ean.ToString();
                        // Only a 13-digit value starting with "2" counts as a scale label. The EAN
                        // field is then replaced with the code taken from the label.
                        if ((tmpEAN.Length == 13) &&
                            (tmpEAN.Substring(0, 1) == "2"))
                        {
                            ean = ExtraiEanDaEtiqueta(tmpEAN, balancaTamanhoCodigo);
                            editTextEAN.Text = ean.ToString();

                            // Tenta extrair o peso da etiqueta.
                            try
                            {
                                // A failure while reading the weight is not fatal; the weight
                                // stays 0 and the operator types the quantity instead.
                                peso = await ExtraiPesoDaEtiqueta(this, tmpEAN, balancaTamanhoCodigo, balancaPreco, balancaDecimaisPeso, false, false);
                            }
                            catch
                            {
                                peso = 0;
                            }
                        }

                        // Returns one row per packaging of the product, or no rows when the EAN is
                        // unknown.
                        DataTable cDataTable = ConsultaProdutoPorEan(ean);
                        if (cDataTable.Rows.Count == 0)
                        {
                            await ShowDialog(this, "EAN não encontrado.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                            SelecionaEditText(this, editTextEAN);
                        }
                        else
                        {
                            // A null sector becomes 0. Sector -1 on the product means it is
                            // accepted in any sector.
                            int cdSetorProducaoEan = Convert.ToInt32(NZ(cDataTable.Rows[0]["cdSetorProducao"], 0));
                            // Example: with screen sector 5, a product in sector 3 or 0 is
                            // rejected, and a product in 5 or -1 passes. A product whose
                            // final-product flag is null is then treated as false and rejected
                            // below.
                            if ((cdSetorProducaoEan != -1) && ((setor?.CdSetorProducao ?? 0) > 0) && (setor.CdSetorProducao != cdSetorProducaoEan))
                            {
                                await ShowDialog(this, "Produto não pertence ao setor.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                                SelecionaEditText(this, editTextEAN);
                            }
                            else if (!Convert.ToBoolean(NZ(cDataTable.Rows[0]["inSetorProducaoProdutoFinal"], false)))
                            {
                                await ShowDialog(this, "Este produto não pode ser produzido.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                                SelecionaEditText(this, editTextEAN);
                            }
                            else
                            {
                                // Product fields come from the first row; every row describes the
                                // same product and differs only in packaging.
                                cdProduto = Convert.ToInt32(cDataTable.Rows[0]["cdProduto"]);

                                // Verifica se o produto é um ingrediente
                                if (solicitacao?.Ingredientes.FirstOrDefault(p => p.CdProduto == cdProduto) != null)
                                {
                                    await ShowDialog(this, "O produto produzido não pode ser um dos ingredientes.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                                    SelecionaEditText(this, editTextEAN);
                                }
                                else
                                {
                                    // May show further prompts for the packaging quantity before
                                    // returning the item, whose quantity is still unset.
                                    solicitacao.ItemProduzido = await PegaEmbalagem(this, cDataTable, cdFilialTipo);

                                    textViewItem.Text = $"{solicitacao.ItemProduzido.NmProduto}" +
                                        $"\nEmbalagem: {solicitacao.ItemProduzido.Embalagem}";

                                    SelecionaEditText(this, editTextQtde);

                                    // With a weight from the label, the weight is put in as the
                                    // quantity and BotaoOk runs again, relying on the quantity
                                    // field now being the enabled one. The weight is written with
                                    // the current culture, and the quantity parser accepts either
                                    // decimal separator.
                                    if (peso > 0)
                                    {
                                        editTextQtde.Text = peso.ToString();
                                        BotaoOk();
                                    }
                                }
                            }
                        }
                    }
                }
                else if (editTextQtde.Enabled)
                {
                    decimal qtItem;

                    // Resets the quantity first, so a rejected value never stays on the item.
                    if (solicitacao.ItemProduzido != null) { solicitacao.ItemProduzido.QtItem = 0; }
                    // An empty field keeps the operator in the quantity step without a message.
                    if (string.IsNullOrEmpty(editTextQtde.Text)) { SelecionaEditText(this, editTextQtde); return; }

                    // Commas become dots before parsing with the invariant culture, so both
                    // separators are accepted. Only values strictly between 0 and 999999 pass.
                    if (!Decimal.TryParse(editTextQtde.Text.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out qtItem) || qtItem <= 0 || qtItem >= 999999)
                    {
                        await ShowDialog(this, "Quantidade inválida", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        SelecionaEditText(this, editTextQtde);
                    }
                    else if (setor?.InSoProduzMenorOuIgual ?? false)
                    {
                        // Only sectors with InSoProduzMenorOuIgual set check weights. The produced
                        // weight is the quantity times the grams of one packaging of the item.
                        decimal prod = qtItem * PegaPesoProdutoEmGramas(Banco.CdEmpresa, solicitacao.ItemProduzido.CdProduto, solicitacao.ItemProduzido.CdEmbalagem, solicitacao.ItemProduzido.QtEmbalagem);

                        // Zero also covers a failed weight lookup, because PegaPesoProdutoEmGramas
                        // returns 0 on any error.
                        if (prod <= 0)
                        {
                            await ShowDialog(this, "O produto produzido não possui dados de Peso.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                            SelecionaEditText(this, editTextQtde);
                        }
                        else
                        {
                            decimal totIng = 0;

                            // Sums the ingredient weight in grams, stopping at the first
                            // ingredient that has no weight.
                            foreach (var ingrediente in solicitacao.Ingredientes)
                            {
                                decimal pesoIng = PegaPesoProdutoEmGramas(Banco.CdEmpresa, ingrediente.CdProduto,
                                    ingrediente.CdEmbalagem, ingrediente.QtEmbalagem);

                                if (pesoIng <= 0)
                                {
                                    await ShowDialog(this, ingrediente.NmProduto + " - não possui dados de Peso.", ShowDialogResult.OK,
                                        ShowDialogResult.NONE, "Coletor");
                                    SelecionaEditText(this, editTextQtde);
                                    return;
                                }

                                // Example: 3 units of an ingredient weighing 300 g add 900 g.
                                totIng += ingrediente.QtItem * pesoIng;
                            }

                            // Example: 2 units of a 500 g product give 1000 g. Against 900 g of
                            // ingredients this is refused, and the message shows 1 KG against 0.9
                            // KG.
                            if (prod > totIng)
                            {
                                await ShowDialog(this,
                                    $"Não é possível produzir quantidade maior ({(prod / 1000):###,###,##0.###} " +
                                    $"KG) que a soma dos ingredientes ({(totIng / 1000):###,###,##0.###} KG) nesse setor.",
                                    ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                                SelecionaEditText(this, editTextQtde);
                            }
                            else
                            {
                                // The quantity is stored only after all checks pass, so it is part
                                // of the confirmation text and of what Adiciona saves.
                                solicitacao.ItemProduzido.QtItem = qtItem;

                                bool grvOk = false;
                                string msg =
                                    $"Confirma a gravação dos dados?\n\n" +
                                    $"Produto Produzido: {solicitacao.ItemProduzido.NmProduto}\n" +
                                    $"Emb: {solicitacao.ItemProduzido.Embalagem} - Qtde: {solicitacao.ItemProduzido.QtItem}\n" +
                                    $"\nIngredientes: {solicitacao.Ingredientes.Count}";

                                // The loop repeats only after a failed save. Answering NO leaves
                                // the loop with nothing saved, and the operator stays in the
                                // quantity step.
                                while (!grvOk)
                                {
                                    ShowDialogResult sim = await ShowDialog(this, msg, ShowDialogResult.YES, ShowDialogResult.NO, "Coletor");
                                    if (sim == ShowDialogResult.YES)
                                    {
                                        // Adiciona runs inside a transaction, so a failure rolls
                                        // back everything it wrote before the operator is asked to
                                        // retry.
                                        Dados.TransSQL();
                                        try
                                        {
                                            solicitacao.Adiciona();
                                            Dados.CommitSQL();

                                            grvOk = true;
                                        }
                                        catch
                                        {
                                            // After a rollback, the next prompt becomes a retry
                                            // question instead of the summary.
                                            Dados.RollBackSQL();

                                            grvOk = false;
                                            msg = "Ocorreu um erro ao gravar os dados. Deseja tentar gravar novamente?";
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                // On success the screen goes back to the commercial menu and
                                // closes itself, so it cannot be re-saved with Back.
                                if (grvOk)
                                {
                                    await ShowDialog(this, "Solicitação de produção gravada com sucesso!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");

                                    StartActivity(typeof(MenuComercial));
                                    Finish();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Sectors without the weight rule accept any quantity in range and go
                        // straight to the same confirm-and-save loop.
                        solicitacao.ItemProduzido.QtItem = qtItem;

                        bool grvOk = false;
                        string msg =
                            $"Confirma a gravação dos dados?\n\n" +
                            $"Produto Produzido: {solicitacao.ItemProduzido.NmProduto}\n" +
                            $"Emb: {solicitacao.ItemProduzido.Embalagem} - Qtde: {solicitacao.ItemProduzido.QtItem}\n" +
                            $"\nIngredientes: {solicitacao.Ingredientes.Count}";

                        while (!grvOk)
                        {
                            ShowDialogResult sim = await ShowDialog(this, msg, ShowDialogResult.YES, ShowDialogResult.NO, "Coletor");
                            if (sim == ShowDialogResult.YES)
                            {
                                Dados.TransSQL();
                                try
                                {
                                    solicitacao.Adiciona();
                                    Dados.CommitSQL();

                                    grvOk = true;
                                }
                                catch
                                {
                                    Dados.RollBackSQL();

                                    grvOk = false;
                                    msg = "Ocorreu um erro ao gravar os dados. Deseja tentar gravar novamente?";
                                }
                            }
                            else
                            {
                                break;
                            }
                        }

                        if (grvOk)
                        {
                            await ShowDialog(this, "Solicitação de produção gravada com sucesso!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");

                            StartActivity(typeof(MenuComercial));
                            Finish();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the message of any exception raised in either step, including errors from
                // database calls.
                await ShowDialog(this, "Erro: " + ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// The product of an EAN, with its packagings, as the produced item and ProducaoPorSetorSaida's
        /// ingredients look it up.
        /// </summary>
        internal static DataTable ConsultaProdutoPorEan(long ean)
        {
            // The EAN is a long, so only digits reach the SQL text. The LEFT JOIN still returns
            // the product when it has no registered packaging, with null packaging columns.
            string consulta = string.Format(
                @"SELECT DISTINCT " +
                       "tbProduto.cdProduto, dbo.fnNomeProduto(tbProduto.cdProduto, tbProduto.cdEmpresa) as nmProduto, " +
                       "tbEmbalagemSuperProduto.cdEmbalagem, tbEmbalagemSuperProduto.qtEmbalagem, " +
                       "dbo.fnNomeEmbalagem(tbEmbalagemSuperProduto.cdEmbalagem , tbEmbalagemSuperProduto.qtEmbalagem) as Embalagem, " +
                       "tbSuperProduto.cdSetorProducao, tbSuperProduto.inSetorProducaoIngrediente, tbSuperProduto.inSetorProducaoProdutoFinal " +
                "FROM tbProduto " +
                          " INNER JOIN tbSuperProduto ON tbProduto.cdSuperProduto = tbSuperProduto.cdSuperProduto AND tbProduto.cdEmpresa = tbSuperProduto.cdEmpresa " +
                          " INNER JOIN tbProdutoVenda ON tbProduto.cdProduto = tbProdutoVenda.cdProduto AND tbProduto.cdEmpresa = tbProdutoVenda.cdEmpresa " +
                          " LEFT OUTER JOIN tbEmbalagemSuperProduto ON tbSuperProduto.cdSuperProduto = tbEmbalagemSuperProduto.cdSuperProduto AND tbSuperProduto.cdEmpresa = tbEmbalagemSuperProduto.cdEmpresa " +
                "WHERE tbProdutoVenda.cdEmpresa = {1} " +
                    " AND tbProdutoVenda.cdEAN = {2} ",
                Banco.CdEmpresaFilial, Banco.CdEmpresa, ean);

            // The DataTable is named after tbProdutoVenda. Callers check Rows.Count to detect an
            // unknown EAN.
            return Dados.SelectSQL(consulta, "tbProdutoVenda");
        }

        /// <summary>
        /// The packaging of the product found by ConsultaProdutoPorEan, as a new item without quantity.
        /// </summary>
        internal static async Task<SetorProducaoItem> PegaEmbalagem(Activity activity, DataTable cDataTable, string cdFilialTipo)
        {
            // Prompt text for PegaNumero. The loop below repeats while the quantity is zero or
            // negative.
            string tituloEmbalagem = "Digite a quantidade de itens na caixa.";

            string cdEmbalagem = "UN";
            string embalagem = "UN";
            decimal qtEmbalagem = -1;

            // Type "L" sets quantity 1 before the loop, so no prompt appears and the item gets
            // "UN"/"UN" without consulting the table.
            if (cdFilialTipo == "L")
            {
                qtEmbalagem = 1;
            }

            // Each pass asks for a number and matches it against the qtEmbalagem column of the
            // product's rows.
            while (qtEmbalagem <= 0)
            {
                qtEmbalagem = await PegaNumero(activity, tituloEmbalagem, false, "Coletor");
                string strqtEmbalagem = qtEmbalagem.ToString(CultureInfo.InvariantCulture);
                // The value is formatted with the invariant culture so the filter expression uses
                // a dot decimal separator. For example, 12 gives "qtEmbalagem = 12".
                DataRow[] drs = cDataTable.Select("qtEmbalagem = " + strqtEmbalagem);
                if (drs.Length == 0)
                {
                    // An unregistered quantity may still be accepted after the operator confirms.
                    ShowDialogResult result = await ShowDialog(activity, "Embalagem não cadastrada, deseja continuar?", ShowDialogResult.YES, ShowDialogResult.NO, "Coletor");
                    if (result == ShowDialogResult.YES)
                    {
                        // Anything above 1 becomes a box labelled with two digits; for example, 6
                        // gives "CX-06". Otherwise it becomes "UN".
                        cdEmbalagem = qtEmbalagem > 1 ? "CX" : "UN";
                        embalagem = qtEmbalagem > 1 ? $"CX-{qtEmbalagem:00}" : "UN";
                    }
                    else
                    {
                        // Declining sets 0, which keeps the loop asking.
                        qtEmbalagem = 0;
                    }
                }
                else
                {
                    // Takes the code and display name of the first matching packaging row.
                    cdEmbalagem = drs[0]["cdEmbalagem"].ToString();
                    embalagem = drs[0]["Embalagem"].ToString();
                }
            }

            // Quantity is left unset here; BotaoOk fills QtItem in the quantity step.
            return new SetorProducaoItem
            {
                CdProduto = Convert.ToInt32(cDataTable.Rows[0]["cdProduto"]),
                CdEmbalagem = cdEmbalagem,
                QtEmbalagem = qtEmbalagem,
                Embalagem = embalagem,
                NmProduto = cDataTable.Rows[0]["nmProduto"].ToString()
            };
        }

        /// <summary>
        /// Used before each EAN lookup and on cancel, so the screen and the request never show a
        /// product that was not confirmed.
        /// </summary>
        private void LimpaDadosProduto()
        {
            solicitacao.ItemProduzido = null;

            textViewItem.Text = "";
        }

        /// <summary>
        /// Weight in grams of one packaging of a product, as returned by the database function.
        /// Callers treat 0 as missing weight data.
        /// </summary>
        private decimal PegaPesoProdutoEmGramas(int cdEmpresa, int cdProduto, string cdEmbalagem, decimal qtEmbalagem)
        {
            try
            {
                // Single quotes in the packaging code are doubled, and the quantity uses the
                // invariant culture so the SQL receives a dot decimal separator.
                return Convert.ToDecimal(
                    Dados.SelectSQL(
                        $"select dbo.fnPesoProdutoEmGramas({cdEmpresa}, {cdProduto}, '{cdEmbalagem?.Replace("'", "''")}', {qtEmbalagem.ToString(CultureInfo.InvariantCulture)})"));
            }
            catch
            {
                // Any failure, including an unconvertible result, is reported as 0.
                return 0;
            }
        }

        /// <summary>
        /// Cancel goes back one step. From the quantity step it returns to the EAN step; from the
        /// EAN step it leaves for the ingredient screen.
        /// </summary>
        private void BtnCancela_Click(object sender, EventArgs e)
        {
            LimpaDadosProduto();

            // In the quantity step the product has just been cleared, so the operator reenters the
            // EAN.
            if (editTextQtde.Enabled)
            {
                SelecionaEditText(this, editTextEAN);

            }
            else
            {
                // Same keys OnCreate reads, so ProducaoPorSetorSaida receives the request with its
                // ingredients and the scale settings unchanged.
                Dictionary<string, object> objs = new Dictionary<string, object>
                {
                    {"setor", setor},
                    {"solicitacao", solicitacao},
                    {"cdFilialTipo", cdFilialTipo},
                    {"balancaPreco", balancaPreco},
                    {"balancaTamanhoCodigo", balancaTamanhoCodigo},
                    {"balancaDecimaisPeso", balancaDecimaisPeso},
                };

                Global.ObjsIntent = objs;

                StartActivity(typeof(ProducaoPorSetorSaida));
                Finish();
            }
        }

        /// <summary>
        /// Stores the current state in Global.ObjsIntent rather than in the bundle, with the keys
        /// OnCreate reads back.
        /// </summary>
        protected override async void OnSaveInstanceState(Bundle outState)
        {
            try
            {
                Dictionary<string, object> objs = new Dictionary<string, object>
                {
                    {"setor", setor},
                    {"solicitacao", solicitacao},
                    {"cdFilialTipo", cdFilialTipo},
                    {"balancaPreco", balancaPreco},
                    {"balancaTamanhoCodigo", balancaTamanhoCodigo},
                    {"balancaDecimaisPeso", balancaDecimaisPeso},
                };

                // Set before calling the base method, so the state is in place even if the base
                // call throws.
                Global.ObjsIntent = objs;

                base.OnSaveInstanceState(outState);
            }
            catch (Exception ex)
            {
                await ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        #endregion

        #region Eventos da Interface

        /// <summary>
        /// Called when a barcode read is triggered. Only the EAN field receives scanned text.
        /// </summary>
        protected override async void LerCodigosDeBarras(bool iniciarLeitor)
        {
            try
            {
                // When the quantity field has focus, nothing is scanned and the current quantity
                // is submitted instead.
                if (editTextEAN.IsFocused)
                {
                    if (iniciarLeitor)
                    {
                        var leitura = await Scanner();
                        // A null read becomes an empty string, which makes BotaoOk return without
                        // a message.
                        editTextEAN.Text = NZ(leitura, string.Empty).ToString();
                    }
                }

                // Runs the current step whether or not a scan happened, so a read acts like
                // pressing OK.
                BotaoOk();

            }
            catch (Exception ex)
            {
                await ShowDialog(this, "Não foi possivel ler o Código de Barras\n" + ex.Message,
                    ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        #endregion
    }
}
