// Stand-in for Android: Android.Views (views, keys, the layout inflater) and the app's resource ids.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Widget;

namespace Android
{
    /// <summary>Android's own resource ids, with Android's values.</summary>
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItem2 = 17367044;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
            public const int SimpleListItemSingleChoice = 17367055;
            public const int SimpleListItemActivated1 = 17367062;
        }
        public static class Id
        {
            public const int Text1 = 16908308;
            public const int Text2 = 16908309;
        }
    }
}

namespace Android.Host
{
    /// <summary>The app's Resource class (Resource.Layout, Resource.Id), found by reflection.</summary>
    public static class Recursos
    {
        static Assembly app;
        static Dictionary<int, string> layouts;
        static Dictionary<string, int> ids;
        static Dictionary<int, string> nomesIds;

        /// <summary>The app's assembly: the one that holds a Resource class with Layout and Id.</summary>
        public static Assembly AppAssembly
        {
            get
            {
                app ??= AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetTypes().Any(EhResource))
                    ?? throw new InvalidOperationException("App assembly with a Resource class not loaded");
                return app;
            }
            set { if (value == app) return; app = value; layouts = null; ids = null; }
        }

        static bool EhResource(Type t) => t.Name == "Resource" && t.Namespace != "Android" && t.GetNestedType("Layout") != null;

        static Dictionary<string, int> Constantes(string aninhado) =>
            AppAssembly.GetTypes().First(EhResource).GetNestedType(aninhado).GetFields()
                .Where(f => f.IsLiteral).ToDictionary(f => f.Name, f => (int)f.GetRawConstantValue());

        public static string NomeLayout(int id)
        {
            layouts ??= Constantes("Layout").ToDictionary(k => k.Value, k => k.Key);
            return layouts.TryGetValue(id, out var n) ? n : throw new ArgumentException("Unknown layout id " + id);
        }

        static void CarregarIds()
        {
            if (ids != null) return;
            ids = Constantes("Id");
            nomesIds = ids.ToDictionary(k => k.Value, k => k.Key);
        }

        public static int Id(string nome)
        {
            CarregarIds();
            return ids.TryGetValue(nome, out var v) ? v : throw new ArgumentException("Resource.Id lacks " + nome);
        }

        public static string NomeId(int id)
        {
            if (id == Android.Resource.Id.Text1) return "text1";
            if (id == Android.Resource.Id.Text2) return "text2";
            if (id == 0) return "";
            CarregarIds();
            return nomesIds.TryGetValue(id, out var n) ? n : id.ToString();
        }

        public static string ArquivoLayout(string nome) =>
            Path.Combine(Path.GetDirectoryName(AppAssembly.Location), "Resources", "layout", nome + ".xml");
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum KeyEventActions { Down = 0, Up = 1 }
    public enum Keycode { Enter = 66, Back = 4, Camera = 27, Focus = 80, Button1 = 188, F1 = 131 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions acao, Keycode codigo) { Action = acao; KeyCode = codigo; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class View : Java.Lang.Object
    {
        public View(Context contexto) { Context = contexto; }
        public Context Context { get; }
        /// <summary>
        /// Views given no id keep 0 here, where Android uses View.NO_ID, which is -1.
        /// </summary>
        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool IsFocused { get; private set; }

        public event EventHandler Click;
        public event EventHandler<KeyEventArgs> KeyPress;

        public virtual IEnumerable<View> Todos() { yield return this; }

        public T FindViewById<T>(int id) where T : View => Todos().FirstOrDefault(v => v.Id == id) as T;

        public bool RequestFocus()
        {
            // Any visible view takes focus here, while Android's requestFocus returns false for a
            // view that is not focusable, such as a plain TextView or a layout.
            if (Visibility != ViewStates.Visible) return false;
            var raiz = this; while (raiz.Parent != null) raiz = raiz.Parent;
            foreach (var v in raiz.Todos()) v.IsFocused = false;
            IsFocused = true;
            return true;
        }

        /// <summary>A tap, as the person does it: only on an enabled, visible view.</summary>
        public bool PerformClick()
        {
            // Android's performClick calls the listener whatever the view's state and returns
            // false when none is set. This stub refuses a disabled or non-visible view and returns
            // true even with no handler.
            if (!Enabled || Visibility != ViewStates.Visible) return false;
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>A key reaching this view: KeyPress gets it first.</summary>
        internal virtual bool Tecla(KeyEvent evento)
        {
            if (KeyPress == null) return false;
            var e = new KeyEventArgs(true, evento.KeyCode, evento);
            KeyPress(this, e);
            return e.Handled;
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode codigo, KeyEvent evento) { Handled = handled; KeyCode = codigo; Event = evento; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> filhos = new List<View>();
        public ViewGroup(Context contexto) : base(contexto) { }
        /// <summary>
        /// Android's addView throws if the child already has a parent, but here the child is simply
        /// added again.
        /// </summary>
        public void AddView(View filho) { filhos.Add(filho); filho.Parent = this; }
        public override IEnumerable<View> Todos() => new[] { (View)this }.Concat(filhos.SelectMany(f => f.Todos()));
    }

    /// <summary>Builds views from Resources/layout/NAME.xml (Android's own list layouts in code).</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context contexto;
        public LayoutInflater(Context contexto) { this.contexto = contexto; }

        public static LayoutInflater From(Context contexto) => new LayoutInflater(contexto);

        /// <summary>
        /// Android's two-argument inflate attaches the view to a non-null root, but this overload
        /// never attaches.
        /// </summary>
        public View Inflate(int layout, ViewGroup raiz) => Inflate(layout, raiz, false);

        public View Inflate(int layout, ViewGroup raiz, bool anexar)
        {
            View v;
            switch (layout)
            {
                case Android.Resource.Layout.SimpleListItem2:
                    var g = new LinearLayout(contexto);
                    g.AddView(new TextView(contexto) { Id = Android.Resource.Id.Text1 });
                    g.AddView(new TextView(contexto) { Id = Android.Resource.Id.Text2 });
                    v = g;
                    break;
                case Android.Resource.Layout.SimpleListItem1:
                case Android.Resource.Layout.SimpleSpinnerItem:
                case Android.Resource.Layout.SimpleSpinnerDropDownItem:
                case Android.Resource.Layout.SimpleListItemSingleChoice:
                case Android.Resource.Layout.SimpleListItemActivated1:
                    v = new TextView(contexto) { Id = Android.Resource.Id.Text1 };
                    break;
                default:
                    v = Criar(XDocument.Load(Host.Recursos.ArquivoLayout(Host.Recursos.NomeLayout(layout))).Root);
                    break;
            }
            if (anexar && raiz != null) raiz.AddView(v);
            return v;
        }

        View Criar(XElement e)
        {
            // Element names not in this list become a LinearLayout here, even real widget classes.
            // Android inflates those as themselves and throws an InflateException for a class it
            // cannot find.
            View v = e.Name.LocalName switch
            {
                "TextView" => new TextView(contexto),
                "EditText" => new EditText(contexto),
                "Button" => new Button(contexto),
                "CheckBox" => new CheckBox(contexto),
                "ImageView" => new ImageView(contexto),
                "ListView" => new ListView(contexto),
                "Spinner" => new Spinner(contexto),
                "ExpandableListView" => new ExpandableListView(contexto),
                "ScrollView" => new ScrollView(contexto),
                _ => new LinearLayout(contexto),
            };
            string id = (string)e.Attribute(android + "id");
            if (id != null) v.Id = Host.Recursos.Id(id.Substring(id.IndexOf('/') + 1));
            if (v is TextView t)
            {
                t.Text = (string)e.Attribute(android + "text") ?? "";
                t.Hint = (string)e.Attribute(android + "hint");
            }
            if (v is CheckBox c) c.Checked = (string)e.Attribute(android + "checked") == "true";
            string vis = (string)e.Attribute(android + "visibility");
            if (vis != null) v.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if ((string)e.Attribute(android + "enabled") == "false") v.Enabled = false;
            if (v is ViewGroup grupo)
                foreach (var filho in e.Elements()) grupo.AddView(Criar(filho));
            return v;
        }
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object { }
}
