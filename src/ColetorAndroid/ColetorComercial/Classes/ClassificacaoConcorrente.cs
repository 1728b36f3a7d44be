/*
 * Code and name pair displayed by its name. The nested enum holds two distinct negative values,
 * Todas and JaColetado.
 */
using ColetorAndroid.Util;
using ColetorAndroid.Dal;
using System.Data.SqlClient;
using SQLite;
using Newtonsoft.Json;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class ClassificacaoConcorrente
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }

        public override string ToString() => Nome;

        public enum TipoClassificacao
        {
            Todas = -1,
            JaColetado = -2
        }
    }
}
