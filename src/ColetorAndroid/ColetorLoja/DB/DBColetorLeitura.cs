/*
 * Saves a finished collector reading as one header row plus numbered item rows, all inside a
 * transaction held by Dados. The header insert returns its generated key, and every item insert
 * reuses that key together with a sequence number starting at 1. The key is written back to the
 * reading object only after the commit. Any failure rolls everything back, so no partial reading
 * stays in the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ColetorAndroid.ColetorLoja.Entidades;
using ColetorAndroid.Dal;

namespace ColetorAndroid.ColetorLoja.DB
{
    /// <summary>
    /// Classe de banco de dados para as leituras do coletor
    /// </summary>
    public class DBColetorLeitura
    {
        /// <summary>
        /// Grava a leitura (tbColetorLeitura) e seus itens (tbColetorLeituraItem) numa só transação
        /// </summary>
        /// <param name="coletorLeitura">Leitura terminada, com seus itens</param>
        public void Adicionar(ColetorLeitura coletorLeitura)
        {
            try
            {
                // Opens the transaction shared by the ComandoSQL calls, CommitSQL and RollBackSQL
                // below; it must run before the first insert.
                Dados.TransSQL();

                SqlParameter[] parms =
                {
                    new SqlParameter("@cdPessoaFilial", coletorLeitura.CdPessoaFilial) { DbType = DbType.Int32 },
                    new SqlParameter("@Titulo", coletorLeitura.Titulo) { DbType = DbType.String },
                    new SqlParameter("@cdColetorLeituraTipo", coletorLeitura.ColetorLeituraTipo.CdColetorLeituraTipo) { DbType = DbType.Int32 },
                    new SqlParameter("@cdUsuario", coletorLeitura.CdUsuario) { DbType = DbType.Int32 }
                };

                // A data da leitura é a do servidor, no envio.
                string sql = "INSERT INTO tbColetorLeitura (cdPessoaFilial, Titulo, cdColetorLeituraTipo, cdUsuario, dtLeitura) VALUES " +
                             "(@cdPessoaFilial, @Titulo, @cdColetorLeituraTipo, @cdUsuario, GETDATE())";

                // The out overload yields the key generated for the new header row, which the item
                // rows need as their parent key.
                Dados.ComandoSQL(sql, parms, out long cdColetorLeitura);

                // Item numbers are assigned here in list order (1, 2, 3 …) rather than taken from
                // the items. An empty item list still saves the header on its own.
                int cdItem = 0;
                foreach (ColetorLeituraItem item in coletorLeitura.ColetorLeituraItem)
                {
                    // A data informada vem como texto; vazia ou inválida vai nula.
                    object dtInformada = DateTime.TryParse(item.DtInformada, out DateTime data) ? data : (object)DBNull.Value;

                    SqlParameter[] parmsItem =
                    {
                        new SqlParameter("@cdColetorLeitura", cdColetorLeitura) { DbType = DbType.Int64 },
                        new SqlParameter("@cdColetorLeituraItem", ++cdItem) { DbType = DbType.Int32 },
                        new SqlParameter("@cdEAN", item.CdEAN) { DbType = DbType.Int64 },
                        new SqlParameter("@qtLeitura", item.QtLeitura) { DbType = DbType.Decimal },
                        new SqlParameter("@dtInformada", dtInformada) { DbType = DbType.DateTime }
                    };

                    Dados.ComandoSQL("INSERT INTO tbColetorLeituraItem (cdColetorLeitura, cdColetorLeituraItem, cdEAN, qtLeitura, dtInformada) VALUES " +
                                     "(@cdColetorLeitura, @cdColetorLeituraItem, @cdEAN, @qtLeitura, @dtInformada)", parmsItem);
                }

                // CdColetorLeitura is set only after the commit succeeds, so after a failure the
                // object keeps its previous value.
                Dados.CommitSQL();
                coletorLeitura.CdColetorLeitura = cdColetorLeitura;
            }
            catch (Exception ex)
            {
                // Undoes the header and any items already inserted before the error propagates.
                Dados.RollBackSQL();
                throw ex;
            }
        }
    }
}
