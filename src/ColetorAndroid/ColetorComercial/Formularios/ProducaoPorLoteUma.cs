/*
 * Lists the branch's production batches, newest first, and sends the chosen batch on to the exit
 * screen. OnCreate wires the buttons and loads the list. The `lotes` field keeps the batches in
 * the same order as the adapter's strings, so a tapped position indexes straight into it. Tapping
 * a batch checks tbSolLock for its key, loads its items into the entry and exit lists, and inserts
 * a lock row if there was none. AbreSaida then passes the batch through Global.ObjsIntent and
 * closes this screen. A new batch carries only its trimmed name, and nothing about it is written
 * to the database here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.Dal;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorComercial.Formularios
{
    /// <summary>
    /// The branch's production batches. NOVO starts a new batch; tapping one opens it locked for
    /// this user (the save in ProducaoPorLoteUmaEntrada releases the lock). Both go on to
    /// ProducaoPorLoteUmaSaida.
    /// </summary>
    [Activity(Label = "Produção por Lote/UMA")]
    public class ProducaoPorLoteUma : BaseActivity
    {
        private Button btnNovo, btnSair;
        private TextView textViewOperador, textViewVersao;
        private ListView listViewLotes;
        /// <summary>
        /// PreencheLista rebuilds this in the adapter's order, and ListViewLotes_ItemClick relies
        /// on that order to map a list position to a batch.
        /// </summary>
        private List<ProducaoLoteUma> lotes = new List<ProducaoLoteUma>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ProducaoPorLoteUma);

            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            textViewVersao.Text += Rotinas.VersaoColetor;
            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);

            btnNovo = FindViewById<Button>(Resource.Id.btnNovo);
            btnNovo.Click += BtnNovo_Click;
            btnSair = FindViewById<Button>(Resource.Id.btnSair);
            btnSair.Click += BtnSair_Click;
            listViewLotes = FindViewById<ListView>(Resource.Id.listViewProdutos);
            listViewLotes.ItemClick += ListViewLotes_ItemClick;

            PreencheLista();
        }

        private async void PreencheLista()
        {
            try
            {
                // Only the current branch's batches are read, highest code first, so the newest
                // batch is at the top of the list.
                DataTable dt = Dados.SelectSQL("SELECT cdWmsCargaUmaProducaoLote, nmWmsCargaUmaProducaoLote, dtLote FROM tbWmsCargaUmaProducaoLote WHERE cdPessoaFilial = @cdPessoaFilial ORDER BY cdWmsCargaUmaProducaoLote DESC", "tb",
                    new[] { new SqlParameter { ParameterName = "@cdPessoaFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32 } });
                // Replaces the whole list, so a reload never mixes old and new rows; DtLote stays
                // nullable because a batch can lack a date.
                lotes = dt.AsEnumerable().Select(row => new ProducaoLoteUma
                {
                    CdWmsCargaUmaProducaoLote = Convert.ToInt64(row["cdWmsCargaUmaProducaoLote"]),
                    NmWmsCargaUmaProducaoLote = row["nmWmsCargaUmaProducaoLote"].ToString(),
                    DtLote = (DateTime?)Rotinas.NZ(row["dtLote"], null)
                }).ToList();
                // Each entry has two lines: "code - name", then the date as day/month/year
                // hour:minute. A batch with code 15 named "Pao" shows "15 - Pao" on its first
                // line.
                listViewLotes.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1,
                    lotes.Select(l => $"{l.CdWmsCargaUmaProducaoLote} - {l.NmWmsCargaUmaProducaoLote}\n{l.DtLote:dd/MM/yyyy HH:mm}").ToList());
            }
            catch (Exception ex)
            {
                // A failed query leaves the previous list and adapter untouched and only shows the
                // message.
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        private async void BtnNovo_Click(object sender, EventArgs e)
        {
            // A blank, whitespace-only or cancelled answer does nothing, and the screen stays
            // open.
            string nome = await Rotinas.PegaTexto(this, "Digite o nome do lote.");
            if (!string.IsNullOrWhiteSpace(nome))
            {
                // Only the name is set here; no database row is read and no lock is taken for a
                // new batch.
                AbreSaida(new ProducaoLoteUma { NmWmsCargaUmaProducaoLote = nome.Trim() });
            }
        }

        /// <summary>
        /// Loads the batch's units and takes its lock: a batch locked by another user is refused; a
        /// lock this user already holds is kept.
        /// </summary>
        private async void ListViewLotes_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // Valid only because the adapter was built from this same list in the same order.
                var lote = lotes[e.Position];
                DataTable dtLock = Dados.SelectSQL("SELECT cdUsuario FROM tbSolLock WHERE cdLock = @cdLock AND Chave = @Chave", "tbSolLock", ParametrosLock(lote));
                // Refused only when a lock row exists and belongs to another user. A row already
                // owned by the current user falls through, so the lock is kept and no second row
                // is inserted.
                if (dtLock.Rows.Count > 0 && Convert.ToInt32(dtLock.Rows[0]["cdUsuario"]) != Global.UsuarioLormetia.Codigo)
                {
                    await Rotinas.ShowDialog(this, $"Lote {lote.CdWmsCargaUmaProducaoLote} em uso pelo usuário {dtLock.Rows[0]["cdUsuario"]}.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                    return;
                }

                // Every item of the batch is read, with product and packaging names built by the
                // database functions.
                DataTable dt = Dados.SelectSQL("SELECT *, dbo.fnNomeProduto(cdProduto, cdEmpresaProduto) as Produto, dbo.fnNomeEmbalagem(cdEmbalagem, qtEmbalagem) as Emb FROM tbWmsCargaUmaProducaoLoteItem WHERE cdPessoaFilial = @cdPessoaFilial AND cdWmsCargaUmaProducaoLote = @cdWmsCargaUmaProducaoLote", "tb",
                    new[] {
                        new SqlParameter { ParameterName = "@cdPessoaFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32 },
                        new SqlParameter { ParameterName = "@cdWmsCargaUmaProducaoLote", Value = lote.CdWmsCargaUmaProducaoLote, DbType = DbType.Int64 } });
                // Both lists are emptied before refilling, so reopening the same batch object
                // never duplicates its items.
                lote.UmasSaida.Clear();
                lote.UmasEntrada.Clear();
                foreach (DataRow row in dt.Rows)
                {
                    // The item's inEntrada flag picks its list: true goes to UmasEntrada, false to
                    // UmasSaida.
                    var item = new ProducaoLoteUmaItem
                    {
                        CdWmsCargaUma = Convert.ToInt64(row["cdWmsCargaUma"]),
                        CdProduto = Convert.ToInt32(row["cdProduto"]),
                        Produto = row["Produto"].ToString(),
                        CdEmbalagem = row["cdEmbalagem"].ToString(),
                        QtEmbalagem = Convert.ToDecimal(row["qtEmbalagem"]),
                        Embalagem = row["Emb"].ToString(),
                        QtItem = Convert.ToDecimal(row["qtItem"]),
                        QtVolumes = Convert.ToInt32(row["qtVolumes"])
                    };
                    (Convert.ToBoolean(row["inEntrada"]) ? lote.UmasEntrada : lote.UmasSaida).Add(item);
                }

                // The lock is inserted only after the items loaded without error, so a failed item
                // query leaves no lock behind.
                if (dtLock.Rows.Count == 0)
                {
                    Dados.ComandoSQL("INSERT INTO tbSolLock (cdLock, Chave, cdUsuario) VALUES (@cdLock, @Chave, @cdUsuario)",
                        ParametrosLock(lote).Append(new SqlParameter { ParameterName = "@cdUsuario", Value = Global.UsuarioLormetia.Codigo, DbType = DbType.Int32 }).ToArray());
                }

                AbreSaida(lote);
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// The lock key is the batch's cdLock and iDocChave. The lock query and the insert both use
        /// it, and ProducaoPorLoteUmaSaida passes the same pair to Rotinas.UnlockChave on cancel.
        /// </summary>
        private static SqlParameter[] ParametrosLock(ProducaoLoteUma lote)
        {
            return new[] {
                new SqlParameter { ParameterName = "@cdLock", Value = lote.cdLock, DbType = DbType.Int32 },
                new SqlParameter { ParameterName = "@Chave", Value = lote.iDocChave, DbType = DbType.String } };
        }

        private void AbreSaida(ProducaoLoteUma lote)
        {
            // Replaces whatever Global.ObjsIntent held; the next screen reads the batch back under
            // the "lote" key.
            Global.ObjsIntent = new Dictionary<string, object>
            {
                {"lote", lote },
            };
            StartActivity(typeof(ProducaoPorLoteUmaSaida));
            // Finishing means returning from the next screen rebuilds this list instead of showing
            // a stale one.
            Finish();
        }

        private void BtnSair_Click(object sender, EventArgs e)
        {
            // Leaves for the commercial menu without touching any lock.
            StartActivity(typeof(MenuComercial));
            Finish();
        }
    }
}
