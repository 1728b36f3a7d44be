/*
 * Numbers the task kinds from 1 to 41 without gaps; there is no zero member, so a default value
 * matches no named task.
 */
namespace ColetorAndroid.Enumeradores
{
    public enum TipoTarefa
    {
        MovHorizontal = 1,
        MovVertical = 2,
        Separar = 3,
        Receber = 4,
        ConferirUME = 5,
        Reabastecer = 6,
        Carregar = 7,
        Etiquetar = 8,
        SepararPI = 9,
        SepararXD = 10,
        MovimentarUME = 11,
        Inventariar = 12,
        MovVerticalBox = 13,
        InventariarLoja = 14,
        ReabastecerLoja = 15,
        Auditoria = 16,
        SepararLoja = 17,
        ConferirPaleteExpedicao = 18,
        ConferirPaleteRecebimento = 19,
        InventariarSemEnderecamento = 20,
        ReceberEtiquetado = 21,
        ReconferirPaleteExpedicao = 22,
        UnitizarPaletes = 23,
        UnitizarUME = 24,
        QuebrarUME = 25,
        FinalizarSeparacaoPalete = 26,
        ArmazenarUMA = 27,
        AlocarUMAVazia = 28,
        RetornarUMA = 29,
        BaixarUMATotal = 30,
        BaixarUMAParcial = 31,
        AjudaRecebimento = 32,
        AjudaSeparacao = 33,
        AjudaConferirExpedicaoPalete = 34,
        AjudaConferirUME = 35,
        SepararGrandeza = 36,
        SepararLeveza = 37,
        SepararMiudeza = 38,
        SepararAvulso = 39,
        /// <summary>
        /// BuscarUmeAvulsa is 40 here but 19 in TipoActivity, so a direct numeric cast between the
        /// two enums does not keep this name.
        /// </summary>
        BuscarUmeAvulsa = 40,
        RecebimentoConferirValidade = 41
    }
}
