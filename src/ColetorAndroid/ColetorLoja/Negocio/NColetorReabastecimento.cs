/*
 * Forwards calls to DBColetorReabastecimento. Each method creates a new instance for the call and
 * passes its arguments through unchanged. BuscaColetorReabastecimento returns the list from Buscar
 * as is. The class keeps no state between calls, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using ColetorAndroid.ColetorLoja.DB;

namespace ColetorAndroid.ColetorLoja.Negocio
{
    public class NColetorReabastecimento
    {
        /// <summary>
        /// Returns whatever Buscar returns, with no filtering or copying here.
        /// </summary>
        public List<Entidades.ColetorReabastecimento> BuscaColetorReabastecimento()
        {
            try
            {
                DBColetorReabastecimento dbColetorReabastecimento = new DBColetorReabastecimento();
                return dbColetorReabastecimento.Buscar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Passes the long code first and the product code second, matching the order of the
        /// database method.
        /// </summary>
        public void ReabasteceProduto(long cdColetorReabastecimento, int cdProduto)
        {
            try
            {
                DBColetorReabastecimento dbColetorReabastecimento = new DBColetorReabastecimento();
                dbColetorReabastecimento.ReabasteceProduto(cdColetorReabastecimento, cdProduto);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The product code and observation text go to the database layer without any validation
        /// here.
        /// </summary>
        public void SolicitaProduto(int cdProduto, string txObs)
        {
            try
            {
                DBColetorReabastecimento dbColetorReabastecimento = new DBColetorReabastecimento();
                dbColetorReabastecimento.SolicitaProduto(cdProduto, txObs);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Takes the same product code and text as SolicitaProduto, plus a long code as the third
        /// argument, and forwards all three in that order.
        /// </summary>
        public void AtualizaSolicitaProduto(int cdProduto, string txObs, long cdColetorReabastecimento)
        {
            try
            {
                DBColetorReabastecimento dbColetorReabastecimento = new DBColetorReabastecimento();
                dbColetorReabastecimento.AtualizaSolicitaProduto(cdProduto, txObs, cdColetorReabastecimento);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
