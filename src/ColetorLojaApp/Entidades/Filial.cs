/*
 * A plain branch record holding only a code and a name.
 */
using ColetorAndroid.Util;

namespace ColetorLojaApp.Entidades
{
    public class Filial
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
            
    }
}
