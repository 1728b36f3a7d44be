/*
 * Collects the UMAs that leave stock for one production batch, received under the "lote" key. A
 * typed or scanned code goes through BotaoOK, which checks it against both of the batch's lists
 * and against tbWmsCargaUma before appending it to lote.UmasSaida. A long press removes an item,
 * and the list view is rebuilt from UmasSaida after every change. The same ProducaoLoteUma object,
 * holding both lists, is handed to ProducaoPorLoteUmaEntrada by the third button. Cancel returns
 * to the batch list, releasing the lock only for a batch that already has a code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.Dal;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    /// <summary>
    /// The UMAs that leave for the batch. Uses the layout of ProducaoPorLoteUmaEntrada with only the
    /// UMA field; its third button hands the batch over to ProducaoPorLoteUmaEntrada.
    /// </summary>
    [Activity(Label = "Produção por Lote/UMA - Saída")]
    public class ProducaoPorLoteUmaSaida : BaseActivity
    {
        private Button btnOk, btnCancela, btnEntrada;
        private TextView textViewOperador, textViewVersao, textViewTitulo;
        private ListView listViewProdutos;
        private EditText editTextUMA;
        private ArrayAdapter<ProducaoLoteUmaItem> adapter;
        /// <summary>
        /// The batch object passed between screens through Global.ObjsIntent; changes to its lists
        /// here are exactly what the entry screen receives.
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
            btnOk.Click += (s, e) => BotaoOK();
            // The layout's btnNovo button is reused and relabelled as the way forward to the entry
            // screen.
            btnEntrada = FindViewById<Button>(Resource.Id.btnNovo);
            btnEntrada.Click += BtnEntrada_Click;
            btnEntrada.Text = "Entrada";

            editTextUMA = FindViewById<EditText>(Resource.Id.editTextParametro1);
            // Only the first parameter field is used here, so the other two are hidden.
            FindViewById<EditText>(Resource.Id.editTextParametro2).Visibility = ViewStates.Gone;
            FindViewById<EditText>(Resource.Id.editTextParametro3).Visibility = ViewStates.Gone;

            listViewProdutos = FindViewById<ListView>(Resource.Id.listViewProdutos);
            listViewProdutos.ItemLongClick += ListViewProdutos_ItemLongClick;

            // The batch that the previous screen put in Global.ObjsIntent; the title falls back to
            // "Lote: " alone when it is missing.
            lote = (ProducaoLoteUma)Rotinas.Get_IntentGlobal("lote");
            textViewTitulo = FindViewById<TextView>(Resource.Id.textViewTitulo);
            textViewTitulo.Text = "Lote: " + lote?.NmWmsCargaUmaProducaoLote;

            PreencheListView();

            ConfiguraListaEditText(new List<EditText> { editTextUMA });
            SelecionaEditText(this, editTextUMA);
        }

        /// <summary>
        /// The UMA must exist in the branch with a product and not be in the batch yet; it is added
        /// as it stands in tbWmsCargaUma, its volumes counted as ProducaoPorLoteUmaEntrada counts them.
        /// </summary>
        private async void BotaoOK()
        {
            try
            {
                // An empty field only puts the focus back; no dialog is shown.
                if (string.IsNullOrEmpty(editTextUMA.Text))
                {
                    SelecionaEditText(this, editTextUMA);
                    return;
                }

                // The text is converted with the UMA mask, and any result of zero or less is
                // rejected as invalid.
                long uma = Rotinas.ConverteCodigo12(editTextUMA.Text, Rotinas.MascaraCodigo12.UMA);
                string erro = null;
                DataTable dtUma = null;
                // The checks run in order and the first failure wins. The database is queried only
                // once the code is positive and not already in either the exit or the entry list,
                // so an UMA can never sit in both.
                if (uma <= 0)
                    erro = "UMA inválida.";
                else if (lote.UmasSaida.Concat(lote.UmasEntrada).Any(i => i.CdWmsCargaUma == uma))
                    erro = "UMA já informada.";
                else
                {
                    // Left joins keep a row even when the product or its super-product is missing;
                    // inFracionado is then null.
                    dtUma = Dados.SelectSQL("select u.*, dbo.fnNomeProduto(u.cdProduto, u.cdEmpresaProduto) as Produto, dbo.fnNomeEmbalagem(u.cdEmbalagem, u.qtEmbalagem) as Emb, s.inFracionado " +
                        "from tbWmsCargaUma u left join tbProduto p on p.cdEmpresa = u.cdEmpresaProduto and p.cdProduto = u.cdProduto " +
                        "left join tbSuperProduto s on s.cdEmpresa = p.cdEmpresa and s.cdSuperProduto = p.cdSuperProduto " +
                        "where u.cdPessoaFilial = @cdPessoaFilial and u.cdWmsCargaUma = @cdWmsCargaUma", "tb",
                        new[] {
                            new SqlParameter { ParameterName = "@cdPessoaFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32 },
                            new SqlParameter { ParameterName = "@cdWmsCargaUma", Value = uma, DbType = DbType.Int64 } });
                    // A missing row means the UMA is not in this branch. A row without a product
                    // means the UMA exists but holds nothing.
                    if (dtUma.Rows.Count == 0)
                        erro = "UMA não encontrada.";
                    else if (dtUma.Rows[0]["cdProduto"] == DBNull.Value)
                        erro = "UMA está vazia.";
                }

                if (erro != null)
                {
                    await Rotinas.ShowDialog(this, erro, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                    SelecionaEditText(this, editTextUMA);
                    return;
                }

                // Reached only after the query returned at least one row with a product.
                DataRow row = dtUma.Rows[0];
                // A missing packaging quantity, item quantity or fractioned flag goes through
                // Rotinas.NZ with 1, 0 and false respectively.
                var item = new ProducaoLoteUmaItem
                {
                    CdWmsCargaUma = uma,
                    CdProduto = Convert.ToInt32(row["cdProduto"]),
                    Produto = row["Produto"].ToString(),
                    CdEmbalagem = row["cdEmbalagem"].ToString(),
                    QtEmbalagem = Convert.ToDecimal(Rotinas.NZ(row["qtEmbalagem"], 1m)),
                    Embalagem = row["Emb"].ToString(),
                    QtItem = Convert.ToDecimal(Rotinas.NZ(row["qtItem"], 0m)),
                    Fracionado = Convert.ToBoolean(Rotinas.NZ(row["inFracionado"], false))
                };
                // A fractioned product counts as one volume. Otherwise the item quantity becomes
                // the volume count through Convert.ToInt32, which rounds half to even: 12 gives 12
                // volumes and 2.5 gives 2.
                item.QtVolumes = item.Fracionado ? 1 : Convert.ToInt32(item.QtItem);

                // Only the exit list changes; the entry list is left as loaded.
                lote.UmasSaida.Add(item);
                PreencheListView();
                // Focus returns to the UMA field, ready for the next code.
                SelecionaEditText(this, editTextUMA);
            }
            catch (Exception exc)
            {
                await Rotinas.ShowDialog(this, exc.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// A new adapter is built over the live UmasSaida list after every change, so the screen
        /// always matches the batch.
        /// </summary>
        private void PreencheListView()
        {
            adapter = new ArrayAdapter<ProducaoLoteUmaItem>(this, Android.Resource.Layout.SimpleListItem1, lote.UmasSaida);
            listViewProdutos.Adapter = adapter;
        }

        private async void ListViewProdutos_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            var item = adapter.GetItem(e.Position);
            if (item != null &&
                await Rotinas.ShowDialog(this, "Confirma exclusão do item?", ShowDialogResult.YES, ShowDialogResult.NO, "Coletor") == ShowDialogResult.YES)
            {
                // Removes that exact item object from the batch, then redraws the list.
                lote.UmasSaida.Remove(item);
                PreencheListView();
            }
        }

        private void BtnEntrada_Click(object sender, EventArgs e)
        {
            // The same object is forwarded, so UMAs added or removed here reach the entry screen.
            Global.ObjsIntent = new Dictionary<string, object>
            {
                {"lote", lote },
            };
            StartActivity(typeof(ProducaoPorLoteUmaEntrada));
            Finish();
        }

        /// <summary>Back to the batch list, releasing the lock that opening an existing batch took.</summary>
        private async void BtnCancela_Click(object sender, EventArgs e)
        {
            try
            {
                // Only a batch with a positive code was opened from the list and may hold this
                // user's lock; a new batch took no lock, so there is nothing to release.
                if (lote.CdWmsCargaUmaProducaoLote > 0)
                {
                    Rotinas.UnlockChave(lote.cdLock, lote.iDocChave);
                }
                // The list screen reloads from the database, so unsaved changes to the batch are
                // dropped.
                StartActivity(typeof(ProducaoPorLoteUma));
                Finish();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        protected override async void LerCodigosDeBarras(bool iniciarLeitor)
        {
            try
            {
                if (iniciarLeitor)
                {
                    // The scanned text replaces whatever was typed.
                    editTextUMA.Text = Rotinas.NZ(await Rotinas.Scanner(), string.Empty).ToString();
                }
                // Runs the same validation as the OK button; when the field ends up empty, BotaoOK
                // only refocuses it.
                BotaoOK();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, "Não foi possivel ler o Código de Barras\n" + ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }
    }
}
