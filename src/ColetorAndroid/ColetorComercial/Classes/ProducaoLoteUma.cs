/*
 * Holds a production batch with its outbound and inbound unit lists and writes it to SQL Server
 * through the Dados helper. Adiciona opens a transaction, inserts the header, keeps the code it
 * gets back and then syncs the items; Modifica only syncs the items for a batch that already has a
 * code. AtualizaItens reads the stored unit codes, passes each listed item to
 * InsereOuAtualizaItemNoBanco, which updates or inserts it and strikes its code off, and then
 * deletes the stored rows still left. Both public methods write a log entry keyed by iDocChave
 * before they commit.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Collections.Generic;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorComercial.Classes
{
    public class ProducaoLoteUma
    {
        /// <summary>
        /// Both lists start empty, so AtualizaItens can run over a fresh batch without null checks.
        /// </summary>
        public ProducaoLoteUma()
        {
            UmasSaida = new List<ProducaoLoteUmaItem>();
            UmasEntrada = new List<ProducaoLoteUmaItem>();
        }

        /// <summary>
        /// Stays 0 until Adiciona assigns the generated code, and goes back to 0 if Adiciona fails.
        /// </summary>
        public Int64 CdWmsCargaUmaProducaoLote { get; set; }
        public string NmWmsCargaUmaProducaoLote { get; set; }
        public DateTime? DtLote { get; set; }
        public List<ProducaoLoteUmaItem> UmasSaida { get; set; }
        public List<ProducaoLoteUmaItem> UmasEntrada { get; set; }
        //Log
        public int iDocTipo { get { return 243; } }
        public int cdLock { get { return 256; } }
        /// <summary>
        /// Six-digit filial followed by the batch code padded to thirteen digits; for example,
        /// filial 12 and batch 345 give "000012" + "0000000000345".
        /// </summary>
        public string iDocChave { get { return string.Format("{0:000000}{1:0000000000000}", Banco.CdEmpresaFilial, this.CdWmsCargaUmaProducaoLote); } }

        /// <summary>
        /// Inserts the header, syncs items and writes the audit log in one transaction; any failure
        /// rolls back all three and leaves the batch new again (code 0).
        /// </summary>
        public void Adiciona()
        {
            try
            {
                Dados.TransSQL();

                long cd = 0;
                SqlParameter[] parsLote = new SqlParameter[]{
                new SqlParameter(){ParameterName = "@cdPessoaFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32}
                , new SqlParameter(){ParameterName = "@nmWmsCargaUmaProducaoLote", Value = this.NmWmsCargaUmaProducaoLote ?? "", DbType = DbType.String}
                };
                // The code returned through cd is stored before AtualizaItens runs, because the
                // item parameters and the log key are both built from it.
                Dados.ComandoSQL("INSERT INTO tbWmsCargaUmaProducaoLote (cdPessoaFilial, nmWmsCargaUmaProducaoLote, dtLote) VALUES (@cdPessoaFilial, @nmWmsCargaUmaProducaoLote, getdate()) ", parsLote, out cd);
                this.CdWmsCargaUmaProducaoLote = cd;

                AtualizaItens();

                Rotinas.GravaLogComercial(this.iDocTipo, this.iDocChave, string.Format("Inclusão via coletor."));

                Dados.CommitSQL();
            }
            catch (Exception err)
            {
                Dados.RollBackSQL();
                this.CdWmsCargaUmaProducaoLote = 0;
                throw err;
            }
        }

        /// <summary>
        /// Expects CdWmsCargaUmaProducaoLote to already hold a stored batch code; on failure it
        /// rolls back but leaves the code as it was.
        /// </summary>
        public void Modifica()
        {
            try
            {
                Dados.TransSQL();

                AtualizaItens();

                Rotinas.GravaLogComercial(this.iDocTipo, this.iDocChave, string.Format("Alteração via coletor."));

                Dados.CommitSQL();
            }
            catch (Exception err)
            {
                Dados.RollBackSQL();
                throw err;
            }
        }

        /// <summary>
        /// Syncs the stored items with UmasSaida and UmasEntrada inside the caller's open
        /// transaction. For example, stored units 10, 11 and 12, outbound 10 and inbound 13 lead to
        /// an update of 10, an insert of 13 and a delete of 11 and 12.
        /// </summary>
        private void AtualizaItens()
        {
            List<string> umasNoBanco = new List<string>();

            DataTable dt = Dados.SelectSQL(string.Format("SELECT * FROM tbWmsCargaUmaProducaoLoteItem WHERE cdPessoaFilial = {0} AND cdWmsCargaUmaProducaoLote = {1} ",
                Banco.CdEmpresaFilial, this.CdWmsCargaUmaProducaoLote), "tb");

            // Codes are kept as strings so they can be matched by text and later joined straight
            // into the DELETE's IN list.
            if (dt.Rows.Count > 0)
                umasNoBanco = dt.AsEnumerable().Select(drw => drw.Field<long>("cdWmsCargaUma").ToString()).Distinct().ToList();

            // The outbound pass runs first, which makes the inbound pass's check against UmasSaida
            // meaningful.
            foreach (ProducaoLoteUmaItem item in UmasSaida)
            {
                InsereOuAtualizaItemNoBanco(umasNoBanco, item, false);
            }

            foreach (ProducaoLoteUmaItem item in UmasEntrada)
            {
                InsereOuAtualizaItemNoBanco(umasNoBanco, item, true);
            }

            // The guard skips the DELETE when nothing is left over, since SQL Server rejects an
            // empty IN ().
            if (umasNoBanco.Count > 0)
            {
                Dados.ComandoSQL(string.Format("DELETE FROM tbWmsCargaUmaProducaoLoteItem WHERE cdPessoaFilial = {0} AND cdWmsCargaUmaProducaoLote = {1} AND cdWmsCargaUma IN ({2}) ",
                Banco.CdEmpresaFilial, this.CdWmsCargaUmaProducaoLote, string.Join(",", umasNoBanco.ToArray())));
            }
        }

        /// <summary>
        /// A unit found in umasNoBanco is removed from it after updating, so whatever remains at
        /// the end is what AtualizaItens deletes; a unit present in both lists is written by the
        /// outbound pass and updated by the inbound one, so the last write decides inEntrada.
        /// </summary>
        private void InsereOuAtualizaItemNoBanco(List<string> umasNoBanco, ProducaoLoteUmaItem item, bool inEntrada)
        {
            SqlParameter[] pars = this.MontaParametrosItem(item, inEntrada);

            // The code is formatted the same way as in AtualizaItens so the string comparison
            // matches; an inbound unit that is also outbound already has its row from that pass.
            if (umasNoBanco.Contains(string.Format("{0}", item.CdWmsCargaUma)) || (inEntrada && UmasSaida.Any(i => i.CdWmsCargaUma == item.CdWmsCargaUma)))
            {
                Dados.ComandoSQL("UPDATE tbWmsCargaUmaProducaoLoteItem SET cdProduto = @cdProduto, cdEmpresaProduto = @cdEmpresaProduto, cdEmbalagem = @cdEmbalagem, qtEmbalagem = @qtEmbalagem, qtItem = @qtItem, " +
                "qtVolumes = @qtVolumes, inEntrada = @inEntrada WHERE cdPessoaFilial = @cdPessoaFilial AND cdWmsCargaUmaProducaoLote = @cdWmsCargaUmaProducaoLote AND cdWmsCargaUma = @cdWmsCargaUma ", pars);

                umasNoBanco.Remove(string.Format("{0}", item.CdWmsCargaUma));
            }
            else
            {
                Dados.ComandoSQL("INSERT INTO tbWmsCargaUmaProducaoLoteItem (cdPessoaFilial, cdWmsCargaUmaProducaoLote, cdWmsCargaUma, cdProduto, cdEmpresaProduto, cdEmbalagem, qtEmbalagem, qtItem, qtVolumes, inEntrada) " +
                "VALUES (@cdPessoaFilial, @cdWmsCargaUmaProducaoLote, @cdWmsCargaUma, @cdProduto, @cdEmpresaProduto, @cdEmbalagem, @qtEmbalagem, @qtItem, @qtVolumes, @inEntrada) ", pars);
            }
        }

        /// <summary>
        /// One parameter set serves both the UPDATE and the INSERT. The product's company comes
        /// from Banco.CdEmpresa rather than from the item, and inEntrada records which list the
        /// item came from.
        /// </summary>
        private SqlParameter[] MontaParametrosItem(ProducaoLoteUmaItem item, bool inEntrada)
        {
            SqlParameter[] pars = new SqlParameter[]{
            new SqlParameter(){ParameterName = "@cdPessoaFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32}
            , new SqlParameter(){ParameterName = "@cdWmsCargaUmaProducaoLote", Value = this.CdWmsCargaUmaProducaoLote, DbType = DbType.Int32}
            , new SqlParameter(){ParameterName = "@cdWmsCargaUma", Value = item.CdWmsCargaUma, DbType = DbType.Int64}
            , new SqlParameter(){ParameterName = "@cdProduto", Value = item.CdProduto, DbType = DbType.Int32}
            , new SqlParameter(){ParameterName = "@cdEmpresaProduto", Value = Banco.CdEmpresa, DbType = DbType.Int32}
            , new SqlParameter(){ParameterName = "@cdEmbalagem", Value = item.CdEmbalagem, DbType = DbType.String}
            , new SqlParameter(){ParameterName = "@qtEmbalagem", Value = item.QtEmbalagem, DbType = DbType.Decimal}
            , new SqlParameter(){ParameterName = "@qtItem", Value = item.QtItem, DbType = DbType.Decimal}
            , new SqlParameter(){ParameterName = "@qtVolumes", Value = item.QtVolumes, DbType = DbType.Int32}
            , new SqlParameter(){ParameterName = "@inEntrada", Value = inEntrada, DbType = DbType.Boolean}
            };

            return pars;
        }
    }

    public class ProducaoLoteUmaItem
    {
        public Int64 CdWmsCargaUma { get; set; }
        public int CdProduto { get; set; }
        public string Produto { get; set; }
        public string CdEmbalagem { get; set; }
        public decimal QtEmbalagem { get; set; }
        public string Embalagem { get; set; }
        public decimal QtItem { get; set; }
        public int QtVolumes { get; set; }
        public bool Fracionado { get; set; }

        public override string ToString()
        {
            // Shows product and packaging on the first line, then the unit and the quantity; for
            // example, 1234.5 prints as 1,234.5 under a culture that uses a comma for thousands.
            return string.Format("{0} - {1}\nUMA: {2} - Qtd: {3:###,##0.####}", this.Produto, this.Embalagem, this.CdWmsCargaUma, this.QtItem);
        }
    }
}
