/*
 * Classifies the result of a price check; OK is 0, the default value.
 */
namespace ColetorAndroid.Enumeradores
{
    public enum StatusPrecoAuditoria
    {
        OK = 0,
        SemPreco = 1,
        PrecoErrado = 2
    }
}
