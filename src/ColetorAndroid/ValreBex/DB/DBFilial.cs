/*
 * Queries the branch table for one code and builds a Filial from the first returned row, copying
 * only its code and name.
 */
using ColetorAndroid.Dal;
using ColetorAndroid.Util;
using System;
using System.Linq;

namespace ColetorAndroid.ValreBex.DB
{
    /// <summary>
    /// Reads a branch row from the company database and maps it to the ValreBex Filial entity.
    /// </summary>
    public class DBFilial
    {
        public ColetorAndroid.ValreBex.Entidades.Filial RecuperaFilial(Int32 cdFilial)
        {
            try
            {
                // cdFilial is an Int32, so the formatted text holds only digits and an optional
                // minus sign.
                var dt = Dados.SelectSQL(string.Format("select * from tbFilial where cdFilial = {0}", cdFilial), "Filial");
                // With no matching row the result is null; query errors are rethrown to the caller
                // unchanged.
                if (dt.Rows.Count > 0)
                {
                    ColetorAndroid.ValreBex.Entidades.Filial filial = new ColetorAndroid.ValreBex.Entidades.Filial();
                    filial.Codigo = Convert.ToInt32(dt.Rows[0]["cdFilial"]);
                    filial.Nome = Convert.ToString(dt.Rows[0]["nmFilial"]);

                    return filial;
                }
                else
                    return null;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
