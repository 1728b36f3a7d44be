/*
 * Competitor of a given branch, identified by CdPessoaFilial and CdConcorrente and displayed by
 * its name. No primary key is declared.
 */
using ColetorAndroid.Util;
using ColetorAndroid.Dal;
using System.Data.SqlClient;
using SQLite;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class Concorrente
    {
        public int CdPessoaFilial { get; set; }
        public int CdConcorrente { get; set; }
        public string NmConcorrente { get; set; }

        public override string ToString() => NmConcorrente;
    }
}
