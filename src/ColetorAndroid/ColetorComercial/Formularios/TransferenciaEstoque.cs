/*
 * Runs a stock transfer request screen: the operator picks a cost center, then an origin and a
 * destination stock type, and opens an item entry activity. When that activity returns OK, it
 * writes a request header and one item row for each product held in a local table, all inside one
 * database transaction. The cost center pick triggers loading both stock lists, and the spinner
 * handlers keep the current picks in fields. BtnOk_Click checks those fields before
 * AbreActivityItem runs, and OnActivityResult reads them when saving. After a successful commit,
 * the local product table is dropped.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Nfc;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.Dal;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;
using System.Timers;
using ColetorAndroid.ColetorComercial.Classes;
using System.Collections.Generic;
using System.Linq;
using Android.Views.InputMethods;
using ColetorAndroid.ColetorComercial.DB;
using System.Data.SqlClient;
using System.Data;
using Java.Interop;
using AlertDialog = global::Android.App.AlertDialog;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Transf. Estoque", Icon = "@drawable/LogoComercial")]
    public class TransferenciaEstoque : BaseActivity
    {
        private Button btnOk, btnFinaliza, btnSair;
        private TextView textViewOperador;
        private TextView textViewVersao;
        private EditText editTextHistorico;
        private Spinner spnCentroCusto;
        /// <summary>
        /// The two stock adapters are rebuilt by PreencheEstoques on every cost center pick, so
        /// they always hold the lists for the current cost center.
        /// </summary>
        private ArrayAdapter<CentroCusto> adapterCentroCusto;
        private Spinner spnEstoqueOrigem;
        private ArrayAdapter<EstoqueTipo> adapterEstoqueOrigem;
        private Spinner spnEstoqueDestino;
        private ArrayAdapter<EstoqueTipo> adapterEstoqueDestino;

        /// <summary>
        /// Set only by the ItemSelected handlers and null until a spinner with items reports a
        /// selection. BtnOk_Click checks them, and the save in OnActivityResult dereferences them
        /// without a null check.
        /// </summary>
        private CentroCusto centroCustoSelecionado;
        private EstoqueTipo estoqueOrigemSelecionado;
        private EstoqueTipo estoqueDestinoSelecionado;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.comercialtransferenciaestoque);

            btnSair = FindViewById<Button>(Resource.Id.buttonSair);
            btnOk = FindViewById<Button>(Resource.Id.buttonOk);
            btnFinaliza = FindViewById<Button>(Resource.Id.buttonFinaliza);

            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);

            // Appends to the text already in the layout instead of replacing it, so a label in the
            // layout stays in front.
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text += Rotinas.VersaoColetor;

            editTextHistorico = FindViewById<EditText>(Resource.Id.editTeste);
            spnCentroCusto = FindViewById<Spinner>(Resource.Id.SPN_CentroCusto);
            spnEstoqueOrigem = FindViewById<Spinner>(Resource.Id.SPN_EstoqueOrigem);
            spnEstoqueDestino = FindViewById<Spinner>(Resource.Id.SPN_EstoqueDestino);
            btnFinaliza.Visibility = ViewStates.Invisible;

            // The handlers are attached before PreencheCentroCusto sets the adapter, so the
            // selection a spinner reports once its adapter has items is handled and the stock
            // lists get loaded.
            btnOk.Click += BtnOk_Click;
            btnSair.Click += BtnSair_Click;
            spnCentroCusto.ItemSelected += SpnCentroCusto_ItemSelected;
            spnEstoqueOrigem.ItemSelected += SpnEstoqueOrigem_ItemSelected;
            spnEstoqueDestino.ItemSelected += SpnEstoqueDestino_ItemSelected;
            PreencheCentroCusto();
        }

        private void SpnEstoqueDestino_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The event position indexes the adapter the spinner currently shows, which
            // PreencheEstoques replaces when the cost center changes.
            estoqueDestinoSelecionado = this.adapterEstoqueDestino.GetItem(e.Position);
        }

        private void SpnEstoqueOrigem_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            estoqueOrigemSelecionado = this.adapterEstoqueOrigem.GetItem(e.Position);
        }

        private void SpnCentroCusto_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Choosing a cost center reloads both stock spinners, and their new adapters then
            // report their own selections, which refreshes the two stock fields.
            centroCustoSelecionado = this.adapterCentroCusto.GetItem(e.Position);
            if (centroCustoSelecionado != null)
            {
                PreencheEstoques(centroCustoSelecionado.Codigo);
            }
        }

        private async void BtnOk_Click(object sender, EventArgs e)
        {
            // With the null-conditional operator, a null pick gives a null comparison, which is
            // false, so it counts as missing, the same as a code of 0 or less. Example: a cost
            // center of 3, an origin of 7 and no destination leads to the dialog.
            if (centroCustoSelecionado?.Codigo > 0)
            {
                if (estoqueOrigemSelecionado?.Codigo > 0)
                {
                    if (estoqueDestinoSelecionado?.Codigo > 0)
                    {
                        // The return skips the dialog below, which is shown only when some check
                        // fails.
                        AbreActivityItem();
                        return;
                    }
                }
            }
            await Rotinas.ShowDialog(this, "É necessário preencher todos os campos!", ShowDialogResult.OK);
        }

        private async void AbreActivityItem()
        {
            var dbProd = new AcessoDados<ProdutoTransferenciaEstoque>();
            // Products left in the local table by an earlier session that was never saved.
            var lstProd = (await dbProd.GetItemsAsync()).ToList();

            if (lstProd.Count > 0)
            {
                ShowDialogResult resultmsg = await Rotinas.ShowDialog(this, $"Existe uma lista com {lstProd.Count} produtos não salva? Deseja importar esses produtos?", ShowDialogResult.YES, ShowDialogResult.NO);
                // Any answer other than YES drops the local table, so the item activity starts
                // with no products. YES keeps the rows as they are.
                if (resultmsg != ShowDialogResult.YES)
                {
                    lstProd = new List<ProdutoTransferenciaEstoque>();
                    await dbProd.DropTableAsync(true);
                }
            }
            var dbObjSalvarDB = new AcessoDados<ObjetoParaSalvarDB>();
            // The origin stock code is stored as text under the key cdEstoqueTipo in the local
            // key-value table before the item activity starts. The fallback of 0 is not reached
            // from BtnOk_Click, which already requires a code greater than 0.
            await dbObjSalvarDB.InsertOrUpdateItemAsync(new ObjetoParaSalvarDB() { Chave = "cdEstoqueTipo", Valor = $"{(estoqueOrigemSelecionado?.Codigo ?? 0)}" });
            Intent it = new Intent(this, typeof(TransferenciaEstoqueItem));
            // The request code is the TipoActivity value that OnActivityResult compares against to
            // recognise this result.
            StartActivityForResult(it, Convert.ToInt32(TipoActivity.ComercialTransferenciaEstoque));
        }

        private void PreencheCentroCusto()
        {
            var lstCentroCusto = new List<CentroCusto>();
            // Only rows whose inMorto is null or 0 are listed, ordered by name. The spinner text
            // comes from each CentroCusto's ToString, which ArrayAdapter uses for display.
            DataTable dt = Dados.SelectSQL("SELECT cdCentroCusto, nmCentroCusto FROM tbCentroCusto WHERE ISNULL(inMorto,0)=0 Order by nmCentroCusto", "tb");
            foreach (DataRow row in dt.Rows)
            {
                lstCentroCusto.Add(new CentroCusto { Codigo = Convert.ToInt32(row["cdCentroCusto"]), Nome = row["nmCentroCusto"].ToString() });
            }
            this.adapterCentroCusto = new ArrayAdapter<CentroCusto>(this, global::Android.Resource.Layout.SimpleSpinnerItem, lstCentroCusto);
            this.spnCentroCusto.Adapter = this.adapterCentroCusto;
        }
        private void PreencheEstoques(int cdCentroCusto)
        {
            var lstEstoques = new List<EstoqueTipo>();
            // The destination list comes from tbEstoqueTipoCentroCustoTransferencia and the origin
            // list below from tbEstoqueTipoCentroCustoTransferenciaSaida, both filtered by the
            // same cost center and joined to tbEstoqueTipo for the names.
            DataTable dt = Dados.SelectSQL($"SELECT tbEstoqueTipoCentroCustoTransferencia.cdEstoqueTipo, tbEstoqueTipo.nmEstoqueTipo FROM tbEstoqueTipoCentroCustoTransferencia INNER JOIN tbEstoqueTipo ON tbEstoqueTipoCentroCustoTransferencia.cdEstoqueTipo = tbEstoqueTipo.cdEstoqueTipo WHERE cdCentroCusto = {cdCentroCusto} ", "tb");
            foreach (DataRow row in dt.Rows)
            {
                lstEstoques.Add(new EstoqueTipo { Codigo = Convert.ToInt32(row["cdEstoqueTipo"]), Nome = row["nmEstoqueTipo"].ToString() });
            }
            // If the query returns no rows, the spinner is empty, its selection field keeps its
            // old value, and BtnOk_Click then checks that stale value.
            this.adapterEstoqueDestino = new ArrayAdapter<EstoqueTipo>(this, global::Android.Resource.Layout.SimpleSpinnerItem, lstEstoques);
            this.spnEstoqueDestino.Adapter = this.adapterEstoqueDestino;

            lstEstoques = new List<EstoqueTipo>();
            dt = Dados.SelectSQL($"SELECT tbEstoqueTipoCentroCustoTransferenciaSaida.cdEstoqueTipo, tbEstoqueTipo.nmEstoqueTipo FROM tbEstoqueTipoCentroCustoTransferenciaSaida INNER JOIN tbEstoqueTipo ON tbEstoqueTipoCentroCustoTransferenciaSaida.cdEstoqueTipo = tbEstoqueTipo.cdEstoqueTipo WHERE cdCentroCusto = {cdCentroCusto} ", "tb");
            foreach (DataRow row in dt.Rows)
            {
                lstEstoques.Add(new EstoqueTipo { Codigo = Convert.ToInt32(row["cdEstoqueTipo"]), Nome = row["nmEstoqueTipo"].ToString() });
            }
            this.adapterEstoqueOrigem = new ArrayAdapter<EstoqueTipo>(this, global::Android.Resource.Layout.SimpleSpinnerItem, lstEstoques);
            this.spnEstoqueOrigem.Adapter = this.adapterEstoqueOrigem;
        }

        private void BtnSair_Click(object sender, EventArgs e)
        {
            // Opens the menu and finishes this activity, discarding the current picks. The local
            // product table is not touched.
            StartActivity(typeof(MenuComercial));
            Finish();
        }

        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // The request code is cast back to TipoActivity, so results from other request
                // codes fall through without any action.
                TipoActivity tipoActivity = (TipoActivity)requestCode;

                if (tipoActivity == TipoActivity.ComercialTransferenciaEstoque)
                {
                    if (resultCode == Result.Ok)
                    {
                        var dbProd = new AcessoDados<ProdutoTransferenciaEstoque>();

                        // Filled by the header insert through the out argument and then used as
                        // the parent key of every item row. It is also shown in the success
                        // message.
                        long cdMovimentacaoSolicitacao = 0;
                        // Set by each pass through the try or catch below, and the loop exits only
                        // after a pass that reaches the commit.
                        bool fim;

                        // Each pass repeats the whole save, header included, because the rollback
                        // undoes everything from the previous attempt. The operator's only choice
                        // after an error is to retry.
                        do
                        {
                            // The transaction is opened before the header insert so the header and
                            // all its items are committed or rolled back together.
                            Dados.TransSQL();
                            try
                            {
                                // The header always has inEntrada false, and its date is produced
                                // on the server by dbo.fnDataSemHora(getdate()). The generated key
                                // comes back through the out argument.
                                Dados.ComandoSQL("INSERT INTO tbMovimentacaoSolicitacao (cdPessoaFilial, cdCentroCusto, cdEstoqueTipo, cdEstoqueTipoDestino, Historico, dtMovimentacaoSolicitacao, inEntrada) VALUES (@cdPessoaFilial, @cdCentroCusto, @cdEstoqueTipo, @cdEstoqueTipoDestino, @Historico, dbo.fnDataSemHora(getdate()), @inEntrada) "
                                                , new SqlParameter[] {
                                                    new SqlParameter() { ParameterName = "@cdPessoaFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32 },
                                                    new SqlParameter() { ParameterName = "@cdCentroCusto", Value = centroCustoSelecionado.Codigo, DbType = DbType.Int32 },
                                                    new SqlParameter() { ParameterName = "@cdEstoqueTipo", Value = estoqueOrigemSelecionado.Codigo, DbType = DbType.Int32 },
                                                    new SqlParameter() { ParameterName = "@cdEstoqueTipoDestino", Value = estoqueDestinoSelecionado.Codigo, DbType = DbType.Int32 },
                                                    new SqlParameter() { ParameterName = "@inEntrada", Value = false, DbType = DbType.Boolean },
                                                    new SqlParameter() { ParameterName = "@Historico", Value = editTextHistorico.Text, DbType = DbType.String },
                                                }
                                                , out cdMovimentacaoSolicitacao
                                                );

                                // The local products are read inside the try, so a failure here
                                // also rolls back the header that was just inserted.
                                var lstProd = (await dbProd.GetItemsAsync()).ToList();
                                bool inAutorizado = false;
                                // Any returned row marks the user as authorized. Only the row
                                // count is checked, and the cdNivel value is never read.
                                DataTable dtPermissao = Dados.SelectSQL($"SELECT cdNivel FROM tbSolUsuarioFuncao WHERE (tbSolUsuarioFuncao.cdSistema = 9) AND (tbSolUsuarioFuncao.cdUsuario = {Global.UsuarioLormetia.Codigo}) AND (tbSolUsuarioFuncao.cdFuncao = 522) AND (tbSolUsuarioFuncao.cdEmpresa = 10) ", "tbSolUsuarioFuncao");
                                if (dtPermissao.Rows.Count > 0) 
                                {
                                    inAutorizado = true;
                                }

                                // Item numbers restart at 1 for each attempt and run 1, 2, 3 and
                                // so on in the order the local table returns the rows.
                                var seq = 0;
                                foreach (var item in lstProd)
                                {
                                    seq++;
                                    // When authorized, the row is released in full and unlocked.
                                    // For example, a QtItem of 5 gives qtLiberada 5, the current
                                    // time, this user as authorizer and inTravado false. Otherwise
                                    // those three columns are NULL and inTravado is true. A motive
                                    // code of 0 or less is stored as NULL.
                                    Dados.ComandoSQL("INSERT INTO tbMovimentacaoSolicitacaoItem (cdPessoaFilial, cdMovimentacaoSolicitacao, cdMovimentacaoSolicitacaoItem, cdEmpresaProduto, cdProduto, cdEmbalagem, qtEmbalagem, qtItem, qtVolumes, vlItem, cdMotivoTransferenciaEstoque, qtLiberada, dtLiberada, cdUsuarioAutorizador, inTravado ) VALUES (@cdPessoaFilial, @cdMovimentacaoSolicitacao, @cdMovimentacaoSolicitacaoItem, @cdEmpresaProduto, @cdProduto, @cdEmbalagem, @qtEmbalagem, @qtItem, @qtVolumes, @vlItem, @cdMotivoTransferenciaEstoque, @qtLiberada, @dtLiberada, @cdUsuarioAutorizador, @inTravado) "
                                                , new SqlParameter[] {
                                                    new SqlParameter() { ParameterName = "@cdPessoaFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32 },
                                                    new SqlParameter() { ParameterName = "@cdMovimentacaoSolicitacao", Value = cdMovimentacaoSolicitacao, DbType = DbType.Int32 },
                                                    new SqlParameter() { ParameterName = "@cdMovimentacaoSolicitacaoItem", Value = seq, DbType = DbType.Int32 },
                                                    new SqlParameter() { ParameterName = "@cdEmpresaProduto", Value = Banco.CdEmpresa, DbType = DbType.Int32 },
                                                    new SqlParameter() { ParameterName = "@cdProduto", Value = item.CdProduto, DbType = DbType.Int32 },
                                                    new SqlParameter() { ParameterName = "@cdEmbalagem", Value = item.CdEmbalagem, DbType = DbType.String },
                                                    new SqlParameter() { ParameterName = "@qtEmbalagem", Value = item.QtEmbalagem, DbType = DbType.Decimal },
                                                    new SqlParameter() { ParameterName = "@qtItem", Value = item.QtItem, DbType = DbType.Decimal },
                                                    new SqlParameter() { ParameterName = "@qtVolumes", Value = item.QtVolumes, DbType = DbType.Int32 },
                                                    new SqlParameter() { ParameterName = "@vlItem", Value = item.VlItem, DbType = DbType.Decimal },
                                                    new SqlParameter() { ParameterName = "@cdMotivoTransferenciaEstoque", Value = item.CdMotivoTransferenciaEstoque > 0 ? (object)item.CdMotivoTransferenciaEstoque : DBNull.Value, DbType = DbType.Int32 },
                                                    new SqlParameter() { ParameterName = "@qtLiberada", Value = inAutorizado ? (object)item.QtItem : DBNull.Value, DbType = DbType.Decimal },
                                                    new SqlParameter() { ParameterName = "@dtLiberada", Value = inAutorizado ? (object)DateTime.Now : DBNull.Value, DbType = DbType.DateTime },
                                                    new SqlParameter() { ParameterName = "@cdUsuarioAutorizador", Value = inAutorizado ? (object)Global.UsuarioLormetia.Codigo : DBNull.Value, DbType = DbType.Int32 },
                                                    new SqlParameter() { ParameterName = "@inTravado", Value = !inAutorizado, DbType = DbType.Boolean },
                                                });


                                }

                                // The commit happens only after every item has been inserted, and
                                // setting fim lets the loop end.
                                Dados.CommitSQL();
                                fim = true;
                            }
                            catch (System.Exception)
                            {
                                // The rollback comes before the dialog, so the transaction is
                                // closed while the user decides, and the next pass opens a new
                                // one.
                                Dados.RollBackSQL();
                                fim = false;
                                await Rotinas.ShowDialog(this, $"Ocorreu um erro ao salvar! Verifique a conexão e clique em OK para tentar novamente!", ShowDialogResult.OK);
                            }

                        } while (!fim);

                        // The local table is dropped only after the commit, so a later
                        // AbreActivityItem does not offer to import products that were already
                        // saved.
                        await dbProd.DropTableAsync(true);
                        // The success message shows the key returned by the header insert of the
                        // attempt that committed.
                        await Rotinas.ShowDialog(this, $"Movimentação {cdMovimentacaoSolicitacao} salva com sucesso!", ShowDialogResult.OK);
                        Rotinas.ChamaFocoParaEditText(this, this.editTextHistorico, true);

                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors raised outside the retry loop, such as from dropping the local table or
                // showing the dialogs, end up here and only show their message.
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK);
            }
        }
    }

}
