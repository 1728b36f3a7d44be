/*
 * Records store inventory counts in tbInventarioLoja, keyed by company, branch, inventory mode,
 * location and EAN. Parametros builds those five key parameters for every statement, and Contagem
 * is the matching WHERE clause, so each select or update addresses exactly one count. Registrar
 * first confirms the EAN exists and fetches its name. It then inserts a count, adds to it or
 * overwrites it, as tipoRegistro says. JaExisteContagem reports whether a row already exists for a
 * key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using ColetorAndroid.Dal;
using ColetorAndroid.Util;
using ColetorLojaApp.Enumeradores;

namespace ColetorAndroid.ColetorLoja.DB
{
    /// <summary>
    /// Classe de banco de dados para o inventário da loja: uma contagem por filial, modo, local e EAN
    /// (tbInventarioLoja)
    /// </summary>
    public class DBInventarioLoja
    {
        /// <summary>
        /// The leading space matters because this text is appended directly after SQL that does not
        /// end in a space.
        /// </summary>
        const string Contagem = " WHERE cdEmpresa = @cdEmpresa AND cdPessoaFilial = @cdPessoaFilial AND cdModoInventario = @cdModoInventario " +
                                "AND cdLocal = @cdLocal AND cdEAN = @cdEAN";

        SqlParameter[] Parametros(ModoInventario modo, int local, long ean, params SqlParameter[] outros)
        {
            var parms = new List<SqlParameter>
            {
                new SqlParameter("@cdEmpresa", Banco.CdEmpresa) { DbType = DbType.Int32 },
                new SqlParameter("@cdPessoaFilial", Banco.CdEmpresaFilial) { DbType = DbType.Int32 },
                new SqlParameter("@cdModoInventario", (int)modo) { DbType = DbType.Int32 },
                new SqlParameter("@cdLocal", local) { DbType = DbType.Int32 },
                new SqlParameter("@cdEAN", ean) { DbType = DbType.Int64 }
            };
            parms.AddRange(outros);
            return parms.ToArray();
        }

        /// <summary>
        /// Insere, soma ou substitui a contagem do produto no local e devolve em descricao o nome do
        /// produto; um EAN que não existe não é registrado
        /// </summary>
        public void Registrar(ModoInventario modo, int local, decimal quantidade, long ean, InventarioRegistroTipo tipoRegistro, ref string descricao)
        {
            try
            {
                // This lookup ignores branch, mode and location; it only proves the EAN exists for
                // the company and supplies its name.
                DataTable dtb = Dados.SelectSQL("SELECT dbo.fnNomeProduto(cdProduto, cdEmpresa) AS nmProduto FROM tbProdutoVenda " +
                                                "WHERE cdEmpresa = @cdEmpresa AND cdEAN = @cdEAN", "tbProdutoVenda", Parametros(modo, local, ean));
                if (dtb.Rows.Count == 0)
                {
                    // An unknown EAN throws before anything is written, so no count row is created
                    // for it.
                    throw new Exception(string.Format("Produto não encontrado: EAN {0}", ean));
                }

                string sql;
                switch (tipoRegistro)
                {
                    // Insere creates the row. Soma and the default case are UPDATEs, so if no row
                    // matches the key they change nothing.
                    case InventarioRegistroTipo.Insere:
                        sql = "INSERT INTO tbInventarioLoja (cdEmpresa, cdPessoaFilial, cdModoInventario, cdLocal, cdEAN, qtContagem, cdUsuario, dtContagem) VALUES " +
                              "(@cdEmpresa, @cdPessoaFilial, @cdModoInventario, @cdLocal, @cdEAN, @qtContagem, @cdUsuario, GETDATE())";
                        break;
                    // Soma accumulates: a stored count of 5 plus a reading of 3 becomes 8.
                    case InventarioRegistroTipo.Soma:
                        sql = "UPDATE tbInventarioLoja SET qtContagem = qtContagem + @qtContagem, cdUsuario = @cdUsuario, dtContagem = GETDATE()" + Contagem;
                        break;
                    // Any other tipoRegistro replaces the stored count with the new reading.
                    default:
                        sql = "UPDATE tbInventarioLoja SET qtContagem = @qtContagem, cdUsuario = @cdUsuario, dtContagem = GETDATE()" + Contagem;
                        break;
                }

                // Every write also stamps the current user and the server time.
                Dados.ComandoSQL(sql, Parametros(modo, local, ean,
                    new SqlParameter("@qtContagem", quantidade) { DbType = DbType.Decimal },
                    new SqlParameter("@cdUsuario", Global.UsuarioLoja.Codigo) { DbType = DbType.Int32 }));

                // descricao is set only after the write succeeds; a null product name is replaced
                // by NZ's default.
                descricao = Rotinas.NZ(dtb.Rows[0]["nmProduto"], "").ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Diz se o produto já foi contado no local, no modo dado
        /// </summary>
        public bool JaExisteContagem(ModoInventario modo, int local, long ean)
        {
            try
            {
                DataTable dtb = Dados.SelectSQL("SELECT qtContagem FROM tbInventarioLoja" + Contagem, "tbInventarioLoja", Parametros(modo, local, ean));
                // Only the presence of a row matters; the quantity read is not used.
                return dtb.Rows.Count > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
