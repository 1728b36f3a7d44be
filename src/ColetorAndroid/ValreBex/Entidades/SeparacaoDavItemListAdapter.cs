/*
 * Supplies DAVItem rows to an Android list view, inflating a new row from the layout chosen at
 * construction on every GetView call. With MostraSoNome set, a row shows only NmProduto in Text1.
 * Otherwise it shows Linha1 and Linha2, and paints the row red when CdMotivoCorte is above zero.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ColetorAndroid.ValreBex.Entidades
{
    class SeparacaoDavItemListAdapter : BaseAdapter<DAVItem>
    {
        List<DAVItem> DavItens;
        Activity context;
        private bool somenteNomeProduto;
        private int layout;

        public SeparacaoDavItemListAdapter(Activity currentContext,
            List<DAVItem> PedidoItemList,
            int cdLayout = Android.Resource.Layout.SimpleListItemActivated1,
            bool MostraSoNome = false
            )
        {

            this.DavItens = PedidoItemList;
            this.context = currentContext;
            this.somenteNomeProduto = MostraSoNome;
            this.layout = cdLayout;

        }

        public override DAVItem this[int position]
        {
            // Copies the whole list to an array on each access; the item returned matches
            // DavItens[position], and an out-of-range position throws.
            get { return DavItens.ToArray()[position]; }
        }
        public override int Count
        {
            get { return DavItens.Count; }
        }

        public override long GetItemId(int position)
        {
            // The id is just the position, so an item's id changes if items before it are removed.
            return position;
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {



            // convertView is ignored, so no row is ever reused.
            View view = context.LayoutInflater.Inflate(this.layout, null);

            if (this.somenteNomeProduto == true)
            {
                view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = DavItens[position].NmProduto;
            }
            else
            {
                // The default layout has no Text2, so FindViewById returns null and the second
                // assignment throws; Text1 then gets ToString() instead of Linha1.
                try
                {
                    view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = DavItens[position].Linha1;
                    view.FindViewById<TextView>(Android.Resource.Id.Text2).Text = DavItens[position].Linha2;
                }
                catch (Exception)
                {
                    view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = DavItens[position].ToString();
                }


                // Only positive codes mark a row; 0 or negative keeps the layout's color.
                if (DavItens[position].CdMotivoCorte > 0)
                {
                    Android.Graphics.Color color = Android.Graphics.Color.ParseColor("#FF0000");
                    view.FindViewById<TextView>(Android.Resource.Id.Text1).SetTextColor(color);
                    // Text2 is absent in single-line layouts; the exception is ignored.
                    try
                    {
                        view.FindViewById<TextView>(Android.Resource.Id.Text2).SetTextColor(color);
                    }
                    catch
                    {
                    }
                }
            }

            return view;
        }


    }
}
