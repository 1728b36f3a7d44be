/*
 * Has three location kinds numbered 1 to 3; zero, the default value, has no member.
 */
namespace ColetorLojaApp.Enumeradores
{
    public enum TipoLocal
    {
        Lista = 1,
        Pesados = 2,
        Coletor = 3
    }
}
