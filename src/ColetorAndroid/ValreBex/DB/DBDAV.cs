using System;
using ColetorAndroid.ValreBex.Entidades;

namespace ColetorAndroid.ValreBex.DB
{
    public class DBDAV
    {
        public DAVItem RetornaDadosItem(int cdEmpresa, int cdFilial, long cdEAN, bool precoDeVenda, decimal qtd)
        {
            throw new NotImplementedException("see issue 11: Dorsal: the comanda screen, DBDAV and the entities, MySQL mode");
        }
    }
}
