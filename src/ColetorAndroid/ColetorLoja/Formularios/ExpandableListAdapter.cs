/*
 * Feeds an Android ExpandableListView from a list of header strings and a dictionary of child
 * strings keyed by header. Groups and children are addressed only by position: counts come from
 * the list and the dictionary, and ids are the positions themselves. The underlying data objects
 * are not exposed. Views are inflated from the ListaGrupo and ListaItem layouts, or reused when
 * Android passes a convertView, and only their text is set.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace ColetorAndroid.ColetorLoja.Formularios
{
    /// <summary>
    /// Lista expansível de textos: um grupo por cabeçalho, com os filhos do dicionário (um
    /// cabeçalho sem filhos aparece como grupo vazio).
    /// </summary>
    public class ExpandableListAdapter : BaseExpandableListAdapter
    {
        readonly Activity context;
        readonly List<string> listDataHeader;
        readonly Dictionary<string, List<string>> listDataChild;

        public ExpandableListAdapter(Activity context, List<string> listDataHeader, Dictionary<string, List<string>> listDataChild)
        {
            this.context = context;
            this.listDataHeader = listDataHeader;
            this.listDataChild = listDataChild;
        }

        List<string> Filhos(int groupPosition)
        {
            // A header that is missing from the dictionary gets a fresh empty list, so it shows
            // with zero children instead of throwing.
            return listDataChild.TryGetValue(listDataHeader[groupPosition], out List<string> filhos) ? filhos : new List<string>();
        }

        public override int GroupCount => listDataHeader.Count;

        public override int GetChildrenCount(int groupPosition) => Filhos(groupPosition).Count;

        /// <summary>
        /// Asking the list view for a group or child object yields null; text reaches the screen
        /// only through the views.
        /// </summary>
        public override Java.Lang.Object GetGroup(int groupPosition) => null;

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => null;

        /// <summary>
        /// Ids are bare positions and HasStableIds is false, so ids do not survive changes to the
        /// lists, and child ids repeat across groups.
        /// </summary>
        public override long GetGroupId(int groupPosition) => groupPosition;

        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override bool HasStableIds => false;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => true;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // A recycled view is assumed to come from the same layout, since only its label text
            // is rewritten.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ListaGrupo, null);
            view.FindViewById<TextView>(Resource.Id.lblListaGrupo).Text = listDataHeader[groupPosition];
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ListaItem, null);
            // Uses the same missing-key fallback as the child count, keeping childPosition within
            // range.
            view.FindViewById<TextView>(Resource.Id.lblListaItem).Text = Filhos(groupPosition)[childPosition];
            return view;
        }
    }
}
