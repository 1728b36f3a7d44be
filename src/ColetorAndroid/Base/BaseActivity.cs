using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using ColetorAndroid.Util;

namespace ColetorAndroid.Base
{
    /// <summary>
    /// Base das telas do coletor: guarda a tela atual (para as Rotinas), controla os campos de
    /// etapa da tela e leva a leitura do código de barras para LerCodigosDeBarras: o Enter de um
    /// leitor (que digita o código no campo) e a tecla da câmera.
    /// </summary>
    public class BaseActivity : Activity
    {
        const int CodigoLeitorCamera = 9001;

        /// <summary>A tela visível.</summary>
        public static BaseActivity Atual { get; private set; }

        List<EditText> listaEditText = new List<EditText>();
        TaskCompletionSource<string> leituraCamera;
        Android.Net.Uri fotoLeitura;

        protected override void OnResume()
        {
            base.OnResume();
            Atual = this;
        }

        /// <summary>
        /// Chamado com false quando o leitor termina um código com Enter num campo de etapa, e com
        /// true na tecla da câmera (a tela lê o código pela câmera).
        /// </summary>
        protected virtual void LerCodigosDeBarras(bool iniciarLeitor)
        {
        }

        public override bool DispatchKeyEvent(KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down)
            {
                if (e.KeyCode == Keycode.Camera)
                {
                    LerCodigosDeBarras(true);
                    return true;
                }
                // O Enter fica com o campo que tem o seu próprio tratamento (KeyPress); senão vai à
                // leitura quando vem de um campo de etapa ou, numa tela sem etapas, de qualquer campo.
                if (e.KeyCode == Keycode.Enter && CurrentFocus is EditText campo)
                {
                    if (base.DispatchKeyEvent(e))
                        return true;
                    if (listaEditText.Count > 0 && !listaEditText.Contains(campo))
                        return false;
                    LerCodigosDeBarras(false);
                    return true;
                }
            }
            return base.DispatchKeyEvent(e);
        }

        /// <summary>Os campos de etapa da tela.</summary>
        public void ConfiguraListaEditText(List<EditText> lista)
        {
            listaEditText = lista;
        }

        /// <summary>Deixa só este campo habilitado entre os da etapa, limpo e com o foco.</summary>
        public void SelecionaEditText(Activity activity, EditText editText)
        {
            foreach (EditText campo in listaEditText)
                campo.Enabled = campo == editText;
            editText.Enabled = true;
            Rotinas.ChamaFocoParaEditText(activity, editText, true);
        }

        /// <summary>Tira a foto e devolve o código lido nela (null quando cancelada ou ilegível).</summary>
        internal Task<string> LerPelaCamera()
        {
            leituraCamera = new TaskCompletionSource<string>();
            fotoLeitura = ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, new ContentValues());
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            intent.PutExtra(MediaStore.ExtraOutput, fotoLeitura);
            StartActivityForResult(intent, CodigoLeitorCamera);
            return leituraCamera.Task;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode != CodigoLeitorCamera || leituraCamera == null)
                return;
            string codigo = null;
            if (resultCode == Result.Ok)
            {
                using (var foto = ContentResolver.OpenInputStream(fotoLeitura))
                {
                    Bitmap bitmap = BitmapFactory.DecodeStream(foto);
                    if (bitmap != null)
                        codigo = Rotinas.LerCodigoDaFoto(bitmap);
                }
            }
            ContentResolver.Delete(fotoLeitura, null, null);
            var leitura = leituraCamera;
            leituraCamera = null;
            leitura.TrySetResult(codigo);
        }
    }
}
