/*
 * An Android screen that removes pre-stored U.M.A.s from a load in three steps: load number, then
 * U.M.A., then address. Which step runs is decided by whichever input field is enabled. The load
 * step queries tbWmsCargaUma and keeps the rows in listaUmasPreArmazenadas, which the U.M.A. step
 * searches and AtualizaUmasRestantes displays. The address step checks the scanned label against
 * the stored address and the tbWmsEndereco row. It then clears that address, deletes the U.M.A.
 * row and writes a log, all in one transaction. Typed input comes through btnOk and scans come
 * through LerCodigosDeBarras; both run BotaoOk, while btnCancela steps back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using ColetorAndroid.Base;
using ColetorAndroid.Util;
using ColetorAndroid.ColetorComercial.Formularios;
using ColetorAndroid.ColetorWMS.Classes;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.Dal;

using Rotinas = ColetorAndroid.Util.Rotinas;

namespace ColetorAndroid.ColetorWMS.Formularios
{
    [Activity(Label = "Excluir U.M.A. Pré Armazenada")]
    public class ExcluirUMAPreArmazenada : BaseActivity
    {
        Button btnOk;
        Button btnCancela;
        TextView textViewOperador;
        TextView textViewVersao;

        EditText editTextCarga;
        EditText editTextUma;
        EditText editTextEndereco;

        TextView textViewUmasRestantes;
        /// <summary>
        /// U.M.A.s of the current load: Codigo comes from cdWmsCargaUma, and Nome holds "Bairro -
        /// Endereco" or "SEM ENDEREÇO". LimpaDados resets it to an empty list and RemoveUmaExcluida
        /// shrinks it.
        /// </summary>
        List<CodigoNome> listaUmasPreArmazenadas;
        /// <summary>
        /// The U.M.A. matched in the second step. The address step and the deletion both read it,
        /// so it must be set before that step runs.
        /// </summary>
        CodigoNome umaSelecionada;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ExcluirUmaPreArmazenada);

            btnCancela = FindViewById<Button>(Resource.Id.btnCancela);
            btnOk = FindViewById<Button>(Resource.Id.btnOk);
            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);

            // Appends to the label text already in the layout rather than replacing it.
            textViewOperador.Text += ColetorAndroid.Util.Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text += ColetorAndroid.Util.Rotinas.VersaoColetor;

            editTextCarga = FindViewById<EditText>(Resource.Id.editTextCarga);
            editTextUma = FindViewById<EditText>(Resource.Id.editTextUma);
            editTextEndereco = FindViewById<EditText>(Resource.Id.editTextEndereco);
            textViewUmasRestantes = FindViewById<TextView>(Resource.Id.textViewUmasRestantes);

            // set events
            btnOk.Click += BtnOk_Click;
            btnCancela.Click += BtnCancela_Click;

            // A plain text input type lets address labels containing letters be typed.
            editTextEndereco.InputType = InputTypes.ClassText;


            List<EditText> list = new List<EditText>();

            list.Add(editTextCarga);
            list.Add(editTextUma);
            list.Add(editTextEndereco);

            ConfiguraListaEditText(list);

            Inicio();
        }

        private void AtualizaUmasRestantes()
        {
            textViewUmasRestantes.Text = "U.M.A.s restantes:";
            // The null-conditional yields null for a null list, so the comparison is false and
            // only the header is shown. Each entry becomes one line, such as "15: A1 - 05".
            if(listaUmasPreArmazenadas?.Count > 0)
            {
                List<string> lstUmas = listaUmasPreArmazenadas.Select(s => string.Format("{0}: {1}", s.Codigo, s.Nome)).ToList();

                textViewUmasRestantes.Text += "\n" + string.Join("\n", lstUmas);
            }
        }

        /// <summary>
        /// Steps back one stage, checking from the last stage to the first. From the address it
        /// returns to the U.M.A. field, from the U.M.A. step it starts over, and from the load step
        /// it closes the screen.
        /// </summary>
        private void BtnCancela_Click(object sender, EventArgs e)
        {
            if (editTextEndereco.Enabled)
            {
                SelecionaEditText(this, editTextUma);
                return;
            }

            if (editTextUma.Enabled)
            {
                Inicio();
                return;
            }

            Finish();
        }

        private void LimpaDados()
        {
            listaUmasPreArmazenadas = new List<CodigoNome>();
            umaSelecionada = null;
            AtualizaUmasRestantes();
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            BotaoOk();
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a quoted SQL literal; for example
        /// D'A becomes D''A. A null value stays null.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return valor?.Replace("'", "''");
        }

        /// <summary>
        /// Runs the step of the first enabled field, in the order load, U.M.A., address. A failed
        /// check shows a dialog where needed and returns to the same field. Exceptions from any
        /// step reach the outer catch, which shows them prefixed with "Erro:".
        /// </summary>
        private async void BotaoOk()
        {
            try
            {
                if(editTextCarga.Enabled)
                {
                    if (string.IsNullOrEmpty(editTextCarga.Text))
                    {
                        SelecionaEditText(this, editTextCarga);
                        return;
                    }

                    long carga;
                    // Non-numeric input stays on the load field with no message. A parsed number
                    // is placed straight into the SQL text.
                    if (!long.TryParse(editTextCarga.Text, out carga))
                    {
                        SelecionaEditText(this, editTextCarga);
                        return;
                    }

                    // SQL builds the address as "Bairro - Endereco", the same form the address
                    // step later splits.
                    DataTable dt = Dados.SelectSQL(string.Format("select cdWmsCargaUma, Bairro + ' - ' + Endereco as Endereco from tbWmsCargaUma where cdPessoaFilial = {0} and cdWmsCarga = {1}", Util.Banco.CdEmpresaFilial, carga), "tb");

                    if(dt.Rows.Count == 0)
                    {
                        await ColetorAndroid.Util.Rotinas.ShowDialog(this, "Nenhuma U.M.A pré-armazenada nesta carga.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        SelecionaEditText(this, editTextCarga);
                        return;
                    }

                    // Replaces the list rather than appending, so entering a new load drops the
                    // previous load's U.M.A.s.
                    listaUmasPreArmazenadas = new List<CodigoNome>();

                    // NZ substitutes SEM ENDEREÇO when the query returns a null Endereco. The
                    // address step treats that text as meaning no address needs to be scanned.
                    listaUmasPreArmazenadas.AddRange(dt.AsEnumerable().Select(drw => new CodigoNome()
                    {
                        Codigo = Convert.ToInt32(drw["cdWmsCargaUma"]),
                        Nome = Rotinas.NZ(drw["Endereco"], "SEM ENDEREÇO").ToString()
                    }).ToList());

                    AtualizaUmasRestantes();

                    SelecionaEditText(this, editTextUma);
                }
                else if(editTextUma.Enabled)
                {
                    // Cleared first so a failed lookup keeps no U.M.A. from an earlier scan.
                    umaSelecionada = null;

                    if (string.IsNullOrEmpty(editTextUma.Text))
                    {
                        SelecionaEditText(this, editTextUma);
                        return;
                    }

                    int uma = ColetorAndroid.Util.Rotinas.ConverteCodigo12(editTextUma.Text, Rotinas.MascaraCodigo12.UMA);

                    // Only U.M.A.s loaded for the current load can match. After Inicio the list is
                    // empty, so every code is rejected.
                    umaSelecionada = listaUmasPreArmazenadas.FirstOrDefault(f => f.Codigo == uma);

                    if(umaSelecionada == null)
                    {
                        await ColetorAndroid.Util.Rotinas.ShowDialog(this, "U.M.A inválida.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        SelecionaEditText(this, editTextUma);
                        return;
                    }

                    SelecionaEditText(this, editTextEndereco);
                }
                else if(editTextEndereco.Enabled)
                {
                    string Bairro = "";
                    string Endereco = "";

                    // An empty field is accepted only for a U.M.A. without an address. Bairro and
                    // Endereco then stay empty, which skips the address update below and deletes
                    // just the U.M.A. row.
                    if(string.IsNullOrEmpty(editTextEndereco.Text))
                    {
                        if(umaSelecionada.Nome != "SEM ENDEREÇO")
                        {
                            //error
                            await ColetorAndroid.Util.Rotinas.ShowDialog(this, "Endereço incorreto.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                            SelecionaEditText(this, editTextEndereco);
                            return;
                        }
                    }
                    else
                    {
                        try
                        {
                            EnderecoWMS endereco = Rotinas.LeEtiquetaEndereco(editTextEndereco.Text);
                            Bairro = endereco.Bairro;
                            Endereco = endereco.Endereco;
                        }
                        catch (Exception e)
                        {
                            await ColetorAndroid.Util.Rotinas.ShowDialog(this, e.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                            SelecionaEditText(this, editTextEndereco);
                            return;
                        }

                        // A stored Nome of "A1 - 05" splits into A1 and 05, each compared with the
                        // label. A Nome without the separator gives one element and is rejected.
                        string[] enderecos = umaSelecionada.Nome.Split(" - ", StringSplitOptions.None);

                        if (enderecos.Length < 2 || Bairro != enderecos[0] || Endereco != enderecos[1])
                        {
                            //error
                            await ColetorAndroid.Util.Rotinas.ShowDialog(this, "Endereço incorreto.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                            SelecionaEditText(this, editTextEndereco);
                            return;
                        }

                        DataTable dt = Dados.SelectSQL(string.Format("select * from tbWmsEndereco where cdPessoaFilial = {0} and Bairro = '{1}' and Endereco = '{2}' ", Util.Banco.CdEmpresaFilial, EscapaSql(Bairro), EscapaSql(Endereco)), "tb");

                        if(dt.Rows.Count == 0)
                        {
                            //error
                            await ColetorAndroid.Util.Rotinas.ShowDialog(this, "Endereço não encontrado.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                            SelecionaEditText(this, editTextEndereco);
                            return;
                        }

                        // Only the first matching row is checked, and a null flag counts as false.
                        if(Convert.ToBoolean(Rotinas.NZ(dt.Rows[0]["inPega"], false)))
                        {
                            //error
                            await ColetorAndroid.Util.Rotinas.ShowDialog(this, "Endereço é Pega. Não é possível limpar.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                            SelecionaEditText(this, editTextEndereco);
                            return;
                        }

                        // A null value becomes 0, so only a stored value of exactly 2 passes.
                        if(Convert.ToInt32(Rotinas.NZ(dt.Rows[0]["inBloqueadoSistema"], 0)) != 2)
                        {
                            //error
                            await ColetorAndroid.Util.Rotinas.ShowDialog(this, "Endereço não está bloqueado com pré armazenagem. Não é possível limpar.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                            SelecionaEditText(this, editTextEndereco);
                            return;
                        }
                    }

                    // Both writes and the log share this transaction. On failure it rolls back and
                    // rethrows to the outer catch, so the local list changes only after a commit.
                    Dados.TransSQL();

                    try
                    {
                        if(!string.IsNullOrEmpty(Bairro) && !string.IsNullOrEmpty(Endereco))
                        {
                            // The WHERE repeats the inPega condition, so a row flagged Pega is
                            // left unchanged even though the U.M.A. row is still deleted.
                            Dados.ComandoSQL(string.Format(@"
UPDATE 
    tbWmsEndereco 
set 
    qtEstoque = null
    , cdWmsCargaUma = null
    , vlCustoUnitario = null
    , dtEntrada = null
    , dtValidade = null
    , cdProduto = null
    , cdEmpresaProduto = null
    , cdEmbalagem = null
    , qtEmbalagem = null 
    , inBloqueadoSistema = null
WHERE 
    (ISNULL(inPega, 0) = 0) 
    AND (cdPessoaFilial = {0}) 
    AND (Bairro = '{1}') 
    AND (Endereco = '{2}') 
", Util.Banco.CdEmpresaFilial, EscapaSql(Bairro), EscapaSql(Endereco)));
                        }

                        Dados.ComandoSQL(string.Format("delete from tbWmsCargaUma where cdPessoaFilial = {0} and cdWmsCargaUma = {1} ", Util.Banco.CdEmpresaFilial, umaSelecionada.Codigo));

                        // The key is the branch padded to 6 digits followed by the U.M.A. padded
                        // to 13. For example, branch 12 and U.M.A. 345 give 0000120000000000345.
                        Rotinas.GravaLog(
                            254,
                            Util.Banco.CdEmpresaFilial.ToString().PadLeft(6, '0') + umaSelecionada.Codigo.ToString().PadLeft(13, '0'),
                            "Exclusão pelo coletor (Excluir UMAs Pré Armazenadas)" // observacao
                            );

                        Dados.CommitSQL();
                    }
                    catch
                    {
                        Dados.RollBackSQL();
                        throw;
                    }

                    RemoveUmaExcluida();
                }
            }
            catch (Exception e)
            {
                await ColetorAndroid.Util.Rotinas.ShowDialog(this, "Erro: " + e.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// Drops the deleted U.M.A. from the local list. If some remain it returns to the U.M.A.
        /// field; otherwise it reports that none are left and restarts at the load field.
        /// </summary>
        private async void RemoveUmaExcluida()
        {
            listaUmasPreArmazenadas.Remove(umaSelecionada);
            if(listaUmasPreArmazenadas.Count > 0)
            {
                AtualizaUmasRestantes();
                SelecionaEditText(this, editTextUma);
            }
            else
            {
                await ColetorAndroid.Util.Rotinas.ShowDialog(this, "Nenhuma U.M.A. restante.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                Inicio();
            }
        }

        /// <summary>
        /// Resets the list, the selection and the remaining-U.M.A. text, then selects the load
        /// field.
        /// </summary>
        private void Inicio()
        {
            LimpaDados();
            SelecionaEditText(this, editTextCarga);
        }

        /// <summary>
        /// Does nothing when no field is enabled. With iniciarLeitor, the scanned code (or empty
        /// text when the scan is null) goes into the enabled field. Either way BotaoOk then runs
        /// without being awaited, so it shows its own errors.
        /// </summary>
        protected override async void LerCodigosDeBarras(bool iniciarLeitor)
        {
            try
            {
                if(editTextUma.Enabled || editTextEndereco.Enabled || editTextCarga.Enabled)
                {
                    if (iniciarLeitor)
                    {
                        string cd = await Rotinas.Scanner();

                        cd = Rotinas.NZ(cd, string.Empty).ToString();

                        if (editTextUma.Enabled)
                        {
                            editTextUma.Text = cd;
                        }
                        else if (editTextEndereco.Enabled)
                        {
                            editTextEndereco.Text = cd;
                        }
                        else if (editTextCarga.Enabled)
                        {
                            editTextCarga.Text = cd;
                        }
                    }

                    BotaoOk();
                }
            }
            catch (Exception e)
            {
                await ColetorAndroid.Util.Rotinas.ShowDialog(this, "Não foi possivel ler o Código de Barras\n" + e.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }
    }
}
