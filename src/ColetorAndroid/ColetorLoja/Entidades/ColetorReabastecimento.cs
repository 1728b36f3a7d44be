using System;

namespace ColetorAndroid.ColetorLoja.Entidades
{
    /// <summary>
    /// Um pedido de reabastecimento de produto ainda não atendido (tbColetorReabastecimento).
    /// </summary>
    public class ColetorReabastecimento
    {
        public long CdColetorReabastecimento { get; set; }
        public int cdProduto { get; set; }
        public string NmProduto { get; set; }
        public string txObs { get; set; }
        public int cdUsuarioSolicitou { get; set; }
        public DateTime dtSolicitacao { get; set; }
        public int CdClassificacao { get; set; }
        public string NmClassificacao { get; set; }
    }
}
