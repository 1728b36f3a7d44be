/*
 * Names the kinds of audit; Geral is 0, so it is the default value.
 */
namespace ColetorAndroid.Enumeradores
{
    public enum TipoAuditoria
    {
        Geral = 0,
        ComPreco = 1,
        Cega = 2,
        Validade = 3
    }
}
