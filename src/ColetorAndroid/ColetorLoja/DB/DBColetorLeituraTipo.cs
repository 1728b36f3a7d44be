/*
 * Loads every collector reading type from tbColetorLeituraTipo into ColetorLeituraTipo objects,
 * with no filter. Each row carries a name and two flags, inRepeteProduto and inData, which are
 * converted to booleans.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ColetorAndroid.ColetorLoja.Entidades;
using ColetorAndroid.Dal;

namespace ColetorAndroid.ColetorLoja.DB
{
    /// <summary>
    /// Classe de banco de dados para os tipos de leitura do coletor
    /// </summary>
    public class DBColetorLeituraTipo
    {
        /// <summary>
        /// Obtém os tipos de leitura (tbColetorLeituraTipo), em ordem de código
        /// </summary>
        public List<ColetorLeituraTipo> Buscar()
        {
            try
            {
                string sql = "SELECT cdColetorLeituraTipo, nmColetorLeituraTipo, inRepeteProduto, inData " +
                             "FROM tbColetorLeituraTipo ORDER BY cdColetorLeituraTipo";

                // Convert.ToBoolean throws on DBNull, so a null flag in any row makes the whole
                // call fail.
                var dtb = Dados.SelectSQL(sql, "tbColetorLeituraTipo");
                var tipos = new List<ColetorLeituraTipo>();

                foreach (DataRow row in dtb.Rows)
                {
                    tipos.Add(new ColetorLeituraTipo
                    {
                        CdColetorLeituraTipo = Convert.ToInt32(row["cdColetorLeituraTipo"]),
                        NmColetorLeituraTipo = row["nmColetorLeituraTipo"].ToString(),
                        InRepeteProduto = Convert.ToBoolean(row["inRepeteProduto"]),
                        InData = Convert.ToBoolean(row["inData"])
                    });
                }

                // An empty table gives an empty list, never null.
                return tipos;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
