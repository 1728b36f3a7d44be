using System.Collections.Generic;

namespace ColetorAndroid.ValreBex.Entidades
{
    /// <summary>
    /// Uma comanda (ficha) da filial com os itens do seu pedido aberto.
    /// </summary>
    public class Comanda
    {
        public int CdFilial { get; set; }
        public int ComandaFicha { get; set; }
        public List<ComandaItem> Itens { get; set; } = new List<ComandaItem>();
    }
}
