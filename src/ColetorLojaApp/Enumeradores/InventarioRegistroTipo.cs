/*
 * Has three members numbered 1 to 3 and no zero, so a default value matches none of them.
 */
namespace ColetorLojaApp.Enumeradores
{
    public enum InventarioRegistroTipo
    {
        Insere = 1,
        Soma = 2,
        Substitui = 3
    }
}
