/*
 * Keeps a restocking queue in tbColetorReabastecimento. SolicitaProduto inserts a request for a
 * product, AtualizaSolicitaProduto rewrites a request's note, requester and date,
 * ReabasteceProduto marks it restocked, and Buscar lists the requests still open. An entry counts
 * as open while dtReabastecimento is NULL, and ReabasteceProduto sets it, so a marked request
 * drops out of Buscar's list. The current store user from Global.UsuarioLoja is stored as
 * requester or restocker, and dates come from the server's GETDATE(). Errors are caught and
 * rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using ColetorAndroid;
using ColetorAndroid.ColetorLoja.Entidades;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorLoja.DB
{
    /// <summary>
    /// Classe de banco de dados para os coletores de reabastecimento
    /// </summary>
    public class DBColetorReabastecimento
    {
        /// <summary>
        /// Confirma o reabastecimento de um produto
        /// </summary>
        /// <param name="cdColetorReabastecimento">Código da coleta</param>
        /// <param name="cdProduto">Código do produto</param>
        public void ReabasteceProduto(long cdColetorReabastecimento, int cdProduto)
        {
            try
            {
                SqlParameter[] parms =
                {
                    new SqlParameter()
                    {
                        ParameterName = "@cdColetorReabastecimento",
                        Value = cdColetorReabastecimento,
                        DbType = DbType.Int64
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@cdProduto",
                        Value = cdProduto,
                        DbType = DbType.Int32
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@cdUsuarioReabasteceu",
                        Value = Global.UsuarioLoja.Codigo,
                        DbType = DbType.Int32
                    }
                };

                // Both the entry code and the product code must match, so a mismatched pair
                // updates no row. The WHERE clause does not test dtReabastecimento, so calling
                // this again replaces the restocker and date.
                string sql = "UPDATE tbColetorReabastecimento SET cdUsuarioReabasteceu = @cdUsuarioReabasteceu, dtReabastecimento = GETDATE() " +
                             "WHERE cdColetorReabastecimento = @cdColetorReabastecimento AND cdProduto = @cdProduto";

                Dados.ComandoSQL(sql, parms);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Solicita o reabastecimento de um produto
        /// </summary>
        /// <param name="cdProduto">Código do produto a ser reabastecido</param>
        /// <param name="txObs">Observação do produto</param>
        public void SolicitaProduto(int cdProduto, string txObs)
        {
            try
            {
                SqlParameter[] parms =
                {
                    new SqlParameter()
                    {
                        ParameterName = "@cdProduto",
                        Value = cdProduto,
                        DbType = DbType.Int32
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@cdUsuarioSolicitou",
                        Value = Global.UsuarioLoja.Codigo,
                        DbType = DbType.Int32
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@txObs",
                        Value = !string.IsNullOrEmpty(txObs) ? txObs : (object)DBNull.Value,
                        DbType = DbType.String
                    }
                };

                // The insert gives no cdColetorReabastecimento and leaves the restock columns out.
                string sql = "INSERT INTO tbColetorReabastecimento (cdProduto, cdUsuarioSolicitou, txObs, dtSolicitacao) VALUES " +
                             "(@cdProduto, @cdUsuarioSolicitou, @txObs, GETDATE())";

                Dados.ComandoSQL(sql, parms);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Atualiza a solicitação de um produto
        /// </summary>
        /// <param name="cdProduto">Código do produto a ser atualizado</param>
        /// <param name="txObs">Observação do produto</param>
        /// <param name="cdColetorReabastecimento">Código da coleta</param>
        public void AtualizaSolicitaProduto(int cdProduto, string txObs, long cdColetorReabastecimento)
        {
            try
            {
                SqlParameter[] parms =
                {
                    new SqlParameter()
                    {
                        ParameterName = "@cdProduto",
                        Value = cdProduto,
                        DbType = DbType.Int32
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@cdUsuarioSolicitou",
                        Value = Global.UsuarioLoja.Codigo,
                        DbType = DbType.Int32
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@txObs",
                        Value = !string.IsNullOrEmpty(txObs) ? txObs : (object)DBNull.Value,
                        DbType = DbType.String
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@cdColetorReabastecimento",
                        Value = cdColetorReabastecimento,
                        DbType = DbType.Int64
                    }
                };

                // Requester and request date are replaced with the current user and time. Buscar
                // orders by cdColetorReabastecimento, so this does not move the entry in the
                // queue.
                string sql = "UPDATE tbColetorReabastecimento SET txObs = @txObs, cdUsuarioSolicitou = @cdUsuarioSolicitou, dtSolicitacao = GETDATE() " +
                             "WHERE cdColetorReabastecimento = @cdColetorReabastecimento AND cdProduto = @cdProduto";

                Dados.ComandoSQL(sql, parms);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Obtém a fila de reabastecimento
        /// </summary>
        public List<ColetorReabastecimento> Buscar()
        {
            try
            {
                // All four placeholders take Banco.CdEmpresa. The outer joins keep requests whose
                // product or super product has no row. For those, the classification code falls
                // back to -1 and the name to '<SEM CLASSIFICAÇÃO>'.
                string sql = string.Format(
                    @"
SELECT 
    tbColetorReabastecimento.cdColetorReabastecimento
    , tbColetorReabastecimento.cdUsuarioSolicitou
    , tbColetorReabastecimento.dtSolicitacao
    ,  tbColetorReabastecimento.cdUsuarioReabasteceu
    , tbColetorReabastecimento.dtReabastecimento
    , tbColetorReabastecimento.cdProduto
    , dbo.fnNomeProduto(tbColetorReabastecimento.cdProduto, {0}) as nmProduto
    , txObs
    , ISNULL(dbo.fnCodigoHierarquiaNivel(tbSuperProduto.cdClassificacaoProduto, {1}, 1), -1) as cdClassificacaoProduto
    , ISNULL(dbo.fnClassificacaoNomeCompleto(dbo.fnCodigoHierarquiaNivel(tbSuperProduto.cdClassificacaoProduto, {2}, 1), {3}), '<SEM CLASSIFICAÇÃO>') AS nmClassificacaoProduto
FROM 
    tbColetorReabastecimento 
    LEFT OUTER JOIN tbProduto ON tbProduto.cdProduto = tbColetorReabastecimento.cdProduto 
    LEFT OUTER JOIN tbSuperProduto ON tbSuperProduto.cdSuperProduto = tbProduto.cdSuperProduto 
WHERE 
    tbColetorReabastecimento.dtReabastecimento IS NULL 
ORDER BY 
    cdColetorReabastecimento",
                    Banco.CdEmpresa,
                    Banco.CdEmpresa,
                    Banco.CdEmpresa,
                    Banco.CdEmpresa
                    );

                var dtb = Dados.SelectSQL(sql, "tbColetorLeituraTipo");
                var coletas = new List<ColetorReabastecimento>();

                // The count check only guards the loop, so an empty queue still returns an empty
                // list, not null.
                if (dtb.Rows.Count > 0)
                {
                    foreach (DataRow row in dtb.Rows)
                    {
                        // The restock date is NULL in every row here, so neither restock column is
                        // mapped. A NULL product name becomes an empty string through
                        // DBNull.ToString.
                        ColetorReabastecimento coleta = new ColetorReabastecimento
                        {
                            CdColetorReabastecimento = Convert.ToInt64(row["cdColetorReabastecimento"]),
                            cdProduto = Convert.ToInt32(row["cdProduto"]),
                            NmProduto = row["nmProduto"].ToString(),
                            txObs = Rotinas.NZ(row["txObs"], "").ToString(),
                            cdUsuarioSolicitou = Convert.ToInt32(row["cdUsuarioSolicitou"]),
                            dtSolicitacao = Convert.ToDateTime(row["dtSolicitacao"]),
                            CdClassificacao = Convert.ToInt32(row["cdClassificacaoProduto"]),
                            NmClassificacao = row["nmClassificacaoProduto"].ToString()
                        };

                        coletas.Add(coleta);
                    }
                }

                return coletas;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
