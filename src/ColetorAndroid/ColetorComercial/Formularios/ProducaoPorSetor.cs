/*
 * First step of a sector production request. PreencheSetores fills the spinner with the branch's
 * sectors, and the selection handler keeps setorSelecionado in step with it. BtnOk_Click builds a
 * SetorProducaoSolicitacao from the sector, the typed history and the current user. It reads the
 * scale settings through ProducaoPorLoteUmaEntrada.BuscaParametros and the branch type from
 * tbFilial. Everything then goes to ProducaoPorSetorSaida through Global.ObjsIntent. Nothing is
 * written to the database on this screen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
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
    /// Starts a sector production request: the sector and the history, then the ingredients in
    /// ProducaoPorSetorSaida and the produced item in ProducaoPorSetorEntrada.
    /// </summary>
    [Activity(Label = "Produção por Setor")]
    public class ProducaoPorSetor : BaseActivity
    {
        private Button btnOk, btnSair;
        private TextView textViewOperador, textViewVersao;
        private Spinner spnSetor;
        private EditText editTextHistorico;
        private ArrayAdapter<SetorProducao> adapterSetor;
        /// <summary>
        /// Null until the spinner raises ItemSelected, and OK refuses to continue while it is null.
        /// </summary>
        private SetorProducao setorSelecionado;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ProducaoPorSetor);

            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            textViewVersao.Text += Rotinas.VersaoColetor;
            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);

            btnOk = FindViewById<Button>(Resource.Id.btnOk);
            btnOk.Click += BtnOk_Click;
            btnSair = FindViewById<Button>(Resource.Id.btnSair);
            btnSair.Click += BtnSair_Click;

            editTextHistorico = FindViewById<EditText>(Resource.Id.editTeste);
            spnSetor = FindViewById<Spinner>(Resource.Id.spnSetorProducao);
            // Reads from adapterSetor, which PreencheSetores sets before any item can be selected.
            spnSetor.ItemSelected += (s, e) => setorSelecionado = adapterSetor.GetItem(e.Position);

            PreencheSetores();
        }

        /// <summary>The production sectors of the branch, sorted by name.</summary>
        private async void PreencheSetores()
        {
            try
            {
                var lstSetores = new List<SetorProducao>();
                // Only this branch's sectors are read, ordered by name so the spinner lists them
                // alphabetically.
                DataTable dt = Dados.SelectSQL("SELECT cdSetorProducao, nmSetorProducao, cdCentroCusto, inSoProduzMenorOuIgual FROM tbSetorProducao WHERE cdPessoaFilial = @cdPessoaFilial ORDER BY nmSetorProducao", "tbSetorProducao",
                    new[] { new SqlParameter { ParameterName = "@cdPessoaFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32 } });
                foreach (DataRow row in dt.Rows)
                {
                    // Convert.ToBoolean throws on a null inSoProduzMenorOuIgual, which sends the
                    // whole load into the catch and leaves the spinner empty.
                    lstSetores.Add(new SetorProducao
                    {
                        CdSetorProducao = Convert.ToInt32(row["cdSetorProducao"]),
                        NmSetorProducao = row["nmSetorProducao"].ToString(),
                        CdCentroCusto = Convert.ToInt32(Rotinas.NZ(row["cdCentroCusto"], 0)),
                        InSoProduzMenorOuIgual = Convert.ToBoolean(row["inSoProduzMenorOuIgual"])
                    });
                }
                // The spinner shows each sector through SetorProducao's ToString.
                adapterSetor = new ArrayAdapter<SetorProducao>(this, global::Android.Resource.Layout.SimpleSpinnerItem, lstSetores);
                spnSetor.Adapter = adapterSetor;
            }
            catch (Exception ex)
            {
                // After a failure no sector can be selected, so OK keeps refusing.
                await Rotinas.ShowDialog(this, "Erro: " + ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// Builds the request and hands it to ProducaoPorSetorSaida under the keys that
        /// ProducaoPorSetorEntrada reads, with the scale settings and the branch type.
        /// </summary>
        private async void BtnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (setorSelecionado == null)
                {
                    await Rotinas.ShowDialog(this, "Selecione o setor de produção.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                    return;
                }

                // The history is taken as typed and may be empty.
                var solicitacao = new SetorProducaoSolicitacao
                {
                    CdPessoaFilial = Banco.CdEmpresaFilial,
                    CdSetorProducao = setorSelecionado.CdSetorProducao,
                    Historico = editTextHistorico.Text,
                    CdUsuarioSolicitou = Global.UsuarioLormetia.Codigo
                };

                // The three scale settings travel with the request because both the exit and the
                // entry screens use them to read scale labels.
                ProducaoPorLoteUmaEntrada.BuscaParametros(out bool balancaPreco, out int balancaTamanhoCodigo, out int balancaDecimaisPeso);

                DataTable dtFilial = Dados.SelectSQL("SELECT cdFilialTipo FROM tbFilial WHERE cdFilial = @cdFilial", "tbFilial",
                    new[] { new SqlParameter { ParameterName = "@cdFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32 } });
                // "L" is used when there is no tbFilial row, the same default the next screens use
                // when this key is absent.
                string cdFilialTipo = dtFilial.Rows.Count > 0 ? Rotinas.NZ(dtFilial.Rows[0]["cdFilialTipo"], "L").ToString() : "L";

                // These keys must match the ones ProducaoPorSetorSaida reads and later forwards
                // unchanged to ProducaoPorSetorEntrada.
                Global.ObjsIntent = new Dictionary<string, object>
                {
                    {"setor", setorSelecionado},
                    {"solicitacao", solicitacao},
                    {"cdFilialTipo", cdFilialTipo},
                    {"balancaPreco", balancaPreco},
                    {"balancaTamanhoCodigo", balancaTamanhoCodigo},
                    {"balancaDecimaisPeso", balancaDecimaisPeso},
                };

                StartActivity(typeof(ProducaoPorSetorSaida));
                // This screen closes, so cancelling on the next screen recreates it from scratch
                // with a fresh spinner and empty history.
                Finish();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, "Erro: " + ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        private void BtnSair_Click(object sender, EventArgs e)
        {
            // Leaves without building any request.
            StartActivity(typeof(MenuComercial));
            Finish();
        }
    }
}
