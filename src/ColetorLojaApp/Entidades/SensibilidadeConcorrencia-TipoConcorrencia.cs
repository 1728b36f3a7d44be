/*
 * Two small lookup types, for concorrência sensitivity and type, each holding a code and a name;
 * ToString returns the name for display.
 */
using ColetorAndroid.Util;
using ColetorLojaApp.Entidades;

namespace ColetorLojaApp.Entidades
{
    public class SensibilidadeConcorrencia
    {
        public string Nome { get; set; }
        public int Codigo { get; set; }
        public override string ToString()
        {
            return this.Nome;
        }
    }

    public class TipoConcorrencia
    {
        public string Nome { get; set; }
        public int Codigo { get; set; }
        public override string ToString()
        {
            return this.Nome;
        }
    }
}
