// Stand-in for Android: the UI thread (looper) and the screen stack that the device host shows.
// Not an Android API: the device host (stubs/AndroidHost) and the tests drive the app through it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Android.App;

namespace Android.Host
{
    /// <summary>One UI thread, as Android's looper: callbacks run in order on the thread that pumps.</summary>
    public sealed class UiLoop : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> fila = new Queue<(SendOrPostCallback, object)>();
        int pendentes;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (fila) { fila.Enqueue((d, state)); Monitor.PulseAll(fila); }
        }

        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref pendentes);
        public override void OperationCompleted() => Interlocked.Decrement(ref pendentes);

        /// <summary>Async handlers that have not ended yet.</summary>
        public int Pendentes => pendentes;

        /// <summary>Handlers that wait for a dialog that went away unanswered (its activity finished): they never end.</summary>
        public int Abandonados;

        internal void Zerar() { pendentes = 0; Abandonados = 0; }

        internal bool Proximo(int esperaMs, out (SendOrPostCallback, object) item)
        {
            lock (fila)
            {
                if (fila.Count == 0 && esperaMs > 0) Monitor.Wait(fila, esperaMs);
                if (fila.Count == 0) { item = default; return false; }
                item = fila.Dequeue();
                return true;
            }
        }
    }

    /// <summary>Runs work on the UI thread and lets the app's async work settle.</summary>
    public static class Ui
    {
        public static readonly UiLoop Loop = new UiLoop();

        /// <summary>The device's locale, as the store's handhelds are set: Portuguese (Brazil).</summary>
        public static readonly CultureInfo Localidade = CultureInfo.GetCultureInfo("pt-BR");

        static Ui()
        {
            // Work that runs elsewhere (sqlite-net, HttpClient) has the device's locale too.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = Localidade;
        }

        /// <summary>Exceptions that reached the looper (a crash on a device); the host prints them.</summary>
        public static readonly List<Exception> Erros = new List<Exception>();

        /// <summary>How long to wait for async work (a database or HTTP call) before the screen is shown.</summary>
        public static int EsperaMaximaMs = 30000;

        public static void Post(Action a) => Loop.Post(_ => a(), null);

        /// <summary>Runs the action on the UI thread, then pumps until the app is idle.</summary>
        public static void Run(Action acao)
        {
            Post(acao);
            Settle();
        }

        /// <summary>
        /// Pumps callbacks until none is queued and no async handler is still running; an async
        /// handler that waits for the person (a dialog) counts as idle.
        /// </summary>
        public static void Settle()
        {
            SynchronizationContext.SetSynchronizationContext(Loop);
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = Localidade;
            DateTime limite = DateTime.Now.AddMilliseconds(EsperaMaximaMs);
            while (true)
            {
                bool ocioso = Loop.Pendentes <= Loop.Abandonados || Screens.Dialogos.Count > 0;
                int espera = ocioso ? 50 : 200;
                if (Loop.Proximo(espera, out var item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception ex) { Erros.Add(ex); }
                    continue;
                }
                if (ocioso || DateTime.Now > limite) return;
            }
        }
    }

    /// <summary>The activity stack, the dialogs and the toasts: what the device shows.</summary>
    public static class Screens
    {
        public static readonly List<Activity> Pilha = new List<Activity>();
        public static readonly List<AlertDialog> Dialogos = new List<AlertDialog>();
        public static readonly List<string> Toasts = new List<string>();

        /// <summary>The visible activity.</summary>
        public static Activity Atual => Pilha.LastOrDefault();

        /// <summary>Starts an app's launcher activity on an empty device.</summary>
        public static void Reset()
        {
            Pilha.Clear(); Dialogos.Clear(); Toasts.Clear(); Ui.Erros.Clear(); Ui.Loop.Zerar();
        }
    }
}
