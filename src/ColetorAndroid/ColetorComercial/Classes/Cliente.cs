/*
 * Client record stored in SQLite and keyed by cdPessoaComercial. It carries the tax id in numeric
 * and formatted forms, plus price table, factor, payment condition and address.
 */
using Android.Content;
using Android.Widget;
using ColetorAndroid.ColetorComercial.Classes;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;
using SQLite;
using System;
using System.Data.SqlClient;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class Cliente
    {
        [PrimaryKey]
        public int cdPessoaComercial { get; set; }
        public string CpfCnpjFormatado { get; set; }
        public Int64 CpfCnpj { get; set; }
        public string nmPessoa { get; set; }
        
        public int cdTabela { get; set; }
        public decimal Fator { get; set; }
        public string nmTabela { get; set; }
        public int cdCondicao { get; set; }
        public string nmCondicao { get; set; }
        public string Endereco { get; set; }

        public override string ToString()
        {
            // Falls back to the formatted tax id when the name is null or empty, so it returns
            // null if both are missing.
            if (!string.IsNullOrEmpty(nmPessoa))
                return nmPessoa;

            return CpfCnpjFormatado;
        }
    }
}
