/*
 * Moves store-audit data between DBAuditoriaEstoque and two XML files under Banco.diretorio:
 * Classificacoes.xml holds a nested Classificacao tree and Produtos.xml holds flat product rows.
 * GerarArquivo and SalvarArquivoProdutos write these files, and the matching readers rebuild
 * Classificacao and Produto objects from them using the same element and attribute names. The
 * DB-backed methods only forward to the DBAuditoriaEstoque instance created in the constructor.
 * Every method that catches an exception rethrows it, so errors from disk, parsing or the database
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ColetorAndroid.ColetorLoja.DB;
using ColetorLojaApp.Entidades;
using ColetorAndroid.Util;
using System.Data;
using System.Globalization;
using System.Xml.Linq;

namespace ColetorAndroid.ColetorLoja.Negocio
{
    public class NAuditoriaEstoque
    {
        /// <summary>
        /// Created by the parameterless constructor and exposed through DB, so callers and the
        /// overloaded constructor work on this same database object.
        /// </summary>
        private DBAuditoriaEstoque _db;

        public string ArquivoClassificacao
        {
            get
            {
                // Recomputed on every get, so both file paths follow whatever Banco.diretorio
                // holds at that moment.
                return ColetorAndroid.Util.Banco.diretorio + "/Classificacoes.xml";

            }
        }

        public string ArquivoProdutos
        {
            get
            {
                return ColetorAndroid.Util.Banco.diretorio + "/Produtos.xml";

            }
        }

        public DBAuditoriaEstoque DB { get { return _db; } }

        public NAuditoriaEstoque()
        {
            _db = new DBAuditoriaEstoque();
        }

        /// <summary>
        /// The chain to this() creates _db first; without it, assigning DtbClassificacao would
        /// dereference a null field.
        /// </summary>
        public NAuditoriaEstoque(DataTable dtb):this()
        {
            _db.DtbClassificacao = dtb;
        }

        public void AtualizarEstoque()
        {
            try
            {
                DB.AtualizarEstoque();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable RecuperarClassificacoes()
        {
            try
            {
                return DB.RecuperarClassificacoes();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the top-level Classificacao elements under the Classificacoes root and recurses
        /// into nested ones through RecuperarClassificacoesFilhas. A missing file throws with a
        /// message telling the user to save first. A file without the expected root, or a Codigo or
        /// Nome attribute, or a non-numeric Codigo makes the read throw.
        /// </summary>
        public IEnumerable<Classificacao> RecuperarClassificacoesDoArquivo()
        {
            try
            {
                var retorno = new List<Classificacao>();

                if (File.Exists(ArquivoClassificacao))
                {
                    var xml = XDocument.Load(ArquivoClassificacao);

                    // Example: <Classificacoes><Classificacao Codigo="1" Nome="A"><Classificacao
                    // Codigo="2" Nome="B"/></Classificacao></Classificacoes> yields one item with
                    // Codigo 1 and a single child with Codigo 2, and that child has an empty
                    // Classificacoes list.
                    retorno = xml.Element("Classificacoes").Elements("Classificacao").Select(
                                x => new Classificacao
                                {
                                    Codigo = Convert.ToInt32(x.Attribute("Codigo").Value),
                                    Nome = x.Attribute("Nome").Value,
                                    Classificacoes = RecuperarClassificacoesFilhas(x.Elements("Classificacao"))
                                }).ToList();

                }
                else 
                {
                    throw new Exception("Arquivo de Classificações não encontrado, clique em salvar para gerar o arquivo");
                }
                return retorno;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Unlike the classification reader, a missing Produtos.xml returns an empty list instead
        /// of throwing. Decimals are parsed with InvariantCulture, which matches the
        /// culture-independent text that XAttribute writes in SalvarArquivoProdutos. Every
        /// attribute must be present, or the read throws.
        /// </summary>
        public IEnumerable<Produto> RecuperarProdutosDoArquivo()
        {
            try
            {
                var retorno = new List<Produto>();

                if (File.Exists(ArquivoProdutos))
                {
                    var xml = XDocument.Load(ArquivoProdutos);

                    retorno = xml.Element("Produtos").Elements("Produto").Select(
                                x => new Produto
                                {
                                    CodigoSuperProduto = Convert.ToInt32(x.Attribute("CodigoSuperProduto").Value),
                                    CodigoProduto = Convert.ToInt32(x.Attribute("CodigoProduto").Value),
                                    Estoque = Convert.ToDecimal(x.Attribute("Estoque").Value, CultureInfo.InvariantCulture),
                                    EAN = Convert.ToInt64(x.Attribute("EAN").Value),
                                    NomeProduto = x.Attribute("NomeProduto").Value,
                                    Preco = Convert.ToDecimal(x.Attribute("Preco").Value, CultureInfo.InvariantCulture),
                                    PrecoPromocao = Convert.ToDecimal(x.Attribute("PrecoPromocao").Value, CultureInfo.InvariantCulture),
                                    PromocaoFidelidade = Convert.ToDecimal(x.Attribute("PromocaoFidelidade").Value, CultureInfo.InvariantCulture),
                                    AtacadoPreco1 = Convert.ToDecimal(x.Attribute("PrecoAtacado").Value, CultureInfo.InvariantCulture),
                                    AtacadoQtde1 = Convert.ToInt32(x.Attribute("QtdeAtacado").Value)
                                }).ToList();

                }
                return retorno;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Recursion ends at leaves because Elements returns an empty sequence there, which
        /// produces an empty list. A null argument also gives an empty list, so every
        /// Classificacoes property comes back non-null.
        /// </summary>
        public List<Classificacao> RecuperarClassificacoesFilhas(IEnumerable<XElement> elements)
        {
            try
            {
                var retorno = new List<Classificacao>();
                if (elements != null)
                {
                    retorno = elements.Select(
                           x => new Classificacao
                           {
                               Codigo = Convert.ToInt32(x.Attribute("Codigo").Value),
                               Nome = x.Attribute("Nome").Value,
                               Classificacoes = RecuperarClassificacoesFilhas(x.Elements("Classificacao"))
                           }).ToList();
                }
                return retorno;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool ArquivoClassificacaoExiste()
        {
            return File.Exists(ArquivoClassificacao);
        }

        public bool ArquivoProdutosExiste()
        {
            return File.Exists(ArquivoProdutos);
        }

        /// <summary>
        /// File.Delete does nothing when the file is absent, so this can be called without checking
        /// ArquivoProdutosExiste first.
        /// </summary>
        public void ApagarArquivoProdutos()
        {
            System.IO.File.Delete(ArquivoProdutos);
        }

        /// <summary>
        /// Writes the tree with the names RecuperarClassificacoesDoArquivo expects and replaces any
        /// existing file. Every Nome must be non-null, because XAttribute rejects a null value.
        /// </summary>
        public void GerarArquivo(List<Classificacao> classificacoes)
        {
            try
            {
                var xml =
                    new XElement(
                        "Classificacoes",
                        from cl in classificacoes
                        select new XElement(
                                   "Classificacao",
                                   new XAttribute("Codigo", cl.Codigo),
                                   new XAttribute("Nome", cl.Nome),
                                   ConverterParaXElement(cl.Classificacoes)));

                xml.Save(ArquivoClassificacao);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns a lazy query that the parent XElement constructor enumerates, so the whole
        /// subtree is built before Save runs. A null child list becomes no child elements, which is
        /// how leaves end up as empty Classificacao elements.
        /// </summary>
        public IEnumerable<XElement> ConverterParaXElement(IEnumerable<Classificacao> classificacoes)
        {
            try
            {
                if (classificacoes != null)
                {
                    return from cl in classificacoes
                           select new XElement(
                                      "Classificacao",
                                      new XAttribute("Codigo", cl.Codigo),
                                      new XAttribute("Nome", cl.Nome),
                                      ConverterParaXElement(cl.Classificacoes));
                }
                else
                {
                    return new List<XElement>();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public IEnumerable<Produto> RecuperarProdutos(IEnumerable<Classificacao> classificacoes)
        {
            try
            {
                return DB.RecuperarProdutos(classificacoes);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// A null or empty sequence writes nothing and leaves any earlier Produtos.xml on disk
        /// unchanged. Count() enumerates the sequence once, and building the XML enumerates it
        /// again.
        /// </summary>
        public void SalvarArquivoProdutos(IEnumerable<Produto> produtos)
        {
            try
            {
                if (produtos != null && produtos.Count() > 0)
                {
                    // Attribute names must match those read by RecuperarProdutosDoArquivo.
                    // XAttribute formats decimals without the device culture: for example, Preco
                    // 2.5 is stored as "2.5", which the reader's InvariantCulture parse accepts.
                    var xml =
                           new XElement(
                               "Produtos",
                               from p in produtos
                               select new XElement(
                                          "Produto",
                                          new XAttribute("CodigoProduto", p.CodigoProduto),
                                          new XAttribute("CodigoSuperProduto",p.CodigoSuperProduto),
                                          new XAttribute("EAN", p.EAN),
                                          new XAttribute("NomeProduto", p.NomeProduto),
                                          new XAttribute("Estoque", p.Estoque),
                                          new XAttribute("Preco", p.Preco),
                                          new XAttribute("PrecoPromocao", p.PrecoPromocao),
                                          new XAttribute("PromocaoFidelidade", p.PromocaoFidelidade),
                                          new XAttribute("PrecoAtacado", p.AtacadoPreco1),
                                          new XAttribute("QtdeAtacado", p.AtacadoQtde1)));

                    xml.Save(ArquivoProdutos);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    
    }
}
