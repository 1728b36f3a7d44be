/*
 * Order line item with product, package, quantity and unit value, plus the Android list adapters
 * for orders and for their items. Each adapter wraps a caller-supplied list and fills the built-in
 * two-text row with the entity's Linha1 and Linha2, reusing convertView when Android supplies one.
 * ToString joins the same two lines, while ToString_Old builds an alternative three-line layout.
 */
using Android.App;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class PedidoItem
    {
        public int cdPedidoItem { get; set; }
        public int cdProduto { get; set; }
        public string nmProduto { get; set; }
        public string cdEmbalagem { get; set; }
        public decimal qtEmbalagem { get; set; }
        public string Embalagem { get; set; }
        public decimal qtPedidoItem { get; set; }
        public decimal vlPedidoItem { get; set; }

        public string ToString_Old()
        {
            // Builds three lines: name, then package with quantity and unit value, then the total.
            string strLista = $"{nmProduto}" +
                              $"\n{Embalagem}" +
                              $" Qt.: {qtPedidoItem:###,###,##0.###}" +
                              $" Unit.: {vlPedidoItem:C2}" +
                              $"\nTotal: {(vlPedidoItem * qtPedidoItem):C2}";
            return strLista;
        }

        public override string ToString()
        {
            return Linha1 + "\n" + Linha2;
        }

        public string Linha1
        {
            get
            {
                return $" {nmProduto} ({Embalagem})";
            }
        }

        public string Linha2
        {
            get
            {
                // The total is value times quantity, so 3 units at 2.50 give 7.50 in currency
                // format. Quantities show group separators and up to three decimals, and the value
                // sits under the "Emb." label.
                return $" Qt.: {qtPedidoItem:###,###,##0.###} | Emb.: {vlPedidoItem:C2} | Total: {(vlPedidoItem * qtPedidoItem):C2}";
            }
        }
    }

    public class PedidoListAdapter : BaseAdapter<Pedido>
    {
        /// <summary>
        /// Keeps the caller's list reference rather than a copy.
        /// </summary>
        private List<Pedido> Pedidos;
        private Activity context;

        public PedidoListAdapter(Activity currentContext, List<Pedido> PedidoList)
        {
            Pedidos = PedidoList;
            context = currentContext;
        }

        public override Pedido this[int position]
        {
            // ToArray copies the whole list on every indexer call.
            get { return Pedidos.ToArray()[position]; }
        }

        public override int Count
        {
            get { return Pedidos.Count; }
        }

        public override long GetItemId(int position)
        {
            // Row ids are just positions, so they shift when the list changes.
            return position;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {

            var view = convertView; // re-use an existing view, if one is available

            if (view == null) // otherwise create a new one
            {
                int viewLayout = Android.Resource.Layout.SimpleListItem2;
                view = context.LayoutInflater.Inflate(viewLayout, null);
            }

            // Pedido's Linha1 and Linha2 are virtual, so a PedidoHistorico in this list shows its
            // own versions of those lines.
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = Pedidos[position].Linha1;
            view.FindViewById<TextView>(Android.Resource.Id.Text2).Text = Pedidos[position].Linha2;

            return view;
        }
    }

    public class PedidoItemListAdapter : BaseAdapter<PedidoItem>
    {
        /// <summary>
        /// PedidoItems is the caller's list, not a copy.
        /// </summary>
        private List<PedidoItem> PedidoItems;
        private Activity context;

        public PedidoItemListAdapter(Activity currentContext, List<PedidoItem> PedidoItemList)
        {
            PedidoItems = PedidoItemList;
            context = currentContext;
        }

        public override PedidoItem this[int position]
        {
            get { return PedidoItems.ToArray()[position]; }
        }

        public override int Count
        {
            get { return PedidoItems.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {

            var view = convertView; // re-use an existing view, if one is available

            if (view == null) // otherwise create a new one
            {
                int viewLayout = Android.Resource.Layout.SimpleListItem2;
                view = context.LayoutInflater.Inflate(viewLayout, null);
            }

            // Rows show the item name with its package on top, and quantity, value and total
            // below.
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = PedidoItems[position].Linha1;
            view.FindViewById<TextView>(Android.Resource.Id.Text2).Text = PedidoItems[position].Linha2;

            return view;
        }
    }
}
