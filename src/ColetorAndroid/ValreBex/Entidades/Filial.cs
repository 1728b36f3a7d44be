namespace ColetorAndroid.ValreBex.Entidades
{
    /// <summary>
    /// A filial do Dorsal: a mesma filial do Loja (Codigo, Nome).
    /// </summary>
    public class Filial : ColetorLojaApp.Entidades.Filial
    {
    }
}
