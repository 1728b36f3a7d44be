// Stand-in for Android: Android.Widget (text fields, buttons, lists, spinners, adapters, toasts) and Android.Text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.Views;

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, NumberFlagDecimal = 8192, TextVariationPassword = 128, NumberVariationPassword = 16 }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }
    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

    public class Toast : Java.Lang.Object
    {
        readonly string texto;
        Toast(string texto) { this.texto = texto; }
        /// <summary>
        /// The context and duration are ignored, and Show only appends the text to Screens.Toasts
        /// instead of displaying it.
        /// </summary>
        public static Toast MakeText(Context contexto, string texto, ToastLength duracao) => new Toast(texto);
        public void Show() => Screens.Toasts.Add(texto);
    }

    public class LinearLayout : ViewGroup { public LinearLayout(Context c) : base(c) { } }
    public class ScrollView : ViewGroup { public ScrollView(Context c) : base(c) { } }

    public class TextView : View
    {
        string texto = "";
        public TextView(Context c) : base(c) { }
        public string Text
        {
            get => texto;
            set { texto = value ?? ""; }
        }
        public string Hint { get; set; }
        public Android.Text.InputTypes InputType { get; set; }
        public void Append(string mais) => Text += mais;
        /// <summary>The text colour set by the app.</summary>
        public Android.Graphics.Color? CorTexto { get; private set; }
        public void SetTextColor(Android.Graphics.Color cor) => CorTexto = cor;
    }

    public class EditText : TextView
    {
        public EditText(Context c) : base(c) { }
    }

    public class Button : TextView { public Button(Context c) : base(c) { } }

    public class CheckBox : Button
    {
        public CheckBox(Context c) : base(c) { Click += (s, e) => Checked = !Checked; }
        public bool Checked { get; set; }
    }

    public class ImageView : View
    {
        public ImageView(Context c) : base(c) { }
        /// <summary>The bitmap shown (the device host prints its size).</summary>
        public Android.Graphics.Bitmap Imagem { get; private set; }
        public void SetImageBitmap(Android.Graphics.Bitmap bitmap) => Imagem = bitmap;
    }

    public interface IListAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }
    public interface ISpinnerAdapter : IListAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, ISpinnerAdapter
    {
        public abstract int Count { get; }
        public virtual long GetItemId(int position) => position;
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    /// <summary>Shows each item's ToString() in Android's text1 view.</summary>
    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context contexto;
        readonly int layout;
        readonly IList<T> itens;
        public ArrayAdapter(Context contexto, int layout, IList<T> itens) { this.contexto = contexto; this.layout = layout; this.itens = itens; }
        public ArrayAdapter(Context contexto, int layout, T[] itens) : this(contexto, layout, itens.ToList()) { }
        public override int Count => itens.Count;
        public override T this[int position] => itens[position];
        public T GetItem(int position) => itens[position];
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is ignored, so every call inflates a new view, whereas Android's
            // ArrayAdapter reuses convertView when one is given.
            var v = LayoutInflater.From(contexto).Inflate(layout, parent);
            var t = v.FindViewById<TextView>(Android.Resource.Id.Text1) ?? (TextView)v;
            // A null item shows as empty text here, since the Text setter turns null into an empty
            // string. Android's ArrayAdapter calls toString on the item and fails on null.
            t.Text = itens[position]?.ToString();
            return v;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context c) : base(c) { }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView pai, View view, int posicao, long id) { Parent = pai; View = view; Position = posicao; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView pai, View view, int posicao, long id) : base(pai, view, posicao, id) { Handled = handled; }
            public bool Handled { get; set; }
        }
        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView pai, View view, int posicao, long id) : base(pai, view, posicao, id) { }
        }

        protected void Selecionado(int posicao, View v) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, v, posicao, posicao));

        /// <summary>A tap on a row, as the person does it.</summary>
        public void ClicarLinha(int posicao, bool longo)
        {
            View v = Linha(posicao);
            if (longo) ItemLongClick?.Invoke(this, new ItemLongClickEventArgs(true, this, v, posicao, posicao));
            else ItemClick?.Invoke(this, new ItemClickEventArgs(this, v, posicao, posicao));
        }

        public abstract View Linha(int posicao);
    }

    public class ListView : AdapterView
    {
        IListAdapter adaptador;
        public ListView(Context c) : base(c) { }
        public IListAdapter Adapter
        {
            get => adaptador;
            set { adaptador = value; CheckedItemPosition = -1; }
        }
        public ChoiceMode ChoiceMode { get; set; }
        public int CheckedItemPosition { get; private set; } = -1;
        /// <summary>
        /// ChoiceMode is never read, so this records a position even in None mode, where Android's
        /// setItemChecked does nothing. Also, a row tap never checks a row as Android does in
        /// Single mode.
        /// </summary>
        public void SetItemChecked(int posicao, bool marcado) { if (marcado) CheckedItemPosition = posicao; else if (CheckedItemPosition == posicao) CheckedItemPosition = -1; }
        public override View Linha(int posicao) => adaptador.GetView(posicao, null, this);
    }

    /// <summary>Reports position 0 once it gets an adapter with items, as Android does.</summary>
    public class Spinner : AdapterView
    {
        ISpinnerAdapter adaptador;
        public Spinner(Context c) : base(c) { }
        public ISpinnerAdapter Adapter
        {
            get => adaptador;
            set
            {
                adaptador = value;
                SelectedItemPosition = value != null && value.Count > 0 ? 0 : -1;
                if (SelectedItemPosition == 0) Ui.Post(() => { if (adaptador == value && SelectedItemPosition >= 0) Selecionado(SelectedItemPosition, Linha(SelectedItemPosition)); });
            }
        }
        public int SelectedItemPosition { get; private set; } = -1;
        public void SetSelection(int posicao)
        {
            if (posicao == SelectedItemPosition || adaptador == null || posicao < 0 || posicao >= adaptador.Count) return;
            SelectedItemPosition = posicao;
            Selecionado(posicao, Linha(posicao));
        }
        public override View Linha(int posicao) => adaptador.GetView(posicao, null, this);
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        public abstract int GroupCount { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract bool HasStableIds { get; }
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
    }

    public class ExpandableListView : ListView
    {
        IExpandableListAdapter adaptador;
        readonly HashSet<int> abertos = new HashSet<int>();
        public ExpandableListView(Context c) : base(c) { }
        public void SetAdapter(IExpandableListAdapter adapter) { adaptador = adapter; abertos.Clear(); }
        public IExpandableListAdapter ExpandableListAdapter => adaptador;
        public bool IsGroupExpanded(int grupo) => abertos.Contains(grupo);

        public event EventHandler<ChildClickEventArgs> ChildClick;
        public event EventHandler<GroupExpandEventArgs> GroupExpand;
        public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

        public bool ExpandGroup(int grupo)
        {
            if (!abertos.Add(grupo)) return false;
            GroupExpand?.Invoke(this, new GroupExpandEventArgs(grupo));
            return true;
        }
        public bool CollapseGroup(int grupo)
        {
            if (!abertos.Remove(grupo)) return false;
            GroupCollapse?.Invoke(this, new GroupCollapseEventArgs(grupo));
            return true;
        }

        /// <summary>A tap on a group (expands or collapses it) or on a child row.</summary>
        public void ClicarGrupo(int grupo) { if (!CollapseGroup(grupo)) ExpandGroup(grupo); }
        /// <summary>
        /// The id passed is the child position, not the adapter's child id as in Android, and a
        /// handler's Handled value is never read.
        /// </summary>
        public void ClicarFilho(int grupo, int filho) =>
            ChildClick?.Invoke(this, new ChildClickEventArgs(this, adaptador.GetChildView(grupo, filho, false, null, this), grupo, filho, filho));

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(ExpandableListView pai, View v, int grupo, int filho, long id) { Parent = pai; ClickedView = v; GroupPosition = grupo; ChildPosition = filho; Id = id; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public long Id { get; }
            public bool Handled { get; set; }
        }
        public class GroupExpandEventArgs : EventArgs
        {
            public GroupExpandEventArgs(int grupo) { GroupPosition = grupo; }
            public int GroupPosition { get; }
        }
        public class GroupCollapseEventArgs : EventArgs
        {
            public GroupCollapseEventArgs(int grupo) { GroupPosition = grupo; }
            public int GroupPosition { get; }
        }
    }
}
