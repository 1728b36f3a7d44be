// The device (stand-in for an Android handheld): loads the app, starts its launcher activity in a
// device folder, reads one command a line, runs it on the UI thread and prints the visible screen.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Host;
using Android.Views;
using Android.Widget;

static class Program
{
    const string Ajuda = @"commands:
  show                      print the screen
  tap ID|TEXT               tap a view (by id, or a button by its text)
  type ID TEXT              type TEXT into a field (replaces what is there)
  enter ID                  focus the field and press Enter (a scanner ends a code with Enter)
  scan                      press the camera/scan key
  check ID                  tap a check box
  pick ID N                 pick row N of a spinner
  row ID N | longrow ID N   click or long-click row N of a list
  group ID N | child ID G C tap group N, or child C of group G, of an expandable list
  answer TEXT               tap the dialog's button with that text
  input TEXT                type TEXT into the dialog's field
  back                      the Back key
  start CLASS               start an activity by class name (as am start does)
  camera FILE|none          the image the camera hands back (none: the user cancels)
  pair NAME ADDRESS         pair a Bluetooth device
  quit";

    static int Main(string[] args)
    {
        string pasta = args.SkipWhile(a => a != "--device").Skip(1).FirstOrDefault() ?? "device";
        Device.Folder = pasta;
        Assembly app = typeof(ColetorAndroid.Resource).Assembly;
        Recursos.AppAssembly = app;
        Type inicial = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        Console.WriteLine("Device folder: " + Device.Folder + "   (type 'help' for the commands)");
        Ui.Run(() => Application.Context.StartActivity(inicial));
        Mostrar();
        string linha;
        while ((linha = Console.ReadLine()) != null)
        {
            linha = linha.Trim();
            if (linha.Length == 0 || linha.StartsWith("#")) continue;
            Console.WriteLine("> " + linha);
            if (linha == "quit") break;
            if (linha == "help") { Console.WriteLine(Ajuda); continue; }
            Ui.Run(() => Executar(linha));
            Mostrar();
        }
        return 0;
    }

    static View Achar(string nome)
    {
        var tela = Screens.Atual ?? throw new Exception("no activity is visible");
        var todos = tela.Raiz?.Todos() ?? Enumerable.Empty<View>();
        return todos.FirstOrDefault(v => Recursos.NomeId(v.Id) == nome)
            ?? todos.OfType<TextView>().FirstOrDefault(v => v.Visibility == ViewStates.Visible && string.Equals(v.Text, nome, StringComparison.OrdinalIgnoreCase))
            ?? throw new Exception("no view " + nome);
    }

    static void Executar(string linha)
    {
        string[] p = linha.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string resto = linha.Contains(' ') ? linha.Substring(linha.IndexOf(' ') + 1) : "";
        var tela = Screens.Atual;
        switch (p[0])
        {
            case "show": break;
            case "tap":
                var v = Achar(resto);
                if (!v.PerformClick()) Console.WriteLine("! " + resto + " is disabled or hidden");
                break;
            case "check": ((CheckBox)Achar(p[1])).PerformClick(); break;
            case "type":
                var campo = (TextView)Achar(p[1]);
                campo.RequestFocus();
                campo.Text = p.Length > 2 ? p[2] : "";
                break;
            case "enter":
                var c = Achar(p[1]);
                c.RequestFocus();
                tela.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Enter));
                tela.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Enter));
                break;
            // Only a key-down event is sent for the camera key here, with no matching key-up,
            // whereas pressing a hardware key on an Android device delivers both a down and an up
            // event.
            case "scan": tela.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Camera)); break;
            case "pick": ((Spinner)Achar(p[1])).SetSelection(int.Parse(p[2])); break;
            case "row": ((AdapterView)Achar(p[1])).ClicarLinha(int.Parse(p[2]), false); break;
            case "longrow": ((AdapterView)Achar(p[1])).ClicarLinha(int.Parse(p[2]), true); break;
            case "group": ((ExpandableListView)Achar(p[1])).ClicarGrupo(int.Parse(p[2])); break;
            case "child":
                var g = p[2].Split(' ');
                ((ExpandableListView)Achar(p[1])).ClicarFilho(int.Parse(g[0]), int.Parse(g[1]));
                break;
            case "answer":
                var d = Screens.Dialogos.LastOrDefault() ?? throw new Exception("no dialog");
                d.Tocar(resto);
                break;
            case "input":
                var dlg = Screens.Dialogos.LastOrDefault() ?? throw new Exception("no dialog");
                ((TextView)dlg.Conteudo.Todos().First(x => x is EditText)).Text = resto;
                break;
            // Back calls OnBackPressed directly instead of dispatching a Back key event, so any
            // DispatchKeyEvent or OnKeyDown handling in the activity is skipped, unlike the Back
            // key on a real device, which goes through key dispatch first.
            case "back": tela.OnBackPressed(); break;
            case "start":
                Type tipo = Recursos.AppAssembly.GetTypes().FirstOrDefault(t => t.FullName == resto || t.Name == resto)
                    ?? throw new Exception("no activity " + resto);
                Application.Context.StartActivity(tipo);
                break;
            case "camera": Device.CameraImage = resto == "none" ? null : Path.GetFullPath(resto); break;
            case "pair": Device.PairDevice(p[1], p[2]); break;
            default: throw new Exception("unknown command (type 'help')");
        }
    }

    static void Mostrar()
    {
        var tela = Screens.Atual;
        Console.WriteLine("== " + (tela == null ? "(no activity)" : tela.GetType().FullName) + " ==");
        if (tela?.Raiz != null)
            foreach (var v in tela.Raiz.Todos().Where(v => v.Id != 0 && v.Visibility != ViewStates.Gone))
                Console.WriteLine("  " + Descrever(v));
        foreach (var d in Screens.Dialogos)
        {
            Console.WriteLine("  [dialog] " + d.Titulo + ": " + d.Mensagem?.Replace("\n", "\n           "));
            if (d.Conteudo is TextView campo) Console.WriteLine("           field: \"" + campo.Text + "\"");
            Console.WriteLine("           buttons: " + string.Join("  ", d.Botoes.Select(b => "[" + b.Texto + "]")));
        }
        foreach (var t in Screens.Toasts) Console.WriteLine("  [toast] " + t);
        Screens.Toasts.Clear();
        foreach (var e in Ui.Erros) Console.WriteLine("  [crash] " + e.GetType().Name + ": " + e.Message);
        Ui.Erros.Clear();
    }

    static string Descrever(View v)
    {
        string s = Recursos.NomeId(v.Id) + " " + v.GetType().Name;
        if (v is TextView t) s += " \"" + t.Text.Replace("\n", "\\n") + "\"" + (string.IsNullOrEmpty(t.Hint) ? "" : " hint=\"" + t.Hint + "\"");
        if (v is CheckBox cb) s += cb.Checked ? " [x]" : " [ ]";
        if (!v.Enabled) s += " (disabled)";
        if (v.Visibility == ViewStates.Invisible) s += " (invisible)";
        if (v.IsFocused) s += " (focused)";
        if (v is ImageView iv && iv.Imagem != null) s += " image " + iv.Imagem.Width + "x" + iv.Imagem.Height;
        if (v is Spinner sp && sp.Adapter != null)
            s += " selected=" + sp.SelectedItemPosition + Linhas(sp, sp.Adapter.Count);
        else if (v is ExpandableListView ev && ev.ExpandableListAdapter != null)
        {
            var a = ev.ExpandableListAdapter;
            for (int g = 0; g < a.GroupCount; g++)
            {
                s += "\n      " + g + ": " + Texto(a.GetGroupView(g, ev.IsGroupExpanded(g), null, ev));
                if (ev.IsGroupExpanded(g))
                    for (int c = 0; c < a.GetChildrenCount(g); c++)
                        s += "\n         " + g + "." + c + ": " + Texto(a.GetChildView(g, c, false, null, ev));
            }
        }
        else if (v is ListView lv && lv.Adapter != null)
            s += Linhas(lv, lv.Adapter.Count) + (lv.CheckedItemPosition >= 0 ? "\n      checked=" + lv.CheckedItemPosition : "");
        return s;
    }

    static string Linhas(AdapterView lista, int n) =>
        string.Concat(Enumerable.Range(0, n).Select(i => "\n      " + i + ": " + Texto(lista.Linha(i))));

    static string Texto(View v) =>
        string.Join(" | ", v.Todos().OfType<TextView>().Where(t => t.Visibility != ViewStates.Gone).Select(t => t.Text.Replace("\n", " ")));
}
