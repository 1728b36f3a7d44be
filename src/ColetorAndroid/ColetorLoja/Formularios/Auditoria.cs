/*
 * Lets the operator pick the product classifications to audit and prepares the data the price
 * audit reads offline. OnCreate wires the buttons and calls PreencheLista. PreencheLista loads the
 * classification tree from the database through CarregaClassificacoes and turns the top-level
 * entries and their children into the header and child lists of the expandable list. Salvar writes
 * that top-level set to the classification file and removes the saved products. The stock button
 * updates stock and writes the products of the saved classifications to the product file, and the
 * checkbox shows the saved classifications in the spinner. Every NAuditoriaEstoque used here is
 * built from the current dtbClassificacao through the Negocio property.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using Android.Widget;
using ColetorAndroid.ColetorLoja.Negocio;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorLoja.Entidades;
using System.Data;
using ColetorLojaApp.Entidades;
using ColetorAndroid.Util;
using System.Collections.Generic;
using System.Linq;
using Android.Webkit;
using ColetorAndroid.Enumeradores;

namespace ColetorAndroid.ColetorLoja.Formularios
{
    [Activity(Label = "Auditoria", Icon = "@drawable/LogoLoja")]
    public class Auditoria : BaseActivity
    {
        TextView textViewOperador, textViewVersao;
        CheckBox checkBoxClassificacoesSalvas;
        Button btnSalvar, btnCancela, btnEstoque, btnPreco;
        Spinner spnClassificacoes;
        /// <summary>
        /// Raw classification rows from the database. It stays null for an offline user, and each
        /// NAuditoriaEstoque is built over it.
        /// </summary>
        DataTable dtbClassificacao;
        List<Classificacao> listaClassificacoes;
         /// <summary>
         /// Top-level classifications (parent code -1), shown as list headers; this is the set that
         /// SalvarArquivoClassificacoes writes.
         /// </summary>
         List<Classificacao> listaFiltrada;
        ArrayAdapter<Classificacao> adapter;
        ExpandableListAdapter listAdapter;
        ExpandableListView expListView;
        List<string> listDataHeader;

        /// <summary>
        /// Position of the last expanded group, used by FnClickEvents to keep only one group open;
        /// -1 means none has been expanded yet.
        /// </summary>
        int previousGroup = -1;

        Dictionary<string, List<string>> listDataChild;
        /// <summary>
        /// Each read builds a new NAuditoriaEstoque over the current dtbClassificacao, so methods
        /// that make several calls keep one instance in a local.
        /// </summary>
        public NAuditoriaEstoque Negocio
        {
            get
            {
                return new NAuditoriaEstoque(dtbClassificacao);
            }
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.layoutAuditoria);
            btnCancela = FindViewById<Button>(Resource.Id.buttonCancela);
            btnSalvar = FindViewById<Button>(Resource.Id.buttonSalvar);
            btnPreco = FindViewById<Button>(Resource.Id.buttonPreco);
            btnPreco.Text = "PREÇO";
            btnEstoque = FindViewById<Button>(Resource.Id.buttonEstoque);
            btnEstoque.Text = "ESTOQUE";
            textViewOperador = FindViewById<TextView>(Resource.Id.TextViewOperador);
            textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            // Appends to the label text already set in the layout.
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text += Rotinas.VersaoColetor;
            checkBoxClassificacoesSalvas = FindViewById<CheckBox>(Resource.Id.checkBoxClassificacoesSalvas);
            spnClassificacoes = FindViewById<Spinner>(Resource.Id.spnClassificacoes);
            expListView = FindViewById<ExpandableListView>(Resource.Id.lvExp);
            btnSalvar.Click += BtnSalvar_Click;
            btnCancela.Click += BtnCancela_Click;
            btnEstoque.Click += BtnEstoque_Click;
            btnPreco.Click += BtnPreco_Click;
            checkBoxClassificacoesSalvas.Click += CheckBoxClassificacoesSalvas_Click;
           // Must run before the adapter is built, because it is what creates listDataHeader and
           // listDataChild.
           PreencheLista();

            listAdapter = new ExpandableListAdapter(this, listDataHeader, listDataChild);
            // setting list adapter
            expListView.SetAdapter(listAdapter);

        }

        /// <summary>
        /// Rebuilds the header and child lists from listaClassificacoes. When nothing was loaded
        /// (offline user or a failed query), both lists stay empty and listaFiltrada is not
        /// assigned. Example: rows (1, no parent, "Mercearia") and (5, parent 1, "Biscoitos") give
        /// one header "Mercearia" with the child list ["Biscoitos"].
        /// </summary>
        private  void  PreencheLista()
        {

            CarregaClassificacoes();
            listDataHeader = new List<string>();
            listDataChild = new Dictionary<string, List<string>>();

            if (listaClassificacoes == null)
            {
                return;
            }

             // Missing parent codes were mapped to -1 in CarregaClassificacoes, so these entries
             // are the roots of the tree.
             listaFiltrada = listaClassificacoes.FindAll(x => x.CodigoPai == -1);

            foreach (var item in listaFiltrada)
            {
                
                listDataHeader.Add(item.Nome);

                // Classificacoes comes from FindAll, which returns an empty list rather than null,
                // so every loaded header gets an entry, possibly an empty one.
                if (item.Classificacoes != null)
                {
                    List<string> listChild = new List<string>();
                    foreach (var itemchild in item.Classificacoes)
                    {
                        listChild.Add(itemchild.Nome);
                    }
                    // The key is the header text itself. A second top-level classification with
                    // the same name makes Dictionary.Add throw.
                    listDataChild.Add(listDataHeader[listDataHeader.IndexOf(item.Nome)], listChild); // Header, Child data
                }

            }
        }
        /// <summary>
        /// Attaches the list listeners. Tapping a child or collapsing a group shows a short toast,
        /// and expanding a group collapses the one opened before, so at most one stays open.
        /// </summary>
        private void FnClickEvents()
        {
            // ListView Group click listener
            expListView.ChildClick += (object sender,
                ExpandableListView.ChildClickEventArgs e) =>
                Toast.MakeText(this, "child clicked", ToastLength.Short).Show();


            // ListView Group expanded listener
            expListView.GroupExpand += (object sender, ExpandableListView.GroupExpandEventArgs e) =>
            {
                if (e.GroupPosition != previousGroup)
                {
                    expListView.CollapseGroup(previousGroup);
                }
                previousGroup = e.GroupPosition;
            };
                

            // ListView Group collasped listener
            expListView.GroupCollapse += (object sender, ExpandableListView.GroupCollapseEventArgs e) =>
                Toast.MakeText(this, "group collapsed",
                    ToastLength.Short).Show();
        }
        /// <summary>
        /// Fills the header and child lists with fixed sample text: one header, with the Header2
        /// entries as its children.
        /// </summary>
        private void FnGetListData()
        {
            listDataHeader = new List<string>();
            listDataChild = new Dictionary<string, List<string>>();

            // Adding <i>Group Head</i> data
            listDataHeader.Add("Classificações");


            // Adding list data Child data
            List<string> Header2 = new List<string>();
            Header2.Add("Data structure");
            Header2.Add("C# Programming");
            Header2.Add("Java programming");
            Header2.Add("ADA");
            Header2.Add("Operation reserach");
            Header2.Add("OOPS with C");
            Header2.Add("C++ Programming");


            List<string> Header3 = new List<string>();
            Header3.Add("Field Theory");
            Header3.Add("Logic Design");
            Header3.Add("Analog electronics");
            Header3.Add("Network analysis");
            Header3.Add("Micro controller");
            Header3.Add("Signals and system");




            List<string> Header4 = new List<string>();
            Header4.Add("Instrumentation technology");
            Header4.Add("Dynamics of machinnes");
            Header4.Add("Energy engineering");
            Header4.Add("Design of machine");
            Header4.Add("Turbo machine");
            Header4.Add("Energy conversion");


            listDataChild.Add(listDataHeader[0], Header2); // Header, Child data
           
        }

        /// <summary>
        /// Loads classifications from the database and links each one to its children by parent
        /// code. The only await is in the catch, so the body runs synchronously and the caller sees
        /// the lists filled when the call returns. Errors are shown in a dialog and leave
        /// listaClassificacoes as it was.
        /// </summary>
        private async void CarregaClassificacoes()
        {
            try
            {
                // For an offline user the database is not queried and the block below is skipped,
                // so listaClassificacoes stays null.
                if (!Global.UsuarioLoja.UsuarioOffLine)
                {
                    dtbClassificacao = Negocio.RecuperarClassificacoes();
                }
                if (dtbClassificacao != null && !Global.UsuarioLoja.UsuarioOffLine)
                {
                    listaClassificacoes = new List<Classificacao>();

                    foreach (DataRow item in dtbClassificacao.Rows)
                    {
                        Classificacao oclass = new Classificacao();
                        // A null parent code becomes -1 through Rotinas.NZ, which marks a
                        // top-level classification.
                        oclass.CodigoPai = Convert.ToInt32(Rotinas.NZ(item["cdClassificacaoProdutoPai"], -1));
                        oclass.Codigo = Convert.ToInt32(item["cdClassificacaoProduto"]);
                        oclass.Nome = item["nmClassificacaoProduto"].ToString();
                        listaClassificacoes.Add(oclass);
                    }
                    // Each classification's children are those whose parent code is its code.
                    foreach (var oclass in listaClassificacoes)
                    {
                        // The children are the same objects held in the list, so grandchildren can
                        // be reached through them.
                        oclass.Classificacoes = listaClassificacoes.FindAll(x => x.CodigoPai == oclass.Codigo);
                    }
                }

                

            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }

        }

        /// <summary>
        /// Replaces the spinner's adapter; ArrayAdapter takes each item's text from
        /// Classificacao.ToString.
        /// </summary>
        private void PreencheAdapterClassificacao(List<Classificacao> lista)
        {
            adapter = new ArrayAdapter<Classificacao>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, lista);
            spnClassificacoes.Adapter = adapter;
        }

        /// <summary>
        /// Ticked, the spinner lists the saved classifications; unticked, it is emptied. With no
        /// saved file the box is unticked and the message of NAuditoriaEstoque is shown.
        /// </summary>
        private async void CheckBoxClassificacoesSalvas_Click(object sender, EventArgs e)
        {
            try
            {
                if (checkBoxClassificacoesSalvas.Checked)
                {
                    // ArrayAdapter needs a List, so the saved sequence is copied with ToList.
                    PreencheAdapterClassificacao(Negocio.RecuperarClassificacoesDoArquivo().ToList());
                }
                else
                {
                    PreencheAdapterClassificacao(new List<Classificacao>());
                }
            }
            catch (Exception ex)
            {
                checkBoxClassificacoesSalvas.Checked = false;
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        private async  void BtnPreco_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the price audit on top of this screen, which stays in the back stack.
                StartActivity(typeof(AuditoriaPreco));
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// Updates the stock, then writes the products of the saved classifications to the
        /// product file that the price audit reads offline.
        /// </summary>
        private async void BtnEstoque_Click(object sender, EventArgs e)
        {
            try
            {
                // One instance serves all three steps, each built over the same classification
                // table.
                NAuditoriaEstoque negocio = Negocio;
                // Runs before the products are read; if it throws, no product file is written and
                // the catch shows the message.
                negocio.AtualizarEstoque();
                // The classifications come from the saved file, not from the list on screen, so
                // this follows what was last saved with Salvar.
                var produtos = negocio.RecuperarProdutos(negocio.RecuperarClassificacoesDoArquivo()).ToList();
                negocio.SalvarArquivoProdutos(produtos);
                await Rotinas.ShowDialog(this, "Produtos salvos: " + produtos.Count, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }


        private async void BtnCancela_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes the screen without saving anything.
                Finish();
               
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }

        }

        private async void BtnSalvar_Click(object sender, EventArgs e)
        {
            try
            {
                // A saved file is replaced only when the user confirms; with none yet it is written
                // without asking.
                if (Negocio.ArquivoClassificacaoExiste())
                {
                    // The warning matches SalvarArquivoClassificacoes, which also deletes the
                    // product file. Answering NO leaves both files as they are.
                    ShowDialogResult result = await Rotinas.ShowDialog(this, "Há classificações salvas. Salvando você também vai excluir os respectivos produtos. Deseja substituir?", ShowDialogResult.YES, ShowDialogResult.NO, "Coletor");
                    if (result == ShowDialogResult.YES)
                    {
                        SalvarArquivoClassificacoes();
                    }
                }
                else
                {
                    SalvarArquivoClassificacoes();
                }

            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }

        }

        /// <summary>
        /// Writes the tree shown (the top-level classifications with their children) and deletes
        /// the products saved for the previous one.
        /// </summary>
        private void SalvarArquivoClassificacoes()
        {
            // A single instance serves both steps.
            NAuditoriaEstoque negocio = Negocio;
            negocio.GerarArquivo(listaFiltrada);
            // Runs only after GerarArquivo returns; if writing the classifications throws, the old
            // product file remains.
            negocio.ApagarArquivoProdutos();
        }
    }
}
