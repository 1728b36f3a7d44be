// Stand-in for Android: Android.App, Android.Content, Android.OS, Android.Runtime, AndroidX and the
// Java.Lang base types, with the behaviour a device gives them (activity stack, results, dialogs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        /// <summary>
        /// Does nothing in this stub; in Xamarin, Dispose releases the object's reference to its
        /// Java peer.
        /// </summary>
        public void Dispose() { }
    }
    public class Exception : System.Exception
    {
        public Exception(string mensagem) : base(mensagem) { }
    }
    /// <summary>Thrown by the Graphics and Bluetooth stand-ins.</summary>
    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string mensagem) : base(mensagem) { }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string Vibrate = "android.permission.VIBRATE";
            public const string Camera = "android.permission.CAMERA";
            public const string Internet = "android.permission.INTERNET";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
            public const string BluetoothAdvertise = "android.permission.BLUETOOTH_ADVERTISE";
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterAttribute : Attribute { public RegisterAttribute(string nome) { } }
}

namespace Android.OS
{
    public enum BuildVersionCodes { R = 30, S = 31, Tiramisu = 33 }

    public static class Build
    {
        /// <summary>The device runs Android 13.</summary>
        public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu; }
    }

    /// <summary>Extras and saved state: a map of values.</summary>
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Valores = new Dictionary<string, object>();
        public void PutString(string chave, string valor) => Valores[chave] = valor;
        /// <summary>
        /// Any stored value is turned into text or converted here; Android's getString gives null
        /// when the value is not a String, and getInt gives the default when it is not an int.
        /// </summary>
        public string GetString(string chave) => Valores.TryGetValue(chave, out var v) ? v?.ToString() : null;
        public int GetInt(string chave, int padrao = 0) => Valores.TryGetValue(chave, out var v) ? Convert.ToInt32(v) : padrao;
        public object Get(string chave) => Valores.TryGetValue(chave, out var v) ? v : null;
    }
}

namespace Android.Net
{
    /// <summary>A content or file address; here always a file of the device folder.</summary>
    public class Uri : Java.Lang.Object
    {
        readonly string texto;
        Uri(string texto) { this.texto = texto; }
        public static Uri Parse(string texto) => new Uri(texto);
        /// <summary>
        /// For a content address this stub returns the whole text, where Android's getPath gives
        /// only the path part after the authority.
        /// </summary>
        public string Path => texto.StartsWith("file://") ? texto.Substring(7) : texto;
        public override string ToString() => texto;
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string mensagem) : base(mensagem) { }
    }

    public class File : Java.Lang.Object
    {
        public File(string caminho) { AbsolutePath = caminho; }
        public string AbsolutePath { get; }
        public override string ToString() => AbsolutePath;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    [Flags] public enum ConfigChanges { KeyboardHidden = 32, Orientation = 128, ScreenSize = 1024 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public string PackageName { get; internal set; }
    }

    /// <summary>Reads the app's AndroidManifest.xml (copied beside the app's assembly).</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static XElement Manifesto
        {
            get
            {
                string arq = Path.Combine(Path.GetDirectoryName(Recursos.AppAssembly.Location), "AndroidManifest.xml");
                return XDocument.Load(arq).Root;
            }
        }

        public PackageInfo GetPackageInfo(string pacote, int flags)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            // Neither the package name nor the flags are checked here; Android throws
            // NameNotFoundException for a package that is not installed.
            return new PackageInfo { PackageName = pacote, VersionName = (string)Manifesto.Attribute(android + "versionName") };
        }
    }
}

namespace Android.Content
{
    public class ContentValues : Java.Lang.Object
    {
    }

    /// <summary>The media store of the device: the device folder's DCIM.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the table and the values and writes an empty file under the device folder's
        /// DCIM, returning a file address; Android's media store returns a content address for a
        /// new row.
        /// </summary>
        public Android.Net.Uri Insert(Android.Net.Uri tabela, ContentValues valores)
        {
            string dir = Path.Combine(Device.Folder, "DCIM");
            Directory.CreateDirectory(dir);
            string arq = Path.Combine(dir, "IMG_" + DateTime.Now.Ticks + ".jpg");
            File.WriteAllBytes(arq, new byte[0]);
            return Android.Net.Uri.Parse("file://" + arq);
        }

        public int Delete(Android.Net.Uri uri, string onde, string[] args)
        {
            if (uri == null || !File.Exists(uri.Path)) return 0;
            File.Delete(uri.Path);
            return 1;
        }

        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionPick = "android.intent.action.PICK";
        public Intent() { }
        public Intent(string acao) { Action = acao; }
        public Intent(string acao, Android.Net.Uri dados) { Action = acao; Data = dados; }
        public Intent(Context contexto, Type tipo) { Tipo = tipo; }

        public Type Tipo { get; set; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public Bundle Extras { get; } = new Bundle();

        public Intent PutExtra(string chave, string valor) { Extras.Valores[chave] = valor; return this; }
        public Intent PutExtra(string chave, int valor) { Extras.Valores[chave] = valor; return this; }
        public Intent PutExtra(string chave, bool valor) { Extras.Valores[chave] = valor; return this; }
        public Intent PutExtra(string chave, Java.Lang.Object valor) { Extras.Valores[chave] = valor; return this; }

        public string GetStringExtra(string chave) => Extras.GetString(chave);
        public int GetIntExtra(string chave, int padrao) => Extras.GetInt(chave, padrao);
        /// <summary>
        /// Converts whatever is stored, where Android gives the default when the extra is not a
        /// boolean.
        /// </summary>
        public bool GetBooleanExtra(string chave, bool padrao) => Extras.Valores.TryGetValue(chave, out var v) ? Convert.ToBoolean(v) : padrao;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int qual) { Which = qual; }
        public int Which { get; }
    }

    public abstract class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => (string)PackageManager.Manifesto.Attribute("package");
        public virtual PackageManager PackageManager { get; } = new PackageManager();
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
        /// <summary>
        /// The type is ignored here; Android returns a subfolder named after the type when it is
        /// not null.
        /// </summary>
        public virtual Java.IO.File GetExternalFilesDir(string tipo) => new Java.IO.File(Device.FilesDir);

        public virtual void StartActivity(Type tipo) => StartActivity(new Intent(this, tipo));
        public virtual void StartActivity(Intent intent) => Android.App.Activity.Iniciar(intent, null, -1);
    }

    public class ContextWrapper : Context { }
}

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }

    /// <summary>
    /// A screen. StartActivity queues the new activity's creation (OnCreate, OnStart, OnResume) on
    /// the UI thread, as Android does; Finish takes it off the stack and the one below comes back.
    /// </summary>
    public class Activity : ContextWrapper
    {
        View conteudo;
        Activity chamador;
        int codigoPedido = -1;
        Result codigoResultado = Result.Canceled;
        Intent dadosResultado;

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public View CurrentFocus => Raiz?.Todos().FirstOrDefault(v => v.IsFocused);

        /// <summary>The content view (the device host prints it).</summary>
        public View Raiz => conteudo;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool DispatchKeyEvent(KeyEvent e) => CurrentFocus?.Tecla(e) ?? false;

        public void SetContentView(int layout) => SetContentView(LayoutInflater.Inflate(layout, null));
        public void SetContentView(View view) { conteudo = view; }
        public T FindViewById<T>(int id) where T : View => conteudo?.FindViewById<T>(id);

        public void SetResult(Result resultado) => SetResult(resultado, null);
        public void SetResult(Result resultado, Intent dados) { codigoResultado = resultado; dadosResultado = dados; }

        public void StartActivityForResult(Type tipo, int codigo) => StartActivityForResult(new Intent(this, tipo), codigo);
        public void StartActivityForResult(Intent intent, int codigo) => Iniciar(intent, this, codigo);

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Ui.Post(Remover);
        }

        void Remover()
        {
            bool eraTopo = Screens.Atual == this;
            Screens.Pilha.Remove(this);
            Ui.Loop.Abandonados += Screens.Dialogos.RemoveAll(d => d.Dono == this);
            var topo = Screens.Atual;
            if (!eraTopo || topo == null) return;
            if (chamador == topo && codigoPedido >= 0)
                topo.OnActivityResult(codigoPedido, codigoResultado, dadosResultado);
            // The returning activity gets only OnStart and OnResume; Android would also call its
            // OnRestart, plus OnPause, OnStop and OnDestroy on the finished one, none of which
            // this stub calls.
            topo.OnStart(); topo.OnResume();
        }

        /// <summary>Starts an activity of the app, or answers an intent that the device itself serves.</summary>
        internal static void Iniciar(Intent intent, Activity chamador, int codigo)
        {
            if (intent.Tipo == null)
            {
                Ui.Post(() => Dispositivo.Responder(intent, chamador, codigo));
                return;
            }
            // Any Activity subclass starts here; Android throws ActivityNotFoundException for an
            // activity that the manifest does not declare.
            if (!typeof(Activity).IsAssignableFrom(intent.Tipo))
                throw new ArgumentException("Not an activity: " + intent.Tipo.FullName);
            Ui.Post(() =>
            {
                var nova = (Activity)System.Activator.CreateInstance(intent.Tipo);
                nova.Intent = intent;
                nova.chamador = chamador;
                nova.codigoPedido = codigo;
                Screens.Pilha.Add(nova);
                // OnCreate always receives null saved state in this stub.
                nova.OnCreate(null);
                nova.OnStart();
                nova.OnResume();
            });
        }

        /// <summary>Delivers a result from outside the app (camera, gallery, Bluetooth) to this activity.</summary>
        internal void Entregar(int codigo, Result resultado, Intent dados) => OnActivityResult(codigo, resultado, dados);
    }

    /// <summary>What the device itself does for an implicit intent: the camera, the gallery, Bluetooth.</summary>
    static class Dispositivo
    {
        internal static void Responder(Intent intent, Activity chamador, int codigo)
        {
            Result resultado = Result.Canceled;
            Intent dados = null;
            switch (intent.Action)
            {
                case Android.Provider.MediaStore.ActionImageCapture:
                case Intent.ActionPick:
                    if (Device.CameraImage != null && File.Exists(Device.CameraImage))
                    {
                        var saida = intent.Extras.Get(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
                        if (saida != null) File.Copy(Device.CameraImage, saida.Path, true);
                        dados = new Intent { Data = saida ?? Android.Net.Uri.Parse("file://" + Device.CameraImage) };
                        resultado = Result.Ok;
                    }
                    break;
                case Android.Bluetooth.BluetoothAdapter.ActionRequestEnable:
                    // Answered Ok at once, where Android asks the user to turn Bluetooth on.
                    resultado = Result.Ok;
                    break;
                default:
                    // Android throws ActivityNotFoundException from the StartActivity call itself;
                    // here the error is raised later, from the posted UI action.
                    throw new InvalidOperationException("No activity found to handle " + intent.Action);
            }
            if (chamador != null && codigo >= 0) chamador.Entregar(codigo, resultado, dados);
        }
    }

    /// <summary>A dialog; the device host shows it and taps its buttons by text.</summary>
    public class AlertDialog : Java.Lang.Object
    {
        internal Activity Dono;
        public string Titulo { get; internal set; }
        public string Mensagem { get; internal set; }
        public View Conteudo { get; internal set; }
        public bool Cancelavel { get; internal set; } = true;
        /// <summary>Buttons in Android's order: positive (-1), negative (-2), neutral (-3).</summary>
        public readonly List<(int Qual, string Texto, EventHandler<DialogClickEventArgs> Acao)> Botoes = new List<(int, string, EventHandler<DialogClickEventArgs>)>();

        public void Show()
        {
            Dono = Screens.Atual;
            if (!Screens.Dialogos.Contains(this)) Screens.Dialogos.Add(this);
        }
        public void Dismiss() => Screens.Dialogos.Remove(this);

        /// <summary>Taps the button with that text (the device host's "answer").</summary>
        public void Tocar(string texto)
        {
            var b = Botoes.First(x => string.Equals(x.Texto, texto, StringComparison.OrdinalIgnoreCase));
            Dismiss();
            b.Acao?.Invoke(this, new DialogClickEventArgs(b.Qual));
        }

        public class Builder
        {
            readonly AlertDialog d = new AlertDialog();
            public Builder(Context contexto) { }
            public Builder SetTitle(string titulo) { d.Titulo = titulo; return this; }
            public Builder SetMessage(string mensagem) { d.Mensagem = mensagem; return this; }
            public Builder SetView(View view) { d.Conteudo = view; return this; }
            public Builder SetCancelable(bool sim) { d.Cancelavel = sim; return this; }
            public Builder SetPositiveButton(string texto, EventHandler<DialogClickEventArgs> acao) { d.Botoes.Add((-1, texto, acao)); return this; }
            public Builder SetNegativeButton(string texto, EventHandler<DialogClickEventArgs> acao) { d.Botoes.Add((-2, texto, acao)); return this; }
            /// <summary>
            /// Shows and returns the same dialog on every call; Android's Builder.show creates a
            /// new dialog each time.
            /// </summary>
            public AlertDialog Show() { d.Show(); return d; }
        }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }
    }

    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            /// <summary>
            /// Every other setting gives null in this stub.
            /// </summary>
            public static string GetString(ContentResolver resolver, string nome) =>
                nome == AndroidId ? Device.AndroidId : null;
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>The device grants every permission and calls the activity back.</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissoes, int codigo) =>
            Ui.Post(() => activity.OnRequestPermissionsResult(codigo, permissoes, permissoes.Select(p => Permission.Granted).ToArray()));
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Always Granted here; Android reports whether the permission has actually been granted.
        /// </summary>
        public static Permission CheckSelfPermission(Context contexto, string permissao) => Permission.Granted;
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

// Namespaces the app only imports: a namespace exists only with a type in it.
namespace Java.Interop { static class Importado { } }
namespace Android.Webkit { static class Importado { } }
namespace Android.Nfc { static class Importado { } }
