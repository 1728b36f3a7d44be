using System;
using ColetorLojaApp.Enumeradores;

namespace ColetorAndroid.ColetorLoja.DB
{
    public class DBInventarioLoja
    {
        public void Registrar(ModoInventario modo, int local, decimal quantidade, long ean, InventarioRegistroTipo tipoRegistro, ref string descricao)
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public bool JaExisteContagem(ModoInventario modo, int local, long ean)
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }
    }
}
