// Test helper: a fresh device for each test, and the person's actions on it through the Android stand-in.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Host;
using Android.Views;
using Android.Widget;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ColetorAndroid.Tests
{
    public static class Aparelho
    {
        /// <summary>An empty device folder and screen, then the activity started as the launcher does.</summary>
        public static Activity Iniciar(Type activity)
        {
            Novo();
            return Abrir(activity);
        }

        /// <summary>Starts the activity on this device, as the launcher does.</summary>
        public static Activity Abrir(Type activity)
        {
            Ui.Run(() => Application.Context.StartActivity(activity));
            return Screens.Atual;
        }

        public static void Novo()
        {
            Device.Folder = Path.Combine(Path.GetTempPath(), "coletor-teste-" + Guid.NewGuid().ToString("N"));
            Device.CameraImage = null;
            Recursos.AppAssembly = typeof(ColetorAndroid.Resource).Assembly;
            Screens.Reset();
        }

        public static T View<T>(int id) where T : View =>
            Screens.Atual.FindViewById<T>(id) ?? throw new Exception("no view " + id + " on " + Screens.Atual.GetType().Name);

        // Views are looked up before Ui.Run: what fails inside it lands in Ui.Erros, as a crash on the
        // device does, and would not fail the test.
        public static void ClicarLinha(int lista, int linha, bool longo = false)
        {
            var v = View<ListView>(lista);
            Ui.Run(() => v.ClicarLinha(linha, longo));
        }

        public static void Tocar(int id)
        {
            var v = View<View>(id);
            bool clicou = false;
            Ui.Run(() => clicou = v.PerformClick());
            Assert.True(clicou);
        }

        public static void Digitar(int id, string texto)
        {
            var c = View<TextView>(id);
            Ui.Run(() => { c.RequestFocus(); c.Text = texto; });
        }

        /// <summary>A scanner types the code into the field and presses Enter (key down, then up).</summary>
        public static void Ler(int id, string codigo)
        {
            var c = View<EditText>(id);
            Ui.Run(() =>
            {
                c.RequestFocus();
                c.Text = codigo;
                Screens.Atual.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Enter));
                Screens.Atual.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Enter));
            });
        }

        /// <summary>The text of a list's or spinner's row: its first TextView.</summary>
        public static string TextoDaLinha(int lista, int linha) => View<AdapterView>(lista).Linha(linha).Todos().OfType<TextView>().First().Text;

        /// <summary>Types into the visible dialog's field and taps OK.</summary>
        public static void Informar(string texto)
        {
            var dialogo = Screens.Dialogos.LastOrDefault() ?? throw new Exception("no dialog");
            Ui.Run(() => { ((EditText)dialogo.Conteudo).Text = texto; dialogo.Tocar("OK"); });
        }

        /// <summary>The visible dialog's message; it fails when no dialog is shown.</summary>
        public static string Dialogo => Screens.Dialogos.LastOrDefault()?.Mensagem ?? throw new Exception("no dialog");

        public static void Responder(string botao)
        {
            var dialogo = Screens.Dialogos.LastOrDefault() ?? throw new Exception("no dialog");
            Assert.Contains(botao, dialogo.Botoes.Select(b => b.Texto), StringComparer.OrdinalIgnoreCase);
            Ui.Run(() => dialogo.Tocar(botao));
        }
    }
}
