using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Text;
using Android.Widget;
using ColetorAndroid.Base;
using ColetorAndroid.ColetorWMS.Classes;
using ColetorAndroid.Dal;
using ColetorAndroid.Enumeradores;

namespace ColetorAndroid.Util
{
    /// <summary>
    /// Rotinas comuns a todos os módulos: diálogos, leitura de etiquetas, parâmetros, log e
    /// registro do coletor.
    /// </summary>
    public static class Rotinas
    {
        /// <summary>Máscaras (3 primeiros dígitos) dos códigos internos de 12 dígitos.</summary>
        public static class MascaraCodigo12
        {
            public const string UMA = "996";
        }

        /// <summary>
        /// Mostra uma mensagem com até dois botões (os textos vêm do [Description] de cada valor;
        /// NONE não mostra o segundo) e devolve o botão tocado.
        /// </summary>
        public static Task<ShowDialogResult> ShowDialog(Activity activity, string mensagem, ShowDialogResult botao1 = ShowDialogResult.OK, ShowDialogResult botao2 = ShowDialogResult.NONE, string titulo = "Coletor")
        {
            var resultado = new TaskCompletionSource<ShowDialogResult>();
            var builder = new AlertDialog.Builder(activity)
                .SetTitle(titulo)
                .SetMessage(mensagem)
                .SetCancelable(false)
                .SetPositiveButton(Descricao(botao1), (s, e) => resultado.TrySetResult(botao1));
            if (botao2 != ShowDialogResult.NONE)
                builder.SetNegativeButton(Descricao(botao2), (s, e) => resultado.TrySetResult(botao2));
            builder.Show();
            return resultado.Task;
        }

        static string Descricao(ShowDialogResult valor) =>
            typeof(ShowDialogResult).GetField(valor.ToString()).GetCustomAttribute<DescriptionAttribute>()?.Description ?? valor.ToString();

        /// <summary>Pede um texto num diálogo. Devolve null quando cancelado.</summary>
        public static Task<string> PegaTexto(Activity activity, string titulo, string caption = "Coletor", string inicial = "", InputTypes tipo = InputTypes.ClassText)
        {
            var resultado = new TaskCompletionSource<string>();
            var campo = new EditText(activity) { Text = inicial, InputType = tipo };
            new AlertDialog.Builder(activity)
                .SetTitle(caption)
                .SetMessage(titulo)
                .SetView(campo)
                .SetCancelable(false)
                .SetPositiveButton(Descricao(ShowDialogResult.OK), (s, e) => resultado.TrySetResult(campo.Text))
                .SetNegativeButton(Descricao(ShowDialogResult.CANCEL), (s, e) => resultado.TrySetResult(null))
                .Show();
            campo.RequestFocus();
            return resultado.Task;
        }

        /// <summary>
        /// Pede um número num diálogo. Devolve 0 quando cancelado ou quando o texto não é um número.
        /// </summary>
        /// <param name="aceitaDecimais">Aceita casas decimais; sem ele só números inteiros valem.</param>
        /// <param name="ocultaDigitos">Esconde o que é digitado, como numa senha.</param>
        public static async Task<decimal> PegaNumero(Activity activity, string titulo, bool aceitaDecimais = false, string caption = "Coletor", string inicial = "", bool ocultaDigitos = false)
        {
            string texto = await PegaTexto(activity, titulo, caption, inicial, InputTypes.ClassNumber
                | (aceitaDecimais ? InputTypes.NumberFlagDecimal : 0)
                | (ocultaDigitos ? InputTypes.NumberVariationPassword : 0));
            if (texto == null)
                return 0;
            var estilo = aceitaDecimais ? NumberStyles.Number : NumberStyles.None;
            return decimal.TryParse(aceitaDecimais ? texto.Replace(',', '.') : texto, estilo, CultureInfo.InvariantCulture, out decimal numero) ? numero : 0;
        }

        /// <summary>O valor padrão quando o valor é nulo ou DBNull.</summary>
        public static object NZ(object valor, object padrao)
        {
            return valor == null || valor is DBNull ? padrao : valor;
        }

        /// <summary>A versão do pacote (versionName do manifesto).</summary>
        public static string VersaoColetor =>
            Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;

        /// <summary>Código e nome do operador logado (gravados no login).</summary>
        public static string NomeOperador(int cdOperador)
        {
            return string.Format("{0} - {1}", cdOperador, Global.NmOperador);
        }

        /// <summary>O valor de um parâmetro de tbSolParametro; null quando não existe.</summary>
        public static string GetParametro(string nome, int cdEmpresa, int cdPessoaFilial)
        {
            DataTable dt = Dados.SelectSQL(
                "select valor from tbSolParametro where nmParametro = @nome and cdEmpresa = @cdEmpresa and cdPessoaFilial = @cdPessoaFilial", "tbSolParametro",
                new[] { new SqlParameter("@nome", nome), new SqlParameter("@cdEmpresa", cdEmpresa), new SqlParameter("@cdPessoaFilial", cdPessoaFilial) });
            return dt.Rows.Count == 0 ? null : NZ(dt.Rows[0]["valor"], null)?.ToString();
        }

        public static object Get_IntentGlobal(string chave, object padrao = null)
        {
            return Global.ObjsIntent.TryGetValue(chave, out object valor) ? valor : padrao;
        }

        public static void ChamaFocoParaEditText(Activity activity, EditText editText, bool limpar = false)
        {
            if (limpar)
                editText.Text = string.Empty;
            editText.RequestFocus();
        }

        /// <summary>Só dígitos.</summary>
        public static bool IsNumeric(string texto)
        {
            return !string.IsNullOrEmpty(texto) && texto.All(char.IsDigit);
        }

        /// <summary>
        /// Lê um código de barras pela câmera: tira a foto e o ZXing lê o código nela. Null quando
        /// a foto é cancelada ou não tem código legível.
        /// </summary>
        public static Task<string> Scanner()
        {
            return BaseActivity.Atual.LerPelaCamera();
        }

        /// <summary>Lê o código de barras de uma foto; null quando não há nenhum legível.</summary>
        internal static string LerCodigoDaFoto(Bitmap foto)
        {
            int[] pixels = new int[foto.Width * foto.Height];
            foto.GetPixels(pixels, 0, foto.Width, 0, 0, foto.Width, foto.Height);
            byte[] bytes = new byte[pixels.Length * 4];
            Buffer.BlockCopy(pixels, 0, bytes, 0, bytes.Length);
            var fonte = new ZXing.RGBLuminanceSource(bytes, foto.Width, foto.Height, ZXing.RGBLuminanceSource.BitmapFormat.BGRA32);
            var leitor = new ZXing.BarcodeReaderGeneric { AutoRotate = true };
            leitor.Options.TryHarder = true;
            return leitor.Decode(fonte)?.Text;
        }

        /// <summary>
        /// Desenha o código de barras: EAN-13 para 13 dígitos, senão um Code 128, que aceita
        /// qualquer tamanho.
        /// </summary>
        public static Bitmap GerarImagenEAN(int largura, int altura, string codigo)
        {
            var escritor = new ZXing.BarcodeWriterPixelData
            {
                Format = codigo.Length == 13 && IsNumeric(codigo) ? ZXing.BarcodeFormat.EAN_13 : ZXing.BarcodeFormat.CODE_128,
                Options = new ZXing.Common.EncodingOptions { Width = largura, Height = altura, Margin = 0, PureBarcode = true }
            };
            var dados = escritor.Write(codigo);
            int[] pixels = new int[dados.Width * dados.Height];
            Buffer.BlockCopy(dados.Pixels, 0, pixels, 0, dados.Pixels.Length);
            Bitmap bitmap = Bitmap.CreateBitmap(dados.Width, dados.Height, Bitmap.Config.Argb8888);
            bitmap.SetPixels(pixels, 0, dados.Width, 0, 0, dados.Width, dados.Height);
            return bitmap;
        }

        /// <summary>
        /// Converte o texto de um código em número: um código de 12 dígitos começa pela máscara
        /// (ex.: "996" das U.M.A.s) e o resto é o código; um número de até 9 dígitos é o próprio
        /// código; qualquer outro texto dá 0.
        /// </summary>
        public static int ConverteCodigo12(string codigo, string mascara)
        {
            codigo = (codigo ?? "").Trim();
            if (!IsNumeric(codigo))
                return 0;
            if (codigo.Length == 12)
                return codigo.StartsWith(mascara) ? int.Parse(codigo.Substring(mascara.Length)) : 0;
            return codigo.Length <= 9 ? int.Parse(codigo) : 0;
        }

        /// <summary>Lê a etiqueta de endereço do WMS: BAIRRO-ENDERECO.</summary>
        public static EnderecoWMS LeEtiquetaEndereco(string etiqueta)
        {
            string[] partes = (etiqueta ?? "").Trim().Split('-');
            if (partes.Length != 2 || partes.Any(p => p.Trim().Length == 0))
                throw new Exception("Etiqueta de endereço inválida: " + etiqueta);
            return new EnderecoWMS { Bairro = partes[0].Trim(), Endereco = partes[1].Trim() };
        }

        /// <summary>
        /// O código do produto numa etiqueta de balança (EAN-13 que começa com 2): os
        /// tamanhoCodigo dígitos depois do 2.
        /// </summary>
        public static long ExtraiEanDaEtiqueta(string etiqueta, int tamanhoCodigo)
        {
            return long.Parse(etiqueta.Substring(1, tamanhoCodigo));
        }

        /// <summary>
        /// O peso de uma etiqueta de balança: os dígitos entre o código do produto e o dígito
        /// verificador, com decimaisPeso casas. Quando a balança imprime o preço (balancaPreco),
        /// esses dígitos são o preço em centavos, e o peso é o preço dividido pelo preço unitário
        /// do produto.
        /// </summary>
        /// <param name="avisaErro">Mostra o erro num diálogo e devolve 0, em vez de lançar a exceção.</param>
        /// <param name="confirmaPeso">Pede ao operador que confirme o peso lido; NÃO devolve 0.</param>
        public static async Task<decimal> ExtraiPesoDaEtiqueta(Activity activity, string etiqueta, int tamanhoCodigo, bool balancaPreco, int decimaisPeso, bool avisaErro, bool confirmaPeso)
        {
            decimal peso;
            try
            {
                if (etiqueta == null || etiqueta.Length != 13 || etiqueta[0] != '2' || !IsNumeric(etiqueta))
                    throw new Exception("Etiqueta de balança inválida: " + etiqueta);
                decimal valor = decimal.Parse(etiqueta.Substring(1 + tamanhoCodigo, 12 - 1 - tamanhoCodigo));
                if (balancaPreco)
                {
                    long cdEAN = ExtraiEanDaEtiqueta(etiqueta, tamanhoCodigo);
                    DataTable preco = Dados.SelectSQL(
                        "select dbo.fnPreco(cdProduto, cdEmpresa, @cdFilial) as preco from tbProdutoVenda where cdEmpresa = @cdEmpresa and cdEAN = @cdEAN", "tbProdutoVenda",
                        new[] { new SqlParameter("@cdFilial", Banco.CdEmpresaFilial), new SqlParameter("@cdEmpresa", Banco.CdEmpresa), new SqlParameter("@cdEAN", cdEAN) });
                    decimal precoUnitario = preco.Rows.Count == 0 ? 0 : Convert.ToDecimal(NZ(preco.Rows[0]["preco"], 0m));
                    if (precoUnitario <= 0)
                        throw new Exception("Produto sem preço para calcular o peso.");
                    peso = Math.Round(valor / 100m / precoUnitario, 3);
                }
                else
                    peso = valor / (decimal)Math.Pow(10, decimaisPeso);
            }
            catch (Exception ex) when (avisaErro)
            {
                await ShowDialog(activity, ex.Message);
                return 0;
            }
            if (confirmaPeso && await ShowDialog(activity, string.Format("Peso lido: {0}. Confirma?", peso), ShowDialogResult.YES, ShowDialogResult.NO) != ShowDialogResult.YES)
                return 0;
            return peso;
        }

        /// <summary>Grava o log do WMS (tbSolLog) na transação aberta.</summary>
        public static void GravaLog(int iDocTipo, string iDocChave, string obs)
        {
            GravaLogSistema(Global.Sistema.WMS, iDocTipo, iDocChave, obs);
        }

        /// <summary>Grava o log do Comercial (tbSolLog) na transação aberta.</summary>
        public static void GravaLogComercial(int iDocTipo, string iDocChave, string obs)
        {
            GravaLogSistema(Global.Sistema.COMERCIAL, iDocTipo, iDocChave, obs);
        }

        static void GravaLogSistema(Global.Sistema sistema, int iDocTipo, string iDocChave, string obs)
        {
            Dados.ComandoSQL(
                "insert into tbSolLog (cdSistema, cdPessoaFilial, iDocTipo, iDocChave, Obs, cdUsuario, dtLog) values (@cdSistema, @cdPessoaFilial, @iDocTipo, @iDocChave, @Obs, @cdUsuario, GETDATE())",
                new[]
                {
                    new SqlParameter("@cdSistema", (int)sistema),
                    new SqlParameter("@cdPessoaFilial", Banco.CdEmpresaFilial),
                    new SqlParameter("@iDocTipo", iDocTipo),
                    new SqlParameter("@iDocChave", iDocChave),
                    new SqlParameter("@Obs", obs),
                    new SqlParameter("@cdUsuario", Global.cdOperador)
                });
        }

        /// <summary>O usuário pode trabalhar na filial (tbSolUsuarioFilial).</summary>
        public static bool UsuarioTemAcessoFilial(int cdUsuario, int cdPessoaFilial)
        {
            return Dados.SelectSQL("select cdUsuario from tbSolUsuarioFilial where cdUsuario = @cdUsuario and cdPessoaFilial = @cdPessoaFilial", "tbSolUsuarioFilial",
                new[] { new SqlParameter("@cdUsuario", cdUsuario), new SqlParameter("@cdPessoaFilial", cdPessoaFilial) }).Rows.Count > 0;
        }

        /// <summary>Libera o documento bloqueado (tbSolLock).</summary>
        public static void UnlockChave(int cdLock, string chave)
        {
            Dados.ComandoSQL("delete from tbSolLock where cdLock = @cdLock and Chave = @Chave",
                new[] { new SqlParameter("@cdLock", cdLock), new SqlParameter("@Chave", chave) });
        }

        /// <summary>
        /// O fator da senha: um inteiro determinístico da conta (em maiúsculas) e da senha digitada,
        /// que é o que tbSolUsuario.Senha guarda.
        /// </summary>
        public static int SenhaFator(string conta, string senha)
        {
            int fator = 17;
            foreach (char c in conta.ToUpper() + "|" + senha)
                fator = unchecked(fator * 31 + c);
            return Math.Abs(fator % 1000000000);
        }

        /// <summary>
        /// Registra o coletor no banco do módulo carregado (um registro por código) e guarda o
        /// código em Global.cdColetor.
        /// </summary>
        public static void ConfiguraColetor(string codigoColetor, string deviceId)
        {
            if (!int.TryParse(codigoColetor, out int cdColetor) || cdColetor <= 0)
                throw new Exception("Código do coletor inválido.");
            if (string.IsNullOrWhiteSpace(deviceId))
                throw new Exception("Identificação do aparelho não encontrada.");
            Dados.TransSQL();
            try
            {
                Dados.ComandoSQL("delete from tbColetor where cdColetor = @cdColetor", new[] { new SqlParameter("@cdColetor", cdColetor) });
                Dados.ComandoSQL("insert into tbColetor (cdColetor, cdPessoaFilial, DeviceId) values (@cdColetor, @cdPessoaFilial, @DeviceId)", new[]
                {
                    new SqlParameter("@cdColetor", cdColetor),
                    new SqlParameter("@cdPessoaFilial", Banco.CdEmpresaFilial),
                    new SqlParameter("@DeviceId", deviceId)
                });
                Dados.CommitSQL();
            }
            catch
            {
                Dados.RollBackSQL();
                throw;
            }
            Global.cdColetor = cdColetor;
        }

        /// <summary>O Android id do aparelho.</summary>
        public static string DeviceId()
        {
            return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }

        /// <summary>A codificação reversível do usuário e da senha nos arquivos Banco*.txt.</summary>
        public static string BitXor(string chave, string texto)
        {
            if (string.IsNullOrEmpty(chave))
                throw new Exception("Servidor não informado.");
            var resultado = new StringBuilder();
            for (int i = 0; i < (texto ?? "").Length; i++)
                resultado.Append((char)(texto[i] ^ (chave[i % chave.Length] & 0x0F)));
            return resultado.ToString();
        }

        /// <summary>Sobrescreve o arquivo com o conteúdo em UTF-8, sem BOM.</summary>
        public static void CriaArquivoTextoString(string caminho, string conteudo)
        {
            File.WriteAllText(caminho, conteudo, new UTF8Encoding(false));
        }
    }
}
