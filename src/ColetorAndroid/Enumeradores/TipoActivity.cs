/*
 * Identifies activity kinds by numeric code in separate ranges: plain values up to 19, 101 for
 * Loja, 201 to 210 for Dorsal and 301 upward for Comercial. There is no zero member, so a default
 * value matches no named activity.
 */
namespace ColetorAndroid.Enumeradores
{
    public enum TipoActivity
    {
        Movimentacao = 1,
        ConferenciaUME = 2,
        Reabastecimento = 3,
        Separacao = 4,
        Carregamento = 5,
        Etiquetar = 6,
        Recebimento = 7,
        SeparacaoPI = 8,
        MovimentacaoUME = 9,
        Inventario = 10,
        InventarioWmsLoja = 11,
        ReabastecimentoLoja = 12,
        RecebimentoItemWmsLoja = 13,
        RecebimentoItemLista = 14,
        /// <summary>
        /// Values 15 and 17 are skipped; a cast from either number still compiles but gives a value
        /// with no name.
        /// </summary>
        Auditoria = 16,
        ConferenciaPalete = 18,
        BuscarUmeAvulsa = 19,
        LojaConcorrencia = 101,
        DorsalSeparacaoDAV = 201,
        DorsalSeparacaoDAVSubstituto = 202,
        DorsalSeparacaoDAVMotivoCorte = 203,
        DorsalConferenciaDAVCaixa = 204,
        DorsalConferenciaDAVCaixaItem = 205,
        DorsalComanda = 206,
        DorsalCarregamentoPedidos = 207,
        DorsalCarregamentoCaixas = 208,
        DorsalSeparacaoDAVMultiplosFracionados = 209,
        DorsalDAV = 210,
        ComercialTransferenciaEstoque = 301,
        ComercialRecebimentoItem = 302
    }
}
