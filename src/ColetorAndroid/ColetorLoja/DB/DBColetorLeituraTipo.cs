using System;
using System.Collections.Generic;
using ColetorAndroid.ColetorLoja.Entidades;

namespace ColetorAndroid.ColetorLoja.DB
{
    public class DBColetorLeituraTipo
    {
        public List<ColetorLeituraTipo> Buscar()
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }
    }
}
