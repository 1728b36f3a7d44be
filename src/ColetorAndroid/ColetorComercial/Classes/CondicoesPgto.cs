/*
 * Payment condition stored in SQLite, keyed by CdCondicao and displayed by its name.
 */
using ColetorAndroid.Util;
using ColetorAndroid.Dal;
using System.Data.SqlClient;
using SQLite;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class CondicoesPgto
    {
        [PrimaryKey]
        public int CdCondicao { get; set; }
        public string NmCondicao { get; set; }

        public override string ToString() => NmCondicao;
    }
}
