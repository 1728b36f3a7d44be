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

        public static void ClicarLinha(int lista, int linha, bool longo = false) => Ui.Run(() => View<ListView>(lista).ClicarLinha(linha, longo));

        public static void Tocar(int id) => Ui.Run(() => Assert.True(View<View>(id).PerformClick()));

        public static void Digitar(int id, string texto) => Ui.Run(() => { var c = View<TextView>(id); c.RequestFocus(); c.Text = texto; });

        /// <summary>A scanner types the code into the field and presses Enter (key down, then up).</summary>
        public static void Ler(int id, string codigo) => Ui.Run(() =>
        {
            var c = View<EditText>(id);
            c.RequestFocus();
            c.Text = codigo;
            Screens.Atual.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Enter));
            Screens.Atual.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Enter));
        });

        /// <summary>The visible dialog's message; it fails when no dialog is shown.</summary>
        public static string Dialogo => Screens.Dialogos.LastOrDefault()?.Mensagem ?? throw new Exception("no dialog");

        public static void Responder(string botao) => Ui.Run(() => Screens.Dialogos.Last().Tocar(botao));
    }
}
