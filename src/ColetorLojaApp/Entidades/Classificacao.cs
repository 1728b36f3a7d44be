/*
 * A tree node for classifications: each one holds its code, its parent's code and its child nodes,
 * and displays as its name.
 */
using System.Collections.Generic;
using ColetorAndroid.Util;
namespace ColetorLojaApp.Entidades
{
    public class Classificacao
    {
        public string Nome { get; set; }
        public int Codigo { get; set; }
        public int CodigoPai { get; set; }
        public List<Classificacao> Classificacoes { get; set; }

        public override string ToString()
        {
            return this.Nome;
        }
    }
}
