using System;
using ColetorAndroid.ColetorLoja.Entidades;

namespace ColetorAndroid.ColetorLoja.DB
{
    public class DBColetorLeitura
    {
        public void Adicionar(ColetorLeitura coletorLeitura)
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }
    }
}
