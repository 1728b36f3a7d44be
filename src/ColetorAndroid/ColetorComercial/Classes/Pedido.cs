/*
 * Sales order persisted in SQLite under a string Id, with its items kept as JSON in jsonItens
 * rather than in a table of their own. Itens is ignored by SQLite and converts to and from that
 * JSON on every access. For that reason AdicionaItem and RemoveItem read the list, change it and
 * write it back. Linha1 and Linha2 build the display lines and are virtual so a subclass can
 * replace them.
 */
using Android.App;
using Android.Widget;
using ColetorAndroid.Util;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class Pedido
    {
        public Pedido()
        {
            // Seeds jsonItens with an empty JSON array so the Itens getter has text to parse
            // before any item is added.
            this.Itens = new List<PedidoItem>();
        }

        [PrimaryKey]
        public string Id { get; set; }
        public int CodigoLocal { get; set; }
        public bool Sincronizado { get; set; }

        public int cdPessoaFilial { get; set; }
        public int cdPedido { get; set; }
        public int cdPessoaComercial { get; set; }
        public int cdCondicao { get; set; }
        public int cdVendedor { get; set; }
        public DateTime dtPedido { get; set; }
        public string nmPedido { get; set; }
        public decimal vlTotal { get; set; }
        public decimal qtItens { get; set; }
        public string jsonItens { get; set; }

        [Ignore]
        public List<PedidoItem> Itens
        {
            // Each call returns a new list, so changes to it are lost unless the list is assigned
            // back to Itens.
            get
            {
                return JsonConvert.DeserializeObject<List<PedidoItem>>(this.jsonItens);
            }

            set
            {
                this.jsonItens = JsonConvert.SerializeObject(value);
            }
        }

        public void AdicionaItem(PedidoItem item)
        {
            var itens = Itens;
            itens.Add(item);
            Itens = itens;
        }

        public void RemoveItem(PedidoItem item)
        {
            var itens = Itens;

            // Matches by cdProduto, not by reference, and removes only the first match. An absent
            // product leaves the list unchanged.
            var itemApagar = itens.Where(i => i.cdProduto == item.cdProduto).FirstOrDefault();
            if (itemApagar != null)
                itens.Remove(itemApagar);

            Itens = itens;
        }

        public override string ToString()
        {
            return Linha1 + "\n" + Linha2;
        }

        public string ToString_Old()
        {
            return $"{nmPedido} - {vlTotal:C2}";
        }

        public virtual string Linha1
        {
            get
            {
                // Unsynchronized orders show PENDENTE. A synchronized order with cdPedido 42 shows
                // "<SINCRONIZADO> (42)", and one without a server code shows just
                // "<SINCRONIZADO>".
                string status = "<PENDENTE>";
                if (Sincronizado)
                {
                    if (cdPedido > 0)
                        status = $"<SINCRONIZADO> ({cdPedido})";
                    else
                        status = "<SINCRONIZADO>";
                }

                return $" {status} {nmPedido}";
            }
        }

        public virtual string Linha2
        {
            get
            {
                return $" {dtPedido:dd/MM/yy} - Itens: {qtItens:###,###,##0.###} - {vlTotal:C2}";
            }
        }
    }
}
