using System;
using System.Data;
using ColetorLojaApp.Entidades;
using ColetorLojaApp.Enumeradores;

namespace ColetorAndroid.ColetorLoja.DB
{
    public class DBEtiquetaCartaz
    {
        public void SolicitarImpresso(Produto produto, Impresso impresso)
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public string TipoImpressoraBlueTooth()
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public int LayoutEtiquetaBlueTooth()
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public int LayoutEtiquetaBlueToothAtacado1()
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public int LayoutEtiquetaBlueToothAtacado2()
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public int LayoutEtiquetaBlueToothAtacado3()
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public int EtiquetasGondolaPorPagina()
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public int EtiquetasGondolaCarreiras()
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public decimal EtiqCartazPrecoColoca100g()
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public bool PrecoColoca100gArred()
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public decimal PercentualDescontoPreco01()
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public decimal PercentualDescontoPreco02()
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }

        public DataTable RetornaDadosEtiqueta(long ean)
        {
            throw new NotImplementedException("see issue 9: Loja: the missing data classes, the Auditoria list, label bitmaps and Bluetooth printing");
        }
    }
}
