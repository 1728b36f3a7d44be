/*
 * Plain data holder for a stock transfer request: solicitation code, cost center, a stock type, a
 * destination stock type and history text.
 */
namespace ColetorAndroid.ColetorComercial.Classes
{
    public class EstoqueTransferencia
    {
        public int CdMovimentacaoSolicitacao { get; set; }
        public int CdCentroCusto { get; set; }
        public int CdEstoqueTipo { get; set; }
        public int CdEstoqueTipoDestino { get; set; }
        public string Historico { get; set; }
    }
}
