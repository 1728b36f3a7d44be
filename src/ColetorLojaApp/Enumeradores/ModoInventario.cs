/*
 * Has two modes numbered 1 and 2; a default value of zero matches neither.
 */
namespace ColetorLojaApp.Enumeradores
{
    public enum ModoInventario
    {
        Contagem = 1,
        Conferencia = 2
    }
}
