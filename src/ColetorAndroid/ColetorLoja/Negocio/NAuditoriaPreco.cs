/*
 * Finds a Produto by EAN, or a product by its super-product code, through DBAuditoriaPreco. It can
 * also search Produtos.xml through NAuditoriaEstoque. The file list is loaded into _produtos on
 * first use and reused by later file lookups on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ColetorAndroid.ColetorLoja.DB;
using ColetorLojaApp.Entidades;

namespace ColetorAndroid.ColetorLoja.Negocio
{
    public class NAuditoriaPreco
    {
        private IEnumerable<Produto> _produtos;
        /// <summary>
        /// Each access builds a new NAuditoriaEstoque, so it shares nothing between calls except
        /// the file paths derived from Banco.diretorio.
        /// </summary>
        public NAuditoriaEstoque Negocio 
        {
            get { return new NAuditoriaEstoque(); }
        }

        public Produto RecuperarProduto(long cdEan)
        {
            try
            {
                var db = new DBAuditoriaPreco();
                return db.RecuperaProduto(cdEan);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public Produto RecuperarSuperProduto(int cdSuperProduto)
        {
            try
            {
                var db = new DBAuditoriaPreco();
                return db.RecuperarSuperProduto(cdSuperProduto);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        public Produto RecuperarProdutoArquivo(long cdEan)
        {
            try
            {
                if (Negocio.ArquivoProdutosExiste())
                {
                    // The file is reloaded only while the cache is null or empty, so an empty
                    // Produtos.xml is reread on every lookup.
                    if (_produtos == null || _produtos.Count() == 0)
                    {
                        _produtos = Negocio.RecuperarProdutosDoArquivo();
                    }

                    // Returns the first product in file order with that EAN, or null when none
                    // matches.
                    return _produtos.FirstOrDefault(x => x.EAN == cdEan);
                }
                else
                {
                    // The existence check comes first, so this throws even when _produtos already
                    // holds data from an earlier read.
                    throw new Exception("Arquivo de produtos não encontrado.");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
