/*
 * SQLite row with an auto-incremented id that records a registration date, a synchronization date,
 * and client and product counts.
 */
using System;
using ColetorAndroid.Util;
using ColetorAndroid.Dal;
using System.Data.SqlClient;
using SQLite;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class Cadastro
    {
        [PrimaryKey, AutoIncrement]
        public long id { get; set; }
        public DateTime dtCadastro { get; set; }
        public DateTime dtSincronizacao { get; set; }
        public int qtClientes { get; set; }
        public int qtProdutos { get; set; }
    }
}
