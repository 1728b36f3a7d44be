/*
 * Selects what kind of item is printed; with no zero member, a default value matches neither kind.
 */
namespace ColetorLojaApp.Enumeradores
{
    public enum Impresso
    {
        Etiqueta = 1,
        Cartaz = 2
    }
}
