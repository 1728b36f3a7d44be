/*
 * Keeps one ColetorLeitura session in ColetorLeitura.xml. GravarArquivoColetorLeitura writes the
 * header attributes from ColetorLeitura and its ColetorLeituraTipo, plus one Item per reading.
 * InserirItemNoArquivo appends an item and AlterarItemNoArquivo rewrites the quantity of an
 * existing one; both require the file to exist and reload and save the whole document.
 * RecuperarColetorLeituraDoArquivo rebuilds the object, and Adicionar passes a ColetorLeitura to
 * DBColetorLeitura.
 */
using System;
using System.Linq;
using ColetorAndroid.ColetorLoja.Entidades;
using ColetorAndroid.ColetorLoja.DB;
using System.Xml.Linq;
using System.IO;
using System.Globalization;

namespace ColetorAndroid.ColetorLoja.Negocio
{
    public class NColetorLeitura
    {

        public string ArquivoColetorLeitura
        {
            get
            {
                return ColetorAndroid.Util.Banco.diretorio + "/ColetorLeitura.xml";

            }
        }

        public bool ArquivoColetorLeituraExiste()
        {
            return File.Exists(ArquivoColetorLeitura);
        }

        /// <summary>
        /// Checked first so the delete runs only on an existing file.
        /// </summary>
        public void ApagarArquivoColetorLeitura()
        {
            if (ArquivoColetorLeituraExiste())
                System.IO.File.Delete(ArquivoColetorLeitura);
        }

        /// <summary>
        /// Replaces the whole file with the given session. ColetorLeituraTipo must be non-null, and
        /// Titulo, NmLeituraTipo and every NmProduto must be non-null, because XAttribute rejects
        /// null. A null DtInformada is written as "", so the dtInformada attribute is always
        /// present.
        /// </summary>
        public void GravarArquivoColetorLeitura(ColetorLeitura coletorLeitura)
        {
            try
            {
                var xml = new XElement("ColetorLeitura",
                                        new XAttribute("cdPessoaFilial", coletorLeitura.CdPessoaFilial),
                                        new XAttribute("Titulo", coletorLeitura.Titulo),
                                        new XAttribute("nmLeituraTipo", coletorLeitura.ColetorLeituraTipo.NmColetorLeituraTipo),
                                        new XAttribute("cdLeituraTipo", coletorLeitura.ColetorLeituraTipo.CdColetorLeituraTipo),
                                        new XAttribute("InRepeteProduto", coletorLeitura.ColetorLeituraTipo.InRepeteProduto),
                                        new XAttribute("InData", coletorLeitura.ColetorLeituraTipo.InData),
                                        new XAttribute("cdUsuario", coletorLeitura.CdUsuario),
                                        from item in coletorLeitura.ColetorLeituraItem
                                        select new XElement("Item",
                                                            new XAttribute("cdEAN", item.CdEAN),
                                                            new XAttribute("NmProduto", item.NmProduto),
                                                            new XAttribute("qtLeitura",item.QtLeitura),
                                                            new XAttribute("dtInformada", item.DtInformada??"")
                                                            ));
            xml.Save(ArquivoColetorLeitura);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns null when the file is missing or its root is not ColetorLeitura. The method
        /// assigns directly into ColetorLeituraTipo and ColetorLeituraItem, so a new ColetorLeitura
        /// must already carry both as non-null objects.
        /// </summary>
        public ColetorLeitura RecuperarColetorLeituraDoArquivo()
        {
            try
            {
                ColetorLeitura coletorLeitura = null;

                if (ArquivoColetorLeituraExiste())
                {
                    var xml = XDocument.Load(ArquivoColetorLeitura);
                    var coletorLeituraElement = xml.Elements("ColetorLeitura").FirstOrDefault();

                    if (coletorLeituraElement != null)
                    {

                        coletorLeitura = new ColetorLeitura();
                        coletorLeitura.CdPessoaFilial = Convert.ToInt32(coletorLeituraElement.Attribute("cdPessoaFilial").Value);
                        coletorLeitura.Titulo = coletorLeituraElement.Attribute("Titulo").Value;
                        coletorLeitura.CdUsuario = Convert.ToInt32(coletorLeituraElement.Attribute("cdUsuario").Value);
                        // cdLeituraTipo must fit in a 16-bit integer, or Convert throws.
                        coletorLeitura.ColetorLeituraTipo.CdColetorLeituraTipo = Convert.ToInt16(coletorLeituraElement.Attribute("cdLeituraTipo").Value);
                        coletorLeitura.ColetorLeituraTipo.NmColetorLeituraTipo = coletorLeituraElement.Attribute("nmLeituraTipo").Value;
                        // InRepeteProduto and InData are treated as optional: a missing attribute
                        // or text other than true/false is swallowed and leaves the property at
                        // its current value. XAttribute writes booleans as "true" or "false",
                        // which Convert.ToBoolean accepts.
                        try
                        {
                            coletorLeitura.ColetorLeituraTipo.InRepeteProduto = Convert.ToBoolean(coletorLeituraElement.Attribute("InRepeteProduto").Value);
                        }catch{}
                        try
                        {
                            coletorLeitura.ColetorLeituraTipo.InData = Convert.ToBoolean(coletorLeituraElement.Attribute("InData").Value);
                        }
                        catch { }
                        foreach (var itemElement in coletorLeituraElement.Elements("Item"))
                        {
                            var coletorLeituraItem = new ColetorLeituraItem();

                            coletorLeituraItem.CdEAN = Convert.ToInt64(itemElement.Attribute("cdEAN").Value);
                            coletorLeituraItem.NmProduto = itemElement.Attribute("NmProduto").Value;
                            // The file may hold "2.5" or "2,5" (AlterarItemNoArquivo writes by the
                            // device culture): the comma becomes a dot and the value is read invariantly.
                            coletorLeituraItem.QtLeitura = Convert.ToDecimal(itemElement.Attribute("qtLeitura").Value.Replace(",", "."), CultureInfo.InvariantCulture);

                            // A missing dtInformada is swallowed, which leaves DtInformada unset.
                            try
                            {
                                coletorLeituraItem.DtInformada = itemElement.Attribute("dtInformada").Value;
                            }
                            catch { }
                            coletorLeitura.ColetorLeituraItem.Add(coletorLeituraItem);
                        }
                    }

                }

                return coletorLeitura;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Appends at the end of the file without looking for an existing item with the same EAN. A
        /// repeated EAN becomes a second Item, and AlterarItemNoArquivo later updates only the
        /// first of them.
        /// </summary>
        public void InserirItemNoArquivo(ColetorLeituraItem item)
        {
            try
            {
                if (ArquivoColetorLeituraExiste())
                {
                    var xml = XDocument.Load(ArquivoColetorLeitura);
                    var node = new XElement("Item",
                                                        new XAttribute("cdEAN", item.CdEAN),
                                                        new XAttribute("NmProduto", item.NmProduto),
                                                        new XAttribute("qtLeitura", item.QtLeitura),
                                                        new XAttribute("dtInformada", item.DtInformada ?? "")
                                                        );

                    xml.Element("ColetorLeitura").Add(node);

                    xml.Save(ArquivoColetorLeitura);
                }
                else 
                {
                    throw new Exception("Arquivo ColetorLeitura.xml não encontrado!");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void AlterarItemNoArquivo(ColetorLeituraItem item)
        {
            try
            {
                if (ArquivoColetorLeituraExiste())
                {
                    var xml = XDocument.Load(ArquivoColetorLeitura);
                    // Matches by comparing the cdEAN text with item.CdEAN.ToString(): for example,
                    // 7891234567890 matches cdEAN="7891234567890". First throws when no Item
                    // matches.
                    var node = xml.Element("ColetorLeitura").Elements("Item").First(x => (string)x.Attribute("cdEAN") == (item.CdEAN.ToString()));
                                                       
                    // "0.####" keeps at most four decimals, drops trailing zeros and uses the
                    // current culture: for example, 1.23456 becomes "1.2346", and 2.50 becomes
                    // "2.5" or "2,5".
                    node.SetAttributeValue("qtLeitura", string.Format("{0:0.####}",item.QtLeitura));

                    xml.Save(ArquivoColetorLeitura);
                }
                else
                {
                    throw new Exception("Arquivo ColetorLeitura.xml não encontrado!");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// A new DBColetorLeitura is created for each call, so no database object outlives the
        /// method.
        /// </summary>
        public void Adicionar(ColetorLeitura coletorLeitura)
        {
            try
            {
                DBColetorLeitura db = new DBColetorLeitura();
                db.Adicionar(coletorLeitura);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
