/*
 * Gives fixed numeric codes to the Comercial levels; each value is set explicitly and the values
 * are not in sequence, so changing a number changes which code that member matches.
 */
namespace ColetorAndroid.Enumeradores
{
    public enum ComercialNivel
    {
        CadastroEnderecoPega = 46,
        PesquisaConcorrencia = 160,
        ConferenciaCega = 256,
        EstoqueMovimentacaoSolicitacao = 521,
        EstoqueProducaoSolicitacaoPorSetor = 523,
        EstoqueProducaoLoteUma = 533,
        LiberarCanhoto = 925,
        EscanearCanhotoEmissao = 929
    }
}
