/*
 * Order history entry that extends Pedido with status, client, invoice and billing details, shown
 * as three lines: client, status with order code, and value with due date and document.
 * PedidoHistoricoListAdapter binds a list of these entries to Android's two-text list row, packing
 * the first two lines into the top text.
 */
using Android.App;
using Android.Widget;
using ColetorAndroid.Util;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class PedidoHistorico : Pedido
    {
        public string Situacao { get; set; }
        public string NmVendedor { get; set; }
        public string NmCliente { get; set; }
        public int CdNota { get; set; }
        public int NumeroNota { get; set; }
        public DateTime? DtEmissaoNota { get; set; }
        public int CdConta { get; set; }
        public decimal VlFatura { get; set; }
        public decimal VlPagoFatura { get; set; }
        public DateTime? PrimeiroVencimento { get; set; }

        public override string ToString()
        {
            return Linha3 + "\n" + Linha1 + "\n" + Linha2;
        }

        public override string Linha1
        {
            get
            {
                // Situacao is upper-cased, so "aberto" with cdPedido 10 shows "<ABERTO> - Cód: 10
                // ".
                return $"<{Situacao.ToUpper()}> - Cód: {cdPedido} ";
            }
        }

        public override string Linha2
        {
            get
            {
                string nota = "";
                // A billing account takes precedence: CdConta 15 with NumeroNota 300 shows " -
                // Fatura: 15". The note number appears only when there is no account, and with
                // neither the suffix is empty. A null PrimeiroVencimento leaves the date blank.
                if (CdConta > 0)
                    nota = $" - Fatura: {CdConta}";
                else if (NumeroNota > 0)
                    nota = $" - Nota: {NumeroNota}";

                return $"{vlTotal:C2} - Vcto: {PrimeiroVencimento:dd/MM/yy}{nota}";
            }
        }

        public string Linha3
        {
            get
            {
                // Concatenating with an empty string turns a null NmCliente into an empty string.
                return NmCliente + "";
            }
        }        
    }

    public class PedidoHistoricoListAdapter : BaseAdapter<PedidoHistorico>
    {
        /// <summary>
        /// Holds the caller's list itself, so the adapter shows whatever that list contains at the
        /// time.
        /// </summary>
        private List<PedidoHistorico> Pedidos;
        private Activity context;

        public PedidoHistoricoListAdapter(Activity currentContext, List<PedidoHistorico> PedidoList)
        {
            Pedidos = PedidoList;
            context = currentContext;
        }

        public override PedidoHistorico this[int position]
        {
            // Copies the list to an array on every access before indexing.
            get { return Pedidos.ToArray()[position]; }
        }

        public override int Count
        {
            get { return Pedidos.Count; }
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

            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = $"{Pedidos[position].Linha3}" + "\n" + $"{Pedidos[position].Linha1}"; 
            view.FindViewById<TextView>(Android.Resource.Id.Text2).Text = $"{Pedidos[position].Linha2}";

            return view;
        }
    }
}
