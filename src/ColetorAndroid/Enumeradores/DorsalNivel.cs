/*
 * Names the Dorsal level codes as one unbroken block from 1301 to 1309; each value is written out,
 * so reordering the members does not shift their numbers.
 */
namespace ColetorAndroid.Enumeradores
{
    public enum DorsalNivel
    {
        ColetorCriarDAV = 1301,
        ColetorEditarDAV = 1302,
        ColetorSepararDAV = 1303,
        ColetorSepararDAVEspecifico = 1304,
        ColetorConferirDAV = 1305,
        ColetorCarregarDAV = 1306,
        ColetorRegistrarEnvio = 1307,
        ColetorRegistrarEntrega = 1308,
        ColetorComanda = 1309
    }
}
