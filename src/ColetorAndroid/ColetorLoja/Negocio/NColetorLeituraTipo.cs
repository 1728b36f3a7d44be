/*
 * Keeps a local XML copy of the reading-type list that DBColetorLeituraTipo returns, and reads
 * that copy back as entity objects. BuscaColetorLeituraTipo queries the database and hands the
 * list to GravarColetorLeituraTipo, which rewrites the file. CarregarColetorLeituraTipo parses the
 * same file later. The ArquivoColetorLeituraTipo path is the only state the two sides share, so
 * CarregarColetorLeituraTipo returns null until a fetch has written the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ColetorAndroid.ColetorLoja.DB;
using ColetorAndroid.ColetorLoja.Entidades;
using ColetorAndroid.Util;

namespace ColetorAndroid.ColetorLoja.Negocio
{
    public class NColetorLeituraTipo
    {
        /// <summary>
        /// The path is Banco.diretorio plus "/ColetorLeituraTipo.xml", computed on each access, so
        /// writer and reader always agree on it.
        /// </summary>
        private string ArquivoColetorLeituraTipo
        { 
            get
            {
                return (Banco.diretorio + "/ColetorLeituraTipo.xml");
            }
        }

        private bool ArquivoColetorLeituraTipoExiste()
        {
            return File.Exists(ArquivoColetorLeituraTipo);
        }

        private void ApagaArquivoColetorLeituraTipo()
        {
            File.Delete(ArquivoColetorLeituraTipo);
        }
        
        private void GravarColetorLeituraTipo(List<Entidades.ColetorLeituraTipo> lista)
        {
            try
            {
                // Any earlier copy is deleted first, so the file holds only the latest list.
                if(ArquivoColetorLeituraTipoExiste())
                {
                    ApagaArquivoColetorLeituraTipo();
                }

                // Builds a root "Tipos" with one "ColetorLeituraTipo" element per item, storing
                // the four fields as attributes. An empty list produces an empty "Tipos" root,
                // which loads back as an empty list rather than null.
                XElement arquivoColetorLeituraTipo = new XElement("Tipos",
                    from tipo in lista
                    select new XElement("ColetorLeituraTipo",
                                                    new XAttribute("CdColetorLeituraTipo", tipo.CdColetorLeituraTipo),
                                                    new XAttribute("NmColetorLeituraTipo", tipo.NmColetorLeituraTipo),
                                                    new XAttribute("InRepeteProduto", tipo.InRepeteProduto),
                                                    new XAttribute("InData", tipo.InData)
                    ));
                arquivoColetorLeituraTipo.Save(ArquivoColetorLeituraTipo);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        
        }
        public List<Entidades.ColetorLeituraTipo> CarregarColetorLeituraTipo()
        {
            try 
	        {
                // A missing file gives null, not an empty list, so callers must check for null.
                if (File.Exists(ArquivoColetorLeituraTipo))
                {
                    XDocument xdoc = XDocument.Load(ArquivoColetorLeituraTipo);
                    // The file must have a "Tipos" root and all four attributes on every element,
                    // or dereferencing throws. CdColetorLeituraTipo must fit in a short (-32768 to
                    // 32767), or Convert.ToInt16 overflows. The booleans must parse as "true" or
                    // "false".
                    return xdoc.Element("Tipos").Elements("ColetorLeituraTipo").Select(x => new Entidades.ColetorLeituraTipo
                    {
                        CdColetorLeituraTipo = Convert.ToInt16(x.Attribute("CdColetorLeituraTipo").Value),
                        NmColetorLeituraTipo = x.Attribute("NmColetorLeituraTipo").Value,
                        InRepeteProduto = Convert.ToBoolean(x.Attribute("InRepeteProduto").Value),
                        InData = Convert.ToBoolean(x.Attribute("InData").Value)
                    }).ToList();
                }
                else
                {
                    return null;
                }
            
	        }
	        catch (Exception ex)
	        {
                throw ex;
	        }
        }

        /// <summary>
        /// The database is queried before the file is touched. If Buscar throws, the previous file
        /// stays as it was.
        /// </summary>
        public void BuscaColetorLeituraTipo()
        {
            try
            {
                DBColetorLeituraTipo dbLeituraTipo = new DBColetorLeituraTipo();
                List<Entidades.ColetorLeituraTipo> listaColetorLeituraTipo = dbLeituraTipo.Buscar();

                GravarColetorLeituraTipo(listaColetorLeituraTipo);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
