/*
 * An Android screen that looks up a product by its EAN and links an electronic shelf label to it,
 * or unlinks a label, through one of two label systems chosen by a stored parameter. OnCreate
 * builds the layout, loads the connection parameters into the string fields and wires the search
 * and unlink buttons. A successful search stores the product in produtoAtual, fills the price
 * views and then tries at once to link whatever label code is in the label box. Link and unlink
 * switch on _sistema to per-system routines, which disable the controls during the call and report
 * every outcome in a dialog. Scanner reads go to whichever text box has focus.
 */
using Android.App;
using Android.OS;
using Android.Views;
using ColetorAndroid.Base;
using System;
using Android.Widget;
using ColetorAndroid.Util;
using Android.Content.PM;
using ColetorAndroid.Enumeradores;
using ColetorAndroid.ColetorLoja.Entidades;
using System.Collections.Generic;
using ColetorAndroid.ColetorLoja.Negocio;
using Newtonsoft.Json;
using ColetorAndroid.Api;
using ColetorAndroid.ColetorLoja.Entidades.EtiquetaEletronicaHanshow;
using System.Net.Http;
using ColetorAndroid.Models;
using System.Linq;
using System.Threading.Tasks;
using ColetorLojaApp.Entidades;

namespace ColetorAndroid.ColetorLoja.Formularios
{
    [Activity(Label = "EtiquetaEletronica", Icon = "@drawable/LogoLoja")]
	public class EtiquetaEletronica : BaseActivity
    {
		TextView textViewOperador;
		TextView textViewVersao;
		Button btnOk;
        Button btnCancela;
        Button btnVincula;
        Button btnDesvincula;
        Button btnMeio;
        Button btnImprimirViaBlueTooh;
        EditText editTextEtiquetaEletronica;
        EditText editTextEAN;
        TextView textViewNmProduto;
        TextView textViewCodigoEAN;
        TextView textViewValorNormal;
        TextView textViewValorPromocao;
        TextView textViewValorFidelidade;
        TextView textViewEstoque;
        TextView textViewAtacado;
        TextView textViewValorAtacado;
        TextView textViewAtacado2;
        TextView textViewValorAtacado2;
        TextView textViewAtacado3;
        TextView textViewValorAtacado3;
        /// <summary>
        /// The product from the last successful search. BuscarProduto sets it to null before each
        /// search, so a failed search leaves nothing to link, and both link routines refuse to run
        /// while it is null.
        /// </summary>
        Produto produtoAtual = null;
        /// <summary>
        /// Picks the label system. The link and unlink switches compare it after ToUpper, so the
        /// stored parameter matches in any letter case.
        /// </summary>
        string _sistema = "";
        /// <summary>
        /// Base address handed to both label system clients.
        /// </summary>
        string _urlBase = "";
        string _codigoLoja = "";
        /// <summary>
        /// This and _senha are sent as the login of the label service on every link or unlink call.
        /// </summary>
        string _usuario = "";
        string _senha = "";
        /// <summary>
        /// Used only by the second system, both in the request body and in the endpoint path.
        /// </summary>
        string _customerCode = "";

        /// <summary>
        /// Order matters here: the views must be found before anything touches them, and the
        /// parameters are read before any button can start a call.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.EtiquetaEletronica);
                TrataControlesLayout();
                // Offline operators get a dialog and the activity is finished, because both label
                // systems need network calls.
                if (Global.UsuarioLoja.UsuarioOffLine)
                {
                    await Rotinas.ShowDialog(this, "Para utilizar essa funcionalidade é necessário estar ONLINE!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                    Finish();
                }
                BuscaParametros();
                // Cancel goes back to MenuLoja and closes this screen, so pressing Back from the
                // menu does not return here.
                btnCancela.Click += delegate
                {
                    StartActivity(typeof(MenuLoja));
                    Finish();
                    return;
                };
                // Only search and the middle button are wired. The middle button does the
                // unlinking, because the dedicated link and unlink buttons are hidden in
                // TrataControlesLayout.
                btnOk.Click += BtnOk_Click;
                btnMeio.Click += BtnMeio_Click;
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                Finish();
            }
        }

        /// <summary>
        /// Reads six parameters for the current company and branch from Banco. A throw at any read
        /// shows one message, and the fields read before the failure keep their values while the
        /// rest stay at their empty defaults. Being async void, it is not awaited by OnCreate.
        /// </summary>
        private async void BuscaParametros()
        {
            try
            {
                _sistema = Rotinas.GetParametro("SistemaEtiquetaEletronica", Banco.CdEmpresa, Banco.CdEmpresaFilial);
                _urlBase = Rotinas.GetParametro("DiretorioEtiquetaEletronica", Banco.CdEmpresa, Banco.CdEmpresaFilial);
                _codigoLoja = Rotinas.GetParametro("EtiqEletronicaCodigoLoja", Banco.CdEmpresa, Banco.CdEmpresaFilial);
                _usuario = Rotinas.GetParametro("EtiqEletronicaUsuario", Banco.CdEmpresa, Banco.CdEmpresaFilial);
                _senha = Rotinas.GetParametro("EtiqEletronicaSenha", Banco.CdEmpresa, Banco.CdEmpresaFilial);
                _customerCode = Rotinas.GetParametro("DiretorioEtiquetaEletronicaAux", Banco.CdEmpresa, Banco.CdEmpresaFilial);
            }
            catch
            {
                await Rotinas.ShowDialog(this, "Parâmetros do Sistema de Etiqueta não configurados!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// Passing true disables the search, cancel and unlink buttons and both text boxes while a
        /// label call is in progress. Passing false enables them again. The hidden link and unlink
        /// buttons are not touched.
        /// </summary>
        private void TravaControles(bool trava)
        {
            btnOk.Enabled = !trava;
            btnCancela.Enabled = !trava;
            btnMeio.Enabled = !trava;
            editTextEAN.Enabled = !trava;
            editTextEtiquetaEletronica.Enabled = !trava;
        }

        /// <summary>
        /// The operator name and app version are appended with +=, so any text the layout already
        /// has stays in front as a caption. The button captions are set here, which turns btnOk
        /// into the search action and btnMeio into the unlink action.
        /// </summary>
        private void TrataControlesLayout()
        {
            textViewOperador = FindViewById<TextView>(Resource.Id.textViewOperador);
			textViewVersao = FindViewById<TextView>(Resource.Id.textViewVersao);
            textViewOperador.Text += Rotinas.NomeOperador(Global.cdOperador);
            textViewVersao.Text += Rotinas.VersaoColetor;
            btnCancela = FindViewById<Button>(Resource.Id.btnCancela);
            btnOk = FindViewById<Button>(Resource.Id.btnOk);
            btnVincula = FindViewById<Button>(Resource.Id.btnVincula);
            btnDesvincula = FindViewById<Button>(Resource.Id.btnDesvincula);
            btnMeio = FindViewById<Button>(Resource.Id.btnMeio);
            editTextEAN = FindViewById<EditText>(Resource.Id.editTextEAN);
            editTextEtiquetaEletronica = FindViewById<EditText>(Resource.Id.editTextEtiquetaEletronica);
            textViewNmProduto = FindViewById<TextView>(Resource.Id.textViewNmProduto);
            textViewCodigoEAN = FindViewById<TextView>(Resource.Id.textViewCodigoEAN);
            textViewValorNormal = FindViewById<TextView>(Resource.Id.textViewValorNormal);
            textViewValorPromocao = FindViewById<TextView>(Resource.Id.textViewValorPromocao);
            textViewValorFidelidade = FindViewById<TextView>(Resource.Id.textViewValorFidelidade);
            textViewEstoque = FindViewById<TextView>(Resource.Id.textViewEstoque);
            textViewAtacado = FindViewById<TextView>(Resource.Id.textViewAtacado);
            textViewValorAtacado = FindViewById<TextView>(Resource.Id.textViewValorAtacado);
            textViewAtacado2 = FindViewById<TextView>(Resource.Id.textViewAtacado2);
            textViewValorAtacado2 = FindViewById<TextView>(Resource.Id.textViewValorAtacado2);
            textViewAtacado3 = FindViewById<TextView>(Resource.Id.textViewAtacado3);
            textViewValorAtacado3 = FindViewById<TextView>(Resource.Id.textViewValorAtacado3);
            btnImprimirViaBlueTooh = FindViewById<Button>(Resource.Id.btnImprimirViaBlueTooh);

            btnImprimirViaBlueTooh.Visibility = ViewStates.Gone;
            btnVincula.Visibility = ViewStates.Gone;
            btnDesvincula.Visibility = ViewStates.Gone;
            btnVincula.Text = "VINCULAR";
            btnDesvincula.Text = "DESVINCULAR";
            btnMeio.Text = "DESVINC.";
            btnOk.Text = "BUSCAR";
        }

        /// <summary>
        /// Handles the visible unlink button. Exceptions from DesvinculaEtiqueta, including the one
        /// for an unconfigured system, end up in a dialog here.
        /// </summary>
        private async void BtnMeio_Click(object sender, EventArgs e)
        {
            try
            {
                await DesvinculaEtiqueta();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        private async void BtnDesvincula_Click(object sender, EventArgs e)
        {
            try
            {
                await DesvinculaEtiqueta();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        private async void BtnVincula_Click(object sender, EventArgs e)
        {
            try
            {
                await VinculaEtiqueta();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// Dispatches a link request to the routine for the configured system. The try/finally
        /// makes sure the controls are enabled again even when the call fails. Any other system
        /// value throws, and because the throw comes before RequestFocus, focus is left where it
        /// was.
        /// </summary>
        private async Task VinculaEtiqueta()
        {
            switch (_sistema.ToUpper())
            {
                case "ELGIN":
                    {
                        // If the vendor call throws, the finally still enables the controls and
                        // the exception goes up to the caller's catch, which shows it.
                        TravaControles(true);
                        try
                        {
                            await VinculaEtiquetaElgin();
                        }
                        finally
                        {
                            TravaControles(false);
                        }
                    }
                    break;
                case "HANSHOW":
                    {
                        TravaControles(true);
                        try
                        {
                            await VinculaEtiquetaHanshow();
                        }
                        finally
                        {
                            TravaControles(false);
                        }
                    }
                    break;
                default:
                    {
                        throw new Exception("Sistema de Etiqueta não configurado!");
                    }
            }
            editTextEtiquetaEletronica.RequestFocus();
        }

        /// <summary>
        /// Only the first system has an unlink routine, so any other value, the second system
        /// included, throws the "not configured" exception. A null parameter is turned into an
        /// empty string first, so it reaches the default branch instead of failing inside ToUpper.
        /// </summary>
        private async Task DesvinculaEtiqueta()
        {
            switch ((_sistema ?? string.Empty).ToUpper())
            {
                case "ELGIN":
                    {
                        TravaControles(true);
                        try
                        {
                            await DesvinculaEtiquetaElgin();
                        }
                        finally
                        {
                            TravaControles(false);
                        }
                    }
                    break;
                default:
                    {
                        throw new Exception("Sistema de Etiqueta não configurado!");
                    }
            }
            editTextEtiquetaEletronica.RequestFocus();
        }

        /// <summary>
        /// Requires a searched product and a label code that is non-empty and numeric. It sends one
        /// login and a one-item batch that pairs the label id with the product EAN, and then checks
        /// the reply at two levels: the batch code first, then the code for this label. Each
        /// failure path shows its own message and clears the field the user has to fill in again.
        /// </summary>
        private async Task VinculaEtiquetaElgin()
        {
            if (produtoAtual != null)
            {
                if (!string.IsNullOrEmpty(editTextEtiquetaEletronica.Text) && Rotinas.IsNumeric(editTextEtiquetaEletronica.Text))
                {
                    var login = new LoginElgin { username = _usuario, password = _senha };
                    var loginJson = JsonConvert.SerializeObject(login);
                    // The SKU sent to the label system is the product EAN as a string, so the
                    // product must be registered there under that EAN.
                    var etiqElgin = new EtiquetaEletronicaElgin { storeCode = _codigoLoja, eslId = editTextEtiquetaEletronica.Text, goodsSku = produtoAtual.EAN.ToString() };
                    var arrayEtiquetasElgin = new List<EtiquetaEletronicaElgin>();
                    arrayEtiquetasElgin.Add(etiqElgin);
                    var etiquetaJson = JsonConvert.SerializeObject(arrayEtiquetasElgin);
                    var etiquetaApiElgin = new ElginEE();
                    // The client returns null when the login fails, so null is reported as a
                    // parameter problem and not as a link failure.
                    var returnResult = await etiquetaApiElgin.PostBindComLoginAsync(_urlBase, loginJson, etiquetaJson);
                    if (returnResult == null)
                    {
                        await Rotinas.ShowDialog(this, "Não foi possível efetuar login, verifique os dados parametrizados!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                    }
                    else
                    {
                        // A batch code other than 1001 means the whole request was rejected, and
                        // the label box is cleared.
                        if (returnResult.resultCode == 1001)
                        {
                            // Picks this label's own result out of the batch reply. If no entry
                            // matches, FirstOrDefault gives null and the label counts as rejected.
                            BindDataResultElgin res = returnResult.data.Where(x => x.eslId == etiqElgin.eslId).FirstOrDefault();
                            if (res?.resultCode == 1001)
                            {
                                await Rotinas.ShowDialog(this, "Etiqueta vinculada com sucesso!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                                editTextEtiquetaEletronica.Text = string.Empty;
                                editTextEAN.RequestFocus();
                            }
                            else
                            {
                                // The batch was accepted but this label was not, and the code
                                // reports that as an unknown product. It clears the EAN box rather
                                // than the label box.
                                await Rotinas.ShowDialog(this, "O código do produto não foi encontrado no sistema da etiqueta!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                                editTextEAN.RequestFocus();
                                editTextEAN.Text = string.Empty;
                            }
                        }
                        else
                        {
                            await Rotinas.ShowDialog(this, "Não foi possível vincular a etiqueta!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                            editTextEtiquetaEletronica.RequestFocus();
                            editTextEtiquetaEletronica.Text = string.Empty;
                        }
                    }
                }
                else
                {
                    await Rotinas.ShowDialog(this, "Código de etiqueta inválido!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                    editTextEtiquetaEletronica.RequestFocus();
                    editTextEtiquetaEletronica.Text = string.Empty;
                }
            }
            else
            {
                await Rotinas.ShowDialog(this, "Favor buscar um produto primeiro!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                editTextEAN.RequestFocus();
                editTextEAN.Text = string.Empty;
            }
        }

        /// <summary>
        /// Unlinking needs no product. Only the store code and label id are sent, and the result is
        /// judged by the batch code alone. When unlinking fails, unlike linking, the label text is
        /// left in the box.
        /// </summary>
        private async Task DesvinculaEtiquetaElgin()
        {
            if (!string.IsNullOrEmpty(editTextEtiquetaEletronica.Text) && Rotinas.IsNumeric(editTextEtiquetaEletronica.Text))
            {
                var login = new LoginElgin { username = _usuario, password = _senha };
                var loginJson = JsonConvert.SerializeObject(login);
                var etiqElgin = new EtiquetaEletronicaElgin { storeCode = _codigoLoja, eslId = editTextEtiquetaEletronica.Text };
                var arrayEtiquetasElgin = new List<EtiquetaEletronicaElgin>();
                arrayEtiquetasElgin.Add(etiqElgin);
                var etiquetaJson = JsonConvert.SerializeObject(arrayEtiquetasElgin);
                var etiquetaApiElgin = new ElginEE();
                var returnApi = await etiquetaApiElgin.PostUnbindComLoginAsync(_urlBase, loginJson, etiquetaJson);
                if (returnApi == null)
                {
                    await Rotinas.ShowDialog(this, "Não foi possível efetuar login, verifique os dados parametrizados!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                }
                else
                {
                    if (returnApi.resultCode == 1001)
                    {
                        await Rotinas.ShowDialog(this, "Etiqueta desvinculada com sucesso!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        editTextEtiquetaEletronica.Text = string.Empty;
                        editTextEAN.RequestFocus();
                    }
                    else
                    {
                        await Rotinas.ShowDialog(this, "Não foi possível desvincular a etiqueta!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        editTextEtiquetaEletronica.RequestFocus();
                    }
                }
            }
            else
            {
                await Rotinas.ShowDialog(this, "Código de etiqueta inválido!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                editTextEtiquetaEletronica.RequestFocus();
            }
        }


        /// <summary>
        /// Guard clauses check the same preconditions as the other link routine, a searched product
        /// and a numeric label code, before any network call is made.
        /// </summary>
        private async Task VinculaEtiquetaHanshow()
        {
            if (produtoAtual == null)
            {
                await Rotinas.ShowDialog(this, "Favor buscar um produto primeiro!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                editTextEAN.RequestFocus();
                editTextEAN.Text = string.Empty;
                return;
            }
            if (string.IsNullOrEmpty(editTextEtiquetaEletronica.Text) || !Rotinas.IsNumeric(editTextEtiquetaEletronica.Text))
            {
                await Rotinas.ShowDialog(this, "Código de etiqueta inválido!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                editTextEtiquetaEletronica.RequestFocus();
                editTextEtiquetaEletronica.Text = string.Empty;
                return;
            }

            // This client gets the base address and credentials when it is built. The other
            // system's client receives them with each call instead.
            var etiquetaApi = new HanshowEE(_urlBase, _usuario, _senha);
            // A one-item batch with a fixed batch number of "1". The store codes appear both at
            // batch level and on the item, and the item carries the BIND command with the EAN as
            // its SKU.
            Bind bind = new Bind()
            {
                BatchNo = "1",
                CustomerStoreCode = _customerCode,
                StoreCode = _codigoLoja,
                Items = new BindItem[]
                {
                    new BindItem
                    {
                        CustomerStoreCode = _customerCode,
                        EslId = editTextEtiquetaEletronica.Text,
                        IISCOMMAND = "BIND",
                        Sku = produtoAtual.EAN.ToString(),
                        StoreCode = _codigoLoja
                    }
                }
            };
            var etiquetaJson = JsonConvert.SerializeObject(bind);

            // Builds the path from the customer code and store code, for example "C1" and "10"
            // give "/integration/C1/10".
            var urlEndpoint = "/integration/" + _customerCode + "/" + _codigoLoja;
            HttpResponseMessage bindResponse = await etiquetaApi.BindEtiquetas(urlEndpoint, etiquetaJson);
            if (!bindResponse.IsSuccessStatusCode)
            {
                // On a non-success status the body is parsed as ResponseErrorMessage. A body that
                // is empty or not JSON gives no server message, and the failure is shown without it.
                var bindResponseBody = await bindResponse.Content.ReadAsStringAsync();
                ResponseErrorMessage bindResponseErrorMessage = null;
                try
                {
                    bindResponseErrorMessage = JsonConvert.DeserializeObject<ResponseErrorMessage>(bindResponseBody);
                }
                catch (JsonException)
                {
                }
                // When there is no parsed message, the null concatenates as empty text and the
                // dialog shows only the generic text followed by the separator.
                await Rotinas.ShowDialog(this, "Não foi possível vincular a etiqueta! | " + bindResponseErrorMessage?.Message + " ", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                editTextEtiquetaEletronica.RequestFocus();
                editTextEtiquetaEletronica.Text = string.Empty;
                return;
            }

            // Any success status counts as linked. The body of a successful reply is not read.
            await Rotinas.ShowDialog(this, "Etiqueta vinculada com sucesso!", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");

            editTextEtiquetaEletronica.Text = string.Empty;
            editTextEAN.RequestFocus();
        }

        /// <summary>
        /// Saves the current product as JSON under the key "produtoAtual". When no product has been
        /// searched, the stored text is the JSON literal null.
        /// </summary>
        protected override async void OnSaveInstanceState(Bundle outState)
        {
            try
            {
                var stringProdutoAtual = JsonConvert.SerializeObject(produtoAtual);
                outState.PutString("produtoAtual", stringProdutoAtual);
                base.OnSaveInstanceState(outState);
            } catch(Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// BuscarProduto is async void and handles its own errors in its own catch block.
        /// </summary>
        private async void BtnOk_Click(object sender, System.EventArgs e)
        {
            try
            {
                BuscarProduto();
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// Clears the views and the current product first, then looks up the EAN through
        /// NAuditoriaPreco. Only an EAN that is non-empty and numeric is searched. An empty or
        /// non-numeric value just shows "Informe um produto." If the EAN is numeric but too large
        /// for a long, Convert.ToInt64 throws an OverflowException, which the catch shows after
        /// clearing the EAN box.
        /// </summary>
        private async void BuscarProduto()
        {
            try
            {
                LimparCampos();
                produtoAtual = null;
                if (!string.IsNullOrEmpty(editTextEAN.Text) && Rotinas.IsNumeric(editTextEAN.Text))
                {
                    NAuditoriaPreco oNAuditoriaPreco = new NAuditoriaPreco();
                    produtoAtual = oNAuditoriaPreco.RecuperarProduto(Convert.ToInt64(editTextEAN.Text));
                    if (produtoAtual == null)
                    {
                        editTextEAN.RequestFocus();
                        // On not found, the typed EAN is left in the box so it can be corrected.
                        await Rotinas.ShowDialog(this, "Produto não encontrado.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
                        return;
                    }
                    PreencheCampos();
                    // The EAN box is cleared after a hit, since the EAN is now shown in
                    // textViewCodigoEAN. Focus moves to the label box for the next scan.
                    editTextEAN.Text = string.Empty;
                    editTextEtiquetaEletronica.RequestFocus();
                    // Linking starts straight after a successful search with whatever is in the
                    // label box. Its exceptions, including the unknown-vendor one, are caught here.
                    await VinculaEtiqueta();
                    return;
                }
                editTextEAN.RequestFocus();
                await Rotinas.ShowDialog(this, "Informe um produto.", ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
            catch (Exception ex)
            {
                editTextEAN.Text = string.Empty;
                editTextEAN.RequestFocus();
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }

        /// <summary>
        /// Money values use the "c" format, so the symbol and separators follow the device culture.
        /// In stock, the format "###,###,##0.###" shows at most three decimals: 1234.5 becomes
        /// "1,234.5" under en-US and "1.234,5" under pt-BR.
        /// </summary>
        private void PreencheCampos()
        {
            textViewNmProduto.Text = produtoAtual.NomeProduto;
            textViewCodigoEAN.Text = produtoAtual.EAN.ToString();
            textViewValorNormal.Text = string.Format("{0:c}", produtoAtual.Preco);
            textViewEstoque.Text = string.Format("{0:###,###,##0.###}", produtoAtual.Estoque);
            // The end date, as dd/MM/yy, is shown only when a promotion price exists. Otherwise
            // the zero price is shown on its own.
            if (produtoAtual.PrecoPromocao > 0)
            {
                textViewValorPromocao.Text = string.Format("{0:c} até {1:dd/MM/yy}", produtoAtual.PrecoPromocao, produtoAtual.FimPromocao);
            }
            else
            {
                textViewValorPromocao.Text = string.Format("{0:c}", produtoAtual.PrecoPromocao);
            }
            // A non-zero branch loyalty price wins. A zero branch value falls back to the general
            // loyalty price.
            if (produtoAtual.PromocaoFidelidadeFilial == 0)
            {
                textViewValorFidelidade.Text = string.Format("{0:c}", produtoAtual.PromocaoFidelidade);
            }
            else
            {
                textViewValorFidelidade.Text = string.Format("{0:c}", produtoAtual.PromocaoFidelidadeFilial);
            }
            // A wholesale tier is written only when both its quantity and price are positive. For
            // example, quantity 6 and price 4.5 give "6 x $4.50" under en-US.
            if (produtoAtual.AtacadoQtde1 > 0 && produtoAtual.AtacadoPreco1 > 0)
            {
                textViewValorAtacado.Text = string.Format("{1} x {0:c}", produtoAtual.AtacadoPreco1, produtoAtual.AtacadoQtde1.ToString());
            }
            // The visibility depends on the text, and LimparCampos emptied all tiers before this
            // call, so a tier that was not written stays hidden. Its caption follows the same
            // visibility.
            textViewValorAtacado.Visibility = string.IsNullOrEmpty(textViewValorAtacado.Text) ? ViewStates.Gone : ViewStates.Visible;
            textViewAtacado.Visibility = textViewValorAtacado.Visibility;
            if (produtoAtual.AtacadoQtde2 > 0 && produtoAtual.AtacadoPreco2 > 0)
            {
                textViewValorAtacado2.Text = string.Format("{1} x {0:c}", produtoAtual.AtacadoPreco2, produtoAtual.AtacadoQtde2.ToString());
            }
            textViewValorAtacado2.Visibility = string.IsNullOrEmpty(textViewValorAtacado2.Text) ? ViewStates.Gone : ViewStates.Visible;
            textViewAtacado2.Visibility = textViewValorAtacado2.Visibility;
            if (produtoAtual.AtacadoQtde3 > 0 && produtoAtual.AtacadoPreco3 > 0)
            {
                textViewValorAtacado3.Text = string.Format("{1} x {0:c}", produtoAtual.AtacadoPreco3, produtoAtual.AtacadoQtde3.ToString());
            }
            textViewValorAtacado3.Visibility = string.IsNullOrEmpty(textViewValorAtacado3.Text) ? ViewStates.Gone : ViewStates.Visible;
            textViewAtacado3.Visibility = textViewValorAtacado3.Visibility;
        }

        /// <summary>
        /// Only text is reset here. Visibility of the wholesale rows is recomputed by
        /// PreencheCampos on the next successful search.
        /// </summary>
        private void LimparCampos()
        {
            textViewNmProduto.Text = string.Empty;
            textViewCodigoEAN.Text = string.Empty;
            textViewValorNormal.Text = string.Empty;
            textViewValorPromocao.Text = string.Empty;
            textViewValorFidelidade.Text = string.Empty;
            textViewEstoque.Text = string.Empty;
            textViewValorAtacado.Text = string.Empty;
            textViewValorAtacado2.Text = string.Empty;
            textViewValorAtacado3.Text = string.Empty;
        }

        /// <summary>
        /// Routes a barcode read to the focused box. With iniciarLeitor true it waits for a scan
        /// first. Otherwise the text already in the EAN box is searched as it is.
        /// </summary>
        protected async override void LerCodigosDeBarras(bool iniciarLeitor)
        {
            try
            {
                if (editTextEAN.IsFocused)
                {
                    if (iniciarLeitor)
                    {
                        string leitura = await Rotinas.Scanner();
                        editTextEAN.Text = Rotinas.NZ(leitura, string.Empty).ToString();
                    }
                    // A search also triggers linking, so scanning a label first and a product
                    // second links them in one pass.
                    BuscarProduto();
                    return;
                }
                if (editTextEtiquetaEletronica.IsFocused)
                {
                    if (iniciarLeitor)
                    {
                        // After a label scan, focus moves to the EAN box, so the next read is
                        // taken as a product and its search links the label just scanned.
                        string leitura = await Rotinas.Scanner();
                        editTextEtiquetaEletronica.Text = Rotinas.NZ(leitura, string.Empty).ToString();
                        editTextEAN.RequestFocus();
                    }
                }
            }
            catch (Exception ex)
            {
                await Rotinas.ShowDialog(this, "Não foi possivel ler o Código de Barras\n" + ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }
    }
}
