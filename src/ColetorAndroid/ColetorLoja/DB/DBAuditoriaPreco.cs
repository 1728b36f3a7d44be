using System;
using ColetorLojaApp.Entidades;

namespace ColetorAndroid.ColetorLoja.DB
{
    public class DBAuditoriaPreco
    {
        public Produto RecuperaProduto(long cdEan)
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public Produto RecuperarSuperProduto(int cdSuperProduto)
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }
    }
}
