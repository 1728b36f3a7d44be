/*
 * Builds a shelf (gondola) price label for a product as an Android bitmap sized for a Bluetooth
 * printer. GerarEtiqueta loads the product's label row by EAN and hands it to
 * ImpressaoEtiquetaGondola. That method picks a layout code, reads the layout's field rows with
 * positions and sizes multiplied by the printer's dots-per-millimetre, and collects them into an
 * ImpressaoCampo array indexed by CamposEtiqueta value. PreencheDadosPreco then writes the
 * product's prices, per-unit price, taxes, wholesale tiers, discounts, barcodes and photo into
 * that array, and GeraImagemEtiqueta draws each field onto a white canvas. The small public
 * methods each open a new DBEtiquetaCartaz and either forward a print request or return one stored
 * setting.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using ColetorAndroid.Util;

using ColetorLojaApp.Entidades;
using ColetorLojaApp.Enumeradores;
using ColetorAndroid.Dal;

using Android.Graphics;
using ColetorAndroid.ColetorLoja.DB;


namespace ColetorAndroid.ColetorLoja.Negocio
{
    /// <summary>
    /// Holds no fields: every call creates its own DBEtiquetaCartaz, and the field array for a
    /// label lives only for one GerarEtiqueta call, so instances share no state.
    /// </summary>
    public class NEtiquetaCartaz
    {

        #region DadosImpressao 
        /// <summary>
        /// One drawable element of the label. GeraImagemEtiqueta draws its text when TextoCampo is
        /// not blank, or else its Imagem when one is set. Because this is a struct, an array slot
        /// with no layout row has null text, a null image and zero sizes, so it draws nothing
        /// unless text is later written into it.
        /// </summary>
        public struct ImpressaoCampo
        {
            /// <summary>
            /// The CamposEtiqueta value of the field, equal to its index in the array.
            /// GeraImagemEtiqueta compares it with Produto to decide whether the product name
            /// wrapping applies.
            /// </summary>
            public int cdTipoCampo;
            public string TextoCampo;
            /// <summary>
            /// Pixel coordinates after the SQL multiplies the layout values by the density. For
            /// text they are passed to Canvas.DrawText, so PosicaoY is the text baseline. For
            /// images they are the top-left corner.
            /// </summary>
            public int PosicaoX;
            public int PosicaoY;
            /// <summary>
            /// Pixel width, already scaled by the horizontal density. It sizes the barcode, logo
            /// and photo bitmaps generated for the field.
            /// </summary>
            public int Largura;
            /// <summary>
            /// Pixel height, already scaled by the vertical density. It is used together with
            /// Largura to size generated images.
            /// </summary>
            public int Altura;
            public byte Alinhamento;
            public string nmFonte;
            /// <summary>
            /// Assigned directly to Paint.TextSize, so it is read as pixels and is not multiplied
            /// by any density.
            /// </summary>
            public int TamanhoFonte;
            public bool Negrito;
            public bool Italico;
            /// <summary>
            /// Set to true for the two loyalty-card fields when a loyalty price applies. Otherwise
            /// it comes from the layout's inReverso value.
            /// </summary>
            public bool Reverso;
            public bool Borda;
            /// <summary>
            /// Drawn at its own pixel size and only when TextoCampo is blank, so a field that has
            /// both text and an image shows just the text.
            /// </summary>
            public Bitmap Imagem;
            /// <summary>
            /// Parsed from the layout's colour string. If Color.ParseColor rejects the string, the
            /// value falls back to black.
            /// </summary>
            public Color CorFonte;
            public Color CorFundo;
        }
        #endregion

        /// <summary>
        /// Forwards the product and the requested printed item to the data layer. Nothing is kept
        /// on this object.
        /// </summary>
        public void SolicitarImpresso(Produto produto, Impresso impresso)
        {
            DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
            dbEtiqCartaz.SolicitarImpresso(produto, impresso);
        }

        /// <summary>
        /// Returns the configured Bluetooth printer type exactly as the data layer stores it.
        /// </summary>
        public string TipoImpressoraBlueTooth()
        {
            DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
            return dbEtiqCartaz.TipoImpressoraBlueTooth();
        }
        
        /// <summary>
        /// Layout code used by ImpressaoEtiquetaGondola when the product's wholesale-price count is
        /// not an int of 1, 2 or 3.
        /// </summary>
        public int LayoutEtiquetaBlueTooth()
        {
            DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
            return dbEtiqCartaz.LayoutEtiquetaBlueTooth();
        }

        /// <summary>
        /// Layout code chosen when the product has exactly one wholesale price. The next two
        /// methods cover two and three prices.
        /// </summary>
        public int LayoutEtiquetaBlueToothAtacado1()
        {
            DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
            return dbEtiqCartaz.LayoutEtiquetaBlueToothAtacado1();
        }

        public int LayoutEtiquetaBlueToothAtacado2()
        {
            DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
            return dbEtiqCartaz.LayoutEtiquetaBlueToothAtacado2();
        }

        public int LayoutEtiquetaBlueToothAtacado3()
        {
            DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
            return dbEtiqCartaz.LayoutEtiquetaBlueToothAtacado3();
        }

        /// <summary>
        /// Returns the stored labels-per-page setting from the data layer.
        /// </summary>
        public int EtiquetasGondolaPorPagina()
        {
            DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
            return dbEtiqCartaz.EtiquetasGondolaPorPagina();
        }

        public int EtiquetasGondolaCarreiras()
        {
            DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
            return dbEtiqCartaz.EtiquetasGondolaCarreiras();
        }

        /// <summary>
        /// Price threshold for showing fractional products per 100 g. In PreencheDadosPreco, a
        /// value of zero or below turns the per-100 g display off.
        /// </summary>
        public decimal EtiqCartazPrecoColoca100g()
        {
            DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
            return dbEtiqCartaz.EtiqCartazPrecoColoca100g();
        }

        /// <summary>
        /// When true, every fractional product at or above the threshold is shown per 100 g. When
        /// false, only prices with no hundredths digit are shown that way.
        /// </summary>
        public bool PrecoColoca100gArred()
        {
            DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
            return dbEtiqCartaz.PrecoColoca100gArred();
        }

        /// <summary>
        /// Percentage used for the PrecoDesconto01 field. Zero or below blanks that field and its
        /// Desconto01 caption.
        /// </summary>
        public decimal PercentualDescontoPreco01()
        {
            DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
            return dbEtiqCartaz.PercentualDescontoPreco01();
        }


        /// <summary>
        /// Percentage used for the PrecoDesconto02 field, handled in the same way as
        /// PercentualDescontoPreco01.
        /// </summary>
        public decimal PercentualDescontoPreco02()
        {
            DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
            return dbEtiqCartaz.PercentualDescontoPreco02();
        }
        
        /// <summary>
        /// Produces a barcode bitmap of the given pixel size by delegating to
        /// Rotinas.GerarImagenEAN. It is used for both the product-code barcode and the
        /// price-embedded barcode.
        /// </summary>
        Bitmap GerarImagenEAN(int width, int height, string EAN)
        {
            return Rotinas.GerarImagenEAN(width, height, EAN);
        }
                
        /// <summary>
        /// Gerar Etiqueta no formato de bitmap
        /// </summary>
        /// <param name="ean">EAN do Produto</param>
        /// <returns></returns>
        public Bitmap GerarEtiqueta(long ean, int DensidadeVertical, int DensidadeHorizontal)
        {
            try
            {
                DBEtiquetaCartaz dbEtiqCartaz = new DBEtiquetaCartaz();
                // Loads the label data for the EAN. Everything downstream reads only row 0 of this
                // table, so a table with no rows fails at the first access in
                // ImpressaoEtiquetaGondola.
                DataTable dtbDadosEtiqueta = dbEtiqCartaz.RetornaDadosEtiqueta(ean);
                return ImpressaoEtiquetaGondola(dtbDadosEtiqueta, DensidadeVertical, DensidadeHorizontal);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
       
        /// <summary>
        /// Gera imagem do modelo da etiqueta preenchendo os campos com os dados do produto
        /// </summary>
        /// <param name="dtb">DataTable com dados da etiqueta</param>  
        /// <param name="DensidadeVertical">Densidade Vertical em pixels da impressora em mm. Ex: 8 p/mm - (Zebra 203 dpi = 8 p/mm) -(Elgin-Brother 180 dpi = 7 p/mm)</param>
        /// <param name="DensidadeHorizontal">Densidade Horizontal em pixels da impressora em mm Ex: 8 p/mm - (Zebra 203 dpi = 8 p/mm) -(Elgin-Brother 180 dpi = 7 p/mm)</param>   
        /// <returns>Bitmap</returns>
        private Bitmap ImpressaoEtiquetaGondola(DataTable dtb, int DensidadeVertical, int DensidadeHorizontal)
        {

            // Largest CamposEtiqueta value. The array gets one more slot than this, so every enum
            // value is a valid index; for example, a maximum of 60 gives 61 slots.
            int MaxValor = Enum.GetValues(typeof(CamposEtiqueta)).Cast<int>().Max();

            ImpressaoCampo[] campos = new ImpressaoCampo[(MaxValor + 1)];

            // Default layout, which is replaced below when the product has one to three wholesale
            // prices.
            int cdLayOut = LayoutEtiquetaBlueTooth();
            
            object QtdePrecosDeAtacado = dtb.Rows[0]["QtdePrecosDeAtacado"];

            // Only a boxed int is considered. DBNull, a long or a short, and counts of 0 or above
            // 3 all keep the default layout.
            if (QtdePrecosDeAtacado.GetType() == typeof(int))
            {
                switch ((int)QtdePrecosDeAtacado)
                {
                    case 1:
                        cdLayOut = LayoutEtiquetaBlueToothAtacado1();
                        break;
                    case 2:
                        cdLayOut = LayoutEtiquetaBlueToothAtacado2();
                        break;
                    case 3:
                        cdLayOut = LayoutEtiquetaBlueToothAtacado3();
                        break;
                }
            }


            // Joins the layout header to its field rows and turns layout units into printer dots.
            // X positions and widths are multiplied by the horizontal density, while Y positions
            // and heights use the vertical one; for example, PosicaoX 5 at 8 dots/mm becomes 40.
            // LogoLargura is left unscaled here and is multiplied further down. The WHERE clause
            // drops field rows that lack a position, font, size or alignment. Header columns
            // repeat on every row, which is why row 0 is enough for them.
            string strSQL = string.Format("Select tbLayOutCampo.cdCampo, tbLayOutCampo.PosicaoX * {0} AS PosicaoX, tbLayOutCampo.PosicaoY * {1}  AS PosicaoY, tbLayOutCampo.nmFonte, tbLayOutCampo.TamanhoFonte,  tbLayOutCampo.inNegrito, tbLayOutCampo.inItalico, tbLayOutCampo.Largura * {2} AS Largura, tbLayOutCampo.Alinhamento, tbLayOutCampo.Altura * {3} AS Altura, tbLayOutCampo.Texto, tbLayOutCampo.inBorda, tbLayOutCampo.inReverso, tbLayOutCampo.CorFonte, tbLayOutCampo.CorFundo, tbLayOut.qtPorPagina, tbLayOut.qtColunas, tbLayOut.Logo, tbLayOut.LogoAltura * {4} LogoAltura, tbLayOut.LogoLargura, tbLayOut.LogoDistVertical * {5} AS LogoDistVertical, tbLayOut.LogoDistHorizontal * {6} AS LogoDistHorizontal, tbLayOut.DistVertical * {7} AS DistVertical, tbLayOut.DistHorizontal * {8} AS DistHorizontal FROM tbLayOut INNER JOIN tbLayOutCampo On tbLayOut.cdLayOut = tbLayOutCampo.cdLayOut WHERE (Not (tbLayOutCampo.PosicaoX Is NULL)) And (Not (tbLayOutCampo.PosicaoY Is NULL)) And (Not (tbLayOutCampo.nmFonte Is NULL)) And  (Not (tbLayOutCampo.TamanhoFonte Is NULL)) And (Not (tbLayOutCampo.Largura Is NULL)) And (Not (tbLayOutCampo.Alinhamento Is NULL)) And  (Not (tbLayOutCampo.Altura Is NULL)) And (tbLayOut.cdLayOut = {9})", DensidadeHorizontal, DensidadeVertical, DensidadeHorizontal, DensidadeVertical, DensidadeVertical, DensidadeVertical, DensidadeHorizontal, DensidadeVertical, DensidadeHorizontal, cdLayOut);
            DataTable dtbLayOut = Dados.SelectSQL(strSQL, "tbLayout");

            if (dtbLayOut.Rows.Count > 0) {
                // The label bitmap size in dots, taken from the scaled DistHorizontal and
                // DistVertical values. The direct casts require these columns to arrive as int.
                int WidthLabel = (int)dtbLayOut.Rows[0]["DistHorizontal"];
                int HeigthLabel = (int)dtbLayOut.Rows[0]["DistVertical"];
                        
                // A zero size would leave Bitmap.CreateBitmap with nothing to create, so it is
                // rejected here with a message asking for the dimensions in the layout record.
                if (WidthLabel == 0 || HeigthLabel == 0)
                {
                    throw new Exception("Informe as dimesões (x-y) no cadastro de layout.");
                }

                foreach (DataRow dtrLayOut in dtbLayOut.Rows)
                {
                    // The field code is used as the array index. A code above MaxValor throws
                    // IndexOutOfRangeException, and when two rows share a code the later row
                    // replaces the earlier one.
                    int cdCampo = (int)dtrLayOut["cdCampo"];

                    ImpressaoCampo campo = new ImpressaoCampo();
                    campo.cdTipoCampo = (int)dtrLayOut["cdCampo"];
                    campo.PosicaoX = (int)dtrLayOut["PosicaoX"];
                    campo.PosicaoY = (int)dtrLayOut["PosicaoY"];
                    campo.Largura = (int)dtrLayOut["Largura"];
                    campo.Altura = (int)dtrLayOut["Altura"];
                    // Unboxing cast, so Alinhamento must come back from the query as a byte.
                    campo.Alinhamento = (byte)dtrLayOut["Alinhamento"];
                    
                    campo.nmFonte = dtrLayOut["nmFonte"].ToString();

                    // Convert accepts any numeric column type here, unlike the direct casts above.
                    campo.TamanhoFonte = Convert.ToInt16(dtrLayOut["TamanhoFonte"]);
                    campo.Negrito = (bool)dtrLayOut["inNegrito"];
                    campo.Italico = (bool)dtrLayOut["inItalico"];
                    campo.TextoCampo = Rotinas.NZ(dtrLayOut["Texto"], "").ToString();
                    campo.Borda = (bool)Rotinas.NZ(dtrLayOut["inBorda"], false);
                    campo.Reverso = (bool)Rotinas.NZ(dtrLayOut["inReverso"], false);
                    // Color.ParseColor throws on strings it cannot read, so a bad colour in the
                    // layout falls back to black text.
                    try
                    {
                        campo.CorFonte = Color.ParseColor(Rotinas.NZ(dtrLayOut["CorFonte"], "#000000").ToString());
                    }
                    catch
                    {
                        campo.CorFonte = Color.Black;
                    }
                    try
                    {
                        // Same handling for the background colour, which falls back to white.
                        campo.CorFundo = Color.ParseColor(Rotinas.NZ(dtrLayOut["CorFundo"], "#FFFFFF").ToString());
                    }
                    catch
                    {
                        campo.CorFundo = Color.White;
                    }

                    campos[cdCampo] = campo;
                }
               

                // A logo is appended as one extra slot past every enum index. Since fields are
                // drawn in array order, the logo is drawn last, on top of anything it overlaps.
                if (Rotinas.NZ(dtbLayOut.Rows[0]["Logo"], null) != null)
                {
                    int idx = campos.Length + 1;
                    Array.Resize(ref campos, idx);

                    // Only LogoLargura still needs the horizontal density; for example, 20 at 8
                    // dots/mm gives 160. Height and offsets were already scaled in the SQL.
                    campos[idx - 1].Largura = (int)dtbLayOut.Rows[0]["LogoLargura"] * DensidadeHorizontal;
                    campos[idx - 1].Altura = (int)dtbLayOut.Rows[0]["LogoAltura"];
                    campos[idx - 1].PosicaoX = (int)dtbLayOut.Rows[0]["LogoDistHorizontal"];
                    campos[idx - 1].PosicaoY = (int)dtbLayOut.Rows[0]["LogoDistVertical"];
                    byte[] bImagemLogo = (byte[])dtbLayOut.Rows[0]["Logo"];
                    // The logo is decoded and stretched to exactly the computed width and height.
                    campos[idx - 1].Imagem = ConvertBytesToBitMapAndResize(bImagemLogo, campos[idx - 1].Largura, campos[idx - 1].Altura);

                }

                // Runs after the layout is loaded because it reads layout sizes for the barcode
                // and photo images and the layout's loyalty-card caption.
                PreencheDadosPreco(dtb.Rows[0], ref campos);

                // The bitmap size comes from the layout header, not from the fields' extents.
                return GeraImagemEtiqueta(campos, WidthLabel, HeigthLabel, DensidadeVertical);

            }
            else
            {
                // Reached when the layout code does not exist or when the WHERE filter removed all
                // of its field rows.
                throw new Exception("Layout não retornou linhas");
            }
        }

        /// <summary>
        /// Preenche os campos com os dados que serão impressos
        /// </summary>
        /// <param name="drw"></param>
        /// <param name="campos"></param>
        private void PreencheDadosPreco(DataRow drw, ref ImpressaoCampo[] campos)
        {
            // The loyalty caption from the layout is saved and then blanked. It is restored
            // further down only when a valid loyalty price exists, so without one neither loyalty
            // field prints.
            string TextoCartaoFidelidade = campos[(int)CamposEtiqueta.TextoCartaoFidelidade].TextoCampo;
            campos[(int)CamposEtiqueta.TextoCartaoFidelidade].TextoCampo = "";            
            campos[(int)CamposEtiqueta.TextoCartaoFidelidadePreco].TextoCampo = "";
            // The label is always stamped with today's date, whatever the price's own change date.
            campos[(int)CamposEtiqueta.DataAlteracaoPreco].TextoCampo = DateTime.Today.ToString("dd/MM/yyyy");
            campos[(int)CamposEtiqueta.Moeda].TextoCampo = "R$";
            // A divisor of 1 prints the price per sale unit. A divisor of 10 turns a per-kilo
            // price into a per-100 g price.
            decimal DivisorPreco = (decimal)1.00;

            decimal EtiqCartazPrecoColoca100g = this.EtiqCartazPrecoColoca100g();
            // Three conditions must all hold: the threshold is positive, the product is
            // fractional, and the price reaches the threshold. With threshold 30 and price 45.00,
            // rounding on gives a divisor of 10 and a printed 4.50. With rounding off, 45.00 × 10
            // = 450 is whole, so the divisor is also 10. A price of 45.37 gives 453.7, which is
            // not whole, so the divisor stays 1.
            if (EtiqCartazPrecoColoca100g >0 &&
                Convert.ToBoolean(Rotinas.NZ(drw["inFracionado"],false)) &&  
                Convert.ToDecimal(Rotinas.NZ(drw["Preco"],0)) >= EtiqCartazPrecoColoca100g) {
                if (this.PrecoColoca100gArred())
                {
                    DivisorPreco = 10;
                }
                else if (Math.Truncate(Convert.ToDecimal(Rotinas.NZ(drw["Preco"], 0)) * 10) == (Convert.ToDecimal(Rotinas.NZ(drw["Preco"], 0)) * 10)) {
                    DivisorPreco = 10;
                }
                
            }
            // Uses the current culture's N2 format with two decimals, for example 4.50.
            campos[(int)CamposEtiqueta.Preco].TextoCampo = (Convert.ToDecimal(Rotinas.NZ(drw["Preco"], 0)) / DivisorPreco).ToString("N2");

            if (DivisorPreco > 1)
            {
                // In per-100 g mode, the unit in the name is rewritten, so "QUEIJO KG" becomes
                // "QUEIJO 100g". Only the casings KG, kg and Kg are replaced.
                campos[(int)CamposEtiqueta.Produto].TextoCampo = Rotinas.NZ(drw["Produto"], null).ToString().Replace("KG","100g").Replace("kg", "100g").Replace("Kg","100g");
            } else {

                // Otherwise, a sale quantity above 1 is appended after an X; for example, qtVenda
                // 6 gives "...X6". The pattern adds a group separator for quantities in the
                // thousands.
                campos[(int)CamposEtiqueta.Produto].TextoCampo = Rotinas.NZ(drw["Produto"], null) + ((Convert.ToInt32(Rotinas.NZ(drw["qtVenda"], 1)) > 1) ? "X" + string.Format("{0:###,###.####}", Convert.ToInt32(Rotinas.NZ(drw["qtVenda"], 1))) :"");
            }
                        
           // The code number and its barcode are printed only when the product has exactly one
           // code. The barcode is generated at the layout's pixel size for CodigoImagem.
           if(Convert.ToInt32(drw["qtCodigo"])==1) {
                campos[(int)CamposEtiqueta.Codigo].TextoCampo = Rotinas.NZ(drw["Codigo"], "").ToString();
                campos[(int)CamposEtiqueta.CodigoImagem].Imagem = GerarImagenEAN(campos[(int)CamposEtiqueta.CodigoImagem].Largura, campos[(int)CamposEtiqueta.CodigoImagem].Altura, Rotinas.NZ(drw["Codigo"], "").ToString());
            } else {
                campos[(int)CamposEtiqueta.Codigo].TextoCampo = "";
                campos[(int)CamposEtiqueta.CodigoImagem].TextoCampo = "";
            }
            
            campos[(int)CamposEtiqueta.CodigoInterno].TextoCampo = Rotinas.NZ(drw["CodigoInterno"], null).ToString();
            campos[(int)CamposEtiqueta.CodigoFabricante].TextoCampo = Rotinas.NZ(drw["CodigoFabricante"], null).ToString();
                        
            // Written only when the column exists; otherwise the layout's own text for the field
            // stays.
            if (drw.Table.Columns.IndexOf("FrentesDoProduto") > -1)
            {
                campos[(int)CamposEtiqueta.FrentesDoProduto].TextoCampo = drw["FrentesDoProduto"].ToString();
            }

            // The loyalty price shows only when the column exists and the price is above zero and
            // below the regular price. For example, a regular price of 10.00 and a loyalty price
            // of 8.90 prints "R$ 8.90" with both loyalty fields set to Reverso. The loyalty price
            // is divided by the same DivisorPreco as the main price.
            if(drw.Table.Columns.IndexOf("PrecoCartaoFidelidade") > -1 && 
                Convert.ToDecimal(Rotinas.NZ(drw["PrecoCartaoFidelidade"],0))<Convert.ToDecimal(Rotinas.NZ(drw["Preco"],0)) &&
               Convert.ToDecimal(Rotinas.NZ(drw["PrecoCartaoFidelidade"], 0))>0)
            {                
                campos[(int)CamposEtiqueta.TextoCartaoFidelidade].Reverso = true;
                campos[(int)CamposEtiqueta.TextoCartaoFidelidadePreco].Reverso = true;

                campos[(int)CamposEtiqueta.TextoCartaoFidelidade].TextoCampo = TextoCartaoFidelidade;
                campos[(int)CamposEtiqueta.TextoCartaoFidelidadePreco].TextoCampo = "R$ " + (Convert.ToDecimal(Rotinas.NZ(drw["PrecoCartaoFidelidade"], 0)) / DivisorPreco).ToString("N2");
            }
            
            // Preço de Atacado            
            decimal vlPrecoAtacado = 0;
            // The Qtd values hold each price converted to the per-unit basis chosen below, and the
            // Tributos values hold each tier's tax amount. All of them stay 0 unless the matching
            // step sets them.
            decimal vlPrecoAtacado2 = 0;
            decimal vlPrecoAtacado3 = 0;
            decimal vlPrecoAtacadoQtd1 = 0;
            decimal vlPrecoAtacadoQtd2 = 0;
            decimal vlPrecoAtacadoQtd3 = 0;
            decimal vlPrecoAtacadoQtd1Tributos = 0;
            decimal vlPrecoAtacadoQtd2Tributos = 0;
            decimal vlPrecoAtacadoQtd3Tributos = 0;
            decimal vlPrecoUnidade = 0;
            decimal vlPrecoPorUnidade = 0;

            // The DataRow indexer throws on a missing column, so if a tier column is absent, the
            // prices read before it are kept and the rest stay 0.
            try
            {
                vlPrecoAtacado = Convert.ToDecimal(Rotinas.NZ(drw["AtacadoPreco"], 0));
                vlPrecoAtacado2 = Convert.ToDecimal(Rotinas.NZ(drw["AtacadoPreco2"], 0));
                vlPrecoAtacado3 = Convert.ToDecimal(Rotinas.NZ(drw["AtacadoPreco3"], 0));

            }
            catch { }

            // Unboxing cast, so Preco must be stored as decimal. This undivided price is the base
            // for every comparison and calculation below.
            vlPrecoUnidade = (decimal)Rotinas.NZ(drw["Preco"], 0m);

            string strUnidade = "";
            string strUnidadeMedida = Rotinas.NZ(drw["cdUnidadeMedida"], "UN").ToString();
            // Net content times sale quantity; for example, 500 g sold in twos gives 1000. The
            // values are converted to int first.
            int PesoLiquido = Convert.ToInt32(Rotinas.NZ(drw["PesoLiquido"], 1)) * Convert.ToInt32(Rotinas.NZ(drw["qtVenda"], 1));
            // With no positive content, strUnidade stays empty, every per-unit value stays 0, and
            // PrecoPorUnidade keeps the layout's text.
            if (PesoLiquido > 0)
            {
                // Converts to a per-litre, per-kilo or per-metre price. For example, 4.50 for 900
                // ML gives 4.50 / 900 × 1000 = 5.00, printed as "1 Lt = 5.00". CM is scaled by 100
                // instead of 1000.
                switch (strUnidadeMedida.ToUpper().Trim())
                {
                    case "ML":                        
                        strUnidade = "1 Lt = ";
                        vlPrecoPorUnidade = (vlPrecoUnidade / PesoLiquido) * 1000;
                        vlPrecoAtacadoQtd1 = (vlPrecoAtacado / PesoLiquido) * 1000;
                        vlPrecoAtacadoQtd2 = (vlPrecoAtacado2 / PesoLiquido) * 1000;
                        vlPrecoAtacadoQtd3 = (vlPrecoAtacado3 / PesoLiquido) * 1000;
                        break;
                    case "G":
                        strUnidade = "1 Kg = ";
                        vlPrecoPorUnidade = (vlPrecoUnidade / PesoLiquido) * 1000;
                        vlPrecoAtacadoQtd1 = (vlPrecoAtacado / PesoLiquido) * 1000;
                        vlPrecoAtacadoQtd2 = (vlPrecoAtacado2 / PesoLiquido) * 1000;
                        vlPrecoAtacadoQtd3 = (vlPrecoAtacado3 / PesoLiquido) * 1000;
                        break;
                    case "CM":
                        strUnidade = "1 Mt = ";
                        vlPrecoPorUnidade = (vlPrecoUnidade / PesoLiquido) * 100;
                        vlPrecoAtacadoQtd1 = (vlPrecoAtacado / PesoLiquido) * 100;
                        vlPrecoAtacadoQtd2 = (vlPrecoAtacado2 / PesoLiquido) * 100;
                        vlPrecoAtacadoQtd3 = (vlPrecoAtacado3 / PesoLiquido) * 100;
                        break;
                    default:
                        // Other units are quoted per 1000 when the content exceeds 100, and per
                        // single unit otherwise. For example, 6.00 for 12 UN gives "1 UN = 0.50".
                        if (PesoLiquido > 100)
                        {
                            strUnidade = "1000 " + strUnidadeMedida + " = ";
                            vlPrecoPorUnidade = (vlPrecoUnidade / PesoLiquido) * 1000;
                            vlPrecoAtacadoQtd1 = (vlPrecoAtacado / PesoLiquido) * 1000;
                            vlPrecoAtacadoQtd2 = (vlPrecoAtacado2 / PesoLiquido) * 1000;
                            vlPrecoAtacadoQtd3 = (vlPrecoAtacado3 / PesoLiquido) * 1000;

                        }
                        else {
                            strUnidade = "1 " + strUnidadeMedida + " = ";
                            vlPrecoPorUnidade = vlPrecoUnidade / PesoLiquido;
                            vlPrecoAtacadoQtd1 = vlPrecoAtacado / PesoLiquido;
                            vlPrecoAtacadoQtd2 = vlPrecoAtacado2 / PesoLiquido;
                            vlPrecoAtacadoQtd3 = vlPrecoAtacado3 / PesoLiquido;
                        }
                        break;
                }
                campos[(int)CamposEtiqueta.PrecoPorUnidade].TextoCampo = strUnidade + vlPrecoPorUnidade.ToString("N2");
            }
            try
            {
                // Promotion end date in dd/MM/yy form. If the column is missing, the catch leaves
                // the layout's text in place.
                if (Rotinas.NZ(drw["dtFimPromocao"], null) != null)
                {
                    campos[(int)CamposEtiqueta.DataLimitePromocao].TextoCampo = string.Format("Promoção Válida até {0:dd/MM/yy}", drw["dtFimPromocao"]);
                }
                else {
                    campos[(int)CamposEtiqueta.DataLimitePromocao].TextoCampo = "";
                }
            }
            catch { }

            try
            {
                if (Rotinas.NZ(drw["prTotalTributos"], null) != null)
                {
                    // Tax is the price times the percentage over 100, divided by DivisorPreco for
                    // display; for example, 10.00 at 30% gives 3.00. Tier tax amounts are kept
                    // undivided here and divided when they are printed.
                    decimal vlTotalTributos = (vlPrecoUnidade * Convert.ToDecimal(Rotinas.NZ(drw["prTotalTributos"], 0))) / 100;
                    campos[(int)CamposEtiqueta.vlTotalTributos].TextoCampo = string.Format("Total de Tributos R$ {0:N2} ({1:N2}%)", vlTotalTributos / DivisorPreco, Rotinas.NZ(drw["prTotalTributos"], 0));
                    vlPrecoAtacadoQtd1Tributos = (vlPrecoAtacado * Convert.ToDecimal(Rotinas.NZ(drw["prTotalTributos"], 0))) / 100;
                    vlPrecoAtacadoQtd2Tributos = (vlPrecoAtacado2 * Convert.ToDecimal(Rotinas.NZ(drw["prTotalTributos"], 0))) / 100;
                    vlPrecoAtacadoQtd3Tributos = (vlPrecoAtacado3 * Convert.ToDecimal(Rotinas.NZ(drw["prTotalTributos"], 0))) / 100;
                }
                else
                {
                    campos[(int)CamposEtiqueta.vlTotalTributos].TextoCampo = "";
                }
            }
            catch { }
            
            try
            {
                // The third caption uses the plural UNIDADES. Any failure blanks all three.
                campos[(int)CamposEtiqueta.EmbalagemQtde].TextoCampo = (Convert.ToBoolean(Rotinas.NZ(drw["inFracionado"], false)) ? "KG" : "UNIDADE");
                campos[(int)CamposEtiqueta.EmbalagemQtde2].TextoCampo = (Convert.ToBoolean(Rotinas.NZ(drw["inFracionado"], false)) ? "KG" : "UNIDADE");
                campos[(int)CamposEtiqueta.EmbalagemQtde3].TextoCampo = (Convert.ToBoolean(Rotinas.NZ(drw["inFracionado"], false)) ? "KG" : "UNIDADES");
            }
            catch {
                campos[(int)CamposEtiqueta.EmbalagemQtde].TextoCampo = "";
                campos[(int)CamposEtiqueta.EmbalagemQtde2].TextoCampo = "";
                campos[(int)CamposEtiqueta.EmbalagemQtde3].TextoCampo = "";
            }

            try
            {
                // Every tier field is blanked before any is filled, so a tier prints only when it
                // qualifies. The whole block shares one try, so an exception part-way leaves the
                // later tiers and the shipping-pack fields blank.
                campos[(int)CamposEtiqueta.Atacado1].TextoCampo = "";
                campos[(int)CamposEtiqueta.Atacado1TotalCampo].TextoCampo = "";
                campos[(int)CamposEtiqueta.AtacadoQtde1].TextoCampo = "";
                campos[(int)CamposEtiqueta.AtacadoQtde1Reverso].TextoCampo = "";
                campos[(int)CamposEtiqueta.Atacado2].TextoCampo = "";
                campos[(int)CamposEtiqueta.Atacado2TotalCampo].TextoCampo = "";
                campos[(int)CamposEtiqueta.AtacadoQtde2].TextoCampo = "";
                campos[(int)CamposEtiqueta.AtacadoQtde2Reverso].TextoCampo = "";
                campos[(int)CamposEtiqueta.Atacado3].TextoCampo = "";
                campos[(int)CamposEtiqueta.Atacado3TotalCampo].TextoCampo = "";
                campos[(int)CamposEtiqueta.AtacadoQtde3].TextoCampo = "";
                campos[(int)CamposEtiqueta.AtacadoQtde3Reverso].TextoCampo = "";
                campos[(int)CamposEtiqueta.EmbalagemExpreco].TextoCampo = "";
                campos[(int)CamposEtiqueta.EmbalagemExp].TextoCampo = "";
                campos[(int)CamposEtiqueta.EmbalagemExpReverso].TextoCampo = "";
                campos[(int)CamposEtiqueta.EtiqCartazPrecoFracionado1].TextoCampo = "";
                campos[(int)CamposEtiqueta.Atacado1TributosCampo].TextoCampo = "";
                campos[(int)CamposEtiqueta.EtiqCartazPrecoFracionado2].TextoCampo = "";
                campos[(int)CamposEtiqueta.Atacado2TributosCampo].TextoCampo = "";
                campos[(int)CamposEtiqueta.EtiqCartazPrecoFracionado3].TextoCampo = "";
                campos[(int)CamposEtiqueta.Atacado3TributosCampo].TextoCampo = "";
                campos[(int)CamposEtiqueta.EtiqCartazPrecoFracionadoEconomiaA1].TextoCampo = "";
                campos[(int)CamposEtiqueta.EtiqCartazPrecoFracionadoEconomiaA2].TextoCampo = "";
                campos[(int)CamposEtiqueta.EtiqCartazPrecoFracionadoEconomiaA3].TextoCampo = "";

                // Unboxing cast, so AtacadoQtde must come back as an int. Any other type throws,
                // and the catch below leaves every tier blank.
                int AtacadoQtd1 = (int)Rotinas.NZ(drw["AtacadoQtde"], 0);

                if (vlPrecoAtacado <= 0)
                {
                    // With no stored tier 1 price, one is derived from the regular price and the
                    // discount percentage, rounded to cents. For example, 10.00 at 15% gives
                    // round(850) / 100 = 8.50. A missing AtacadoDesconto counts as no discount, so
                    // the derived price is not below the regular one and the tier is not printed.
                    // The tax and per-unit values of tier 1 were worked out above from the stored
                    // price, so they are worked out again from the derived one.
                    vlPrecoAtacado = Math.Round(Convert.ToDecimal(drw["PrecoNormal"]) * (100 - Convert.ToDecimal(Rotinas.NZ(drw["AtacadoDesconto"], 0))), 0) / 100;
                    vlPrecoAtacadoQtd1Tributos = (vlPrecoAtacado * Convert.ToDecimal(Rotinas.NZ(drw["prTotalTributos"], 0))) / 100;
                    vlPrecoAtacadoQtd1 = vlPrecoUnidade > 0 ? vlPrecoPorUnidade * vlPrecoAtacado / vlPrecoUnidade : 0;
                }

                // Tier total for the whole quantity; for example, 8.50 × 6 = 51.00.
                decimal vlPrecoAtacado1Total = vlPrecoAtacado * Convert.ToDecimal(Rotinas.NZ(drw["AtacadoQtde"], 0));

                
                // A tier prints only with a positive quantity and a price strictly between 0 and
                // the regular price. The savings field is the difference, for example 10.00 − 8.50
                // = 1.50.
                if (AtacadoQtd1 > 0 && (vlPrecoAtacado > 0 && vlPrecoAtacado < vlPrecoUnidade))
                {
                    campos[(int)CamposEtiqueta.AtacadoQtde1].TextoCampo = (string.Format("{0:N0}", drw["AtacadoQtde"]));
                    campos[(int)CamposEtiqueta.AtacadoQtde1Reverso].TextoCampo = (string.Format("{0:N0}", drw["AtacadoQtde"]));
                    campos[(int)CamposEtiqueta.Atacado1].TextoCampo = vlPrecoAtacado.ToString("N2");
                    campos[(int)CamposEtiqueta.Atacado1TotalCampo].TextoCampo = vlPrecoAtacado1Total.ToString("N2");                    
                    campos[(int)CamposEtiqueta.EtiqCartazPrecoFracionadoEconomiaA1].TextoCampo = (vlPrecoUnidade - vlPrecoAtacado).ToString("N2");

                    if (vlPrecoAtacadoQtd1 > 0)
                    {
                        campos[(int)CamposEtiqueta.EtiqCartazPrecoFracionado1].TextoCampo = strUnidade + vlPrecoAtacadoQtd1.ToString("N2");
                    }

                    // The tier tax line uses the tax worked out from this tier's price, divided by
                    // DivisorPreco like the main tax line.
                    if (vlPrecoAtacadoQtd1Tributos > 0)
                    {                        
                        campos[(int)CamposEtiqueta.Atacado1TributosCampo].TextoCampo = string.Format("Total de Tributos R$ {0:N2} ({1:N2}%)", vlPrecoAtacadoQtd1Tributos / DivisorPreco, Rotinas.NZ(drw["prTotalTributos"], 0));
                    }

                }
                else
                {
                    // These highlight variants are not cleared in the blanking step above, so a
                    // tier that does not qualify clears them here.
                    campos[(int)CamposEtiqueta.AtacadoQtde1Destaque].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Atacado1Reverso].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Atacado1Destaque].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Atacado1TotalDestaque].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Atacado1TotalPorQtd].TextoCampo = "";
                }

                //Atacado2                
                decimal AtacadoQtd2 = Convert.ToDecimal(Rotinas.NZ(drw["AtacadoQtde2"], 0));
                // Tier 2 follows the same rules as tier 1 but reads its quantity through Convert,
                // so any numeric type is accepted.
                decimal vlPrecoAtacado2Total = vlPrecoAtacado2 * AtacadoQtd2;
                if (AtacadoQtd2 > 0 && (vlPrecoAtacado2 > 0 && vlPrecoAtacado2 < vlPrecoUnidade))
                {
                    campos[(int)CamposEtiqueta.AtacadoQtde2].TextoCampo = AtacadoQtd2.ToString("N0");
                    campos[(int)CamposEtiqueta.AtacadoQtde2Reverso].TextoCampo = AtacadoQtd2.ToString("N0");
                    campos[(int)CamposEtiqueta.Atacado2].TextoCampo = vlPrecoAtacado2.ToString("N2");
                    campos[(int)CamposEtiqueta.Atacado2TotalCampo].TextoCampo = vlPrecoAtacado2Total.ToString("N2");
                    campos[(int)CamposEtiqueta.EtiqCartazPrecoFracionadoEconomiaA2].TextoCampo = (vlPrecoUnidade - vlPrecoAtacado2).ToString("N2");
                    //Preço para fracionado
                    if (vlPrecoAtacadoQtd2 > 0)
                    {
                        campos[(int)CamposEtiqueta.EtiqCartazPrecoFracionado2].TextoCampo = strUnidade + vlPrecoAtacadoQtd2.ToString("N2");
                    }
                    if (vlPrecoAtacadoQtd2Tributos > 0)
                    {
                        campos[(int)CamposEtiqueta.Atacado2TributosCampo].TextoCampo = string.Format("Total de Tributos R$ {0:N2} ({1:N2}%)", vlPrecoAtacadoQtd2Tributos / DivisorPreco, Rotinas.NZ(drw["prTotalTributos"], 0));
                    }
                }
                else
                {
                    campos[(int)CamposEtiqueta.AtacadoQtde2Destaque].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Atacado2Reverso].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Atacado2Destaque].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Atacado2TotalDestaque].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Atacado2TotalPorQtd].TextoCampo = "";
                }

                //Atacado3
                int AtacadoQtd3 = Convert.ToInt32(Rotinas.NZ(drw["AtacadoQtde3"], 0));
                // Tier 3 converts its quantity to int. Its total and display otherwise match tiers
                // 1 and 2.
                decimal vlPrecoAtacado3Total = vlPrecoAtacado3 * AtacadoQtd3;
                if (AtacadoQtd3 > 0 && (vlPrecoAtacado3 > 0 && vlPrecoAtacado3 < vlPrecoUnidade))
                {
                    campos[(int)CamposEtiqueta.AtacadoQtde3].TextoCampo = AtacadoQtd3.ToString("N0");
                    campos[(int)CamposEtiqueta.AtacadoQtde3Reverso].TextoCampo = AtacadoQtd3.ToString("N0");
                    campos[(int)CamposEtiqueta.Atacado3].TextoCampo = vlPrecoAtacado3.ToString("N2");
                    campos[(int)CamposEtiqueta.Atacado3TotalCampo].TextoCampo = vlPrecoAtacado3Total.ToString("N2");
                    campos[(int)CamposEtiqueta.EtiqCartazPrecoFracionadoEconomiaA3].TextoCampo = (vlPrecoUnidade - vlPrecoAtacado3).ToString("N2");
                    if (vlPrecoAtacadoQtd3 > 0)
                    {
                        campos[(int)CamposEtiqueta.EtiqCartazPrecoFracionado3].TextoCampo = strUnidade + vlPrecoAtacadoQtd3.ToString("N2");
                    }
                    if (vlPrecoAtacadoQtd3Tributos > 0)
                    {
                        campos[(int)CamposEtiqueta.Atacado3TributosCampo].TextoCampo = string.Format("Total de Tributos R$ {0:N2} ({1:N2}%)", vlPrecoAtacadoQtd3Tributos / DivisorPreco, Rotinas.NZ(drw["prTotalTributos"], 0));
                    }
                }
                else
                {
                    campos[(int)CamposEtiqueta.AtacadoQtde3Destaque].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Atacado3Reverso].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Atacado3Destaque].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Atacado3TotalDestaque].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Atacado3TotalPorQtd].TextoCampo = "";
                }


                //Embalagem Expedicao

                decimal vlPrecoExpedicao = Convert.ToDecimal(Rotinas.NZ(drw["vlEmbalagemExpedicao"], 0));

                // Shipping-pack fields print only for a positive pack price. The ####.### pattern
                // drops trailing zeros, so 12.000 prints as 12 and 1.5 as 1.5.
                if (vlPrecoExpedicao > 0)
                {
                    campos[(int)CamposEtiqueta.EmbalagemExp].TextoCampo = string.Format("{0:####.###}", drw["qtEmbalagemExpedicao"]);
                    campos[(int)CamposEtiqueta.EmbalagemExpReverso].TextoCampo = string.Format("{0:####.###}", drw["qtEmbalagemExpedicao"]);
                    campos[(int)CamposEtiqueta.EmbalagemExpreco].TextoCampo = string.Format("{0:N2}", drw["vlEmbalagemExpedicao"]);

                }
            }
            catch { }            

            try
            {
                // Each discount price is the regular price over DivisorPreco times (100 −
                // percentage) / 100; for example, 20.00 at 10% gives 18.00.
                decimal prDescontoPreco01 = PercentualDescontoPreco01();
                decimal prDescontoPreco02 = PercentualDescontoPreco02();
                if (prDescontoPreco01 > 0)
                {
                    campos[(int)CamposEtiqueta.PrecoDesconto01].TextoCampo =(vlPrecoUnidade / DivisorPreco * (100 - prDescontoPreco01) / 100).ToString("N2");                    
                }
                else
                {
                    campos[(int)CamposEtiqueta.PrecoDesconto01].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Desconto01].TextoCampo = "";
                }

                if (prDescontoPreco02 > 0)
                {
                    campos[(int)CamposEtiqueta.PrecoDesconto02].TextoCampo = (vlPrecoUnidade / DivisorPreco * (100 - prDescontoPreco02) / 100).ToString("N2");
                }
                else
                {
                    campos[(int)CamposEtiqueta.PrecoDesconto02].TextoCampo = "";
                    campos[(int)CamposEtiqueta.Desconto02].TextoCampo = "";
                }
            }
            catch
            {
            }

            try
            {
                // The price-embedded barcode is built only when the layout gives the field a
                // positive size.
                if (campos[(int)CamposEtiqueta.CodigoImagemProdutoPreco].Largura > 0 && campos[(int)CamposEtiqueta.CodigoImagemProdutoPreco].Altura > 0)
                {
                    // Combines the product number with the price in cents. For example, product
                    // 1234 at 5.99 gives 1234 × 1,000,000 + 599 = 1234000599, which is then padded
                    // to 14 digits as 00001234000599.
                    long ean = Convert.ToInt64((Convert.ToInt64(Rotinas.NZ(drw["cdSuperProduto"], 0)) * 1000000) + (vlPrecoUnidade * 100));

                    // The barcode image is generated at the layout size before that size is
                    // multiplied by 32 on the next two lines.
                    campos[(int)CamposEtiqueta.CodigoImagemProdutoPreco].Imagem = GerarImagenEAN(campos[(int)CamposEtiqueta.CodigoImagemProdutoPreco].Largura, campos[(int)CamposEtiqueta.CodigoImagemProdutoPreco].Altura, string.Format("{0:00000000000000}", ean));
                    campos[(int)CamposEtiqueta.CodigoImagemProdutoPreco].Largura=campos[(int)CamposEtiqueta.CodigoImagemProdutoPreco].Largura*32;
                    campos[(int)CamposEtiqueta.CodigoImagemProdutoPreco].Altura=campos[(int)CamposEtiqueta.CodigoImagemProdutoPreco].Altura*32;
                }                
            }
            catch { }

            try
            {
                // The photo is loaded only when the row has cdSuperProduto and the layout gives
                // Foto a positive size. Only the first photo row is used, stretched to the field
                // size.
                if (drw.Table.Columns.IndexOf("cdSuperProduto")>=0 &&
                    campos[(int)CamposEtiqueta.Foto].Altura > 0 && campos[(int)CamposEtiqueta.Foto].Largura > 0)
                {
                    DataTable dtbFoto = Dados.SelectSQL(string.Format("Select Foto From tbSuperProdutoFoto where cdSuperProduto = {0}", Convert.ToInt64(Rotinas.NZ(drw["cdSuperProduto"], 0))), "tbFoto");
                    if (dtbFoto.Rows.Count > 0 && Rotinas.NZ(dtbFoto.Rows[0]["Foto"], null) != null)
                    {
                        byte[] bFoto = (byte[])dtbFoto.Rows[0]["Foto"];
                        campos[(int)CamposEtiqueta.Foto].Imagem = ConvertBytesToBitMapAndResize(bFoto, campos[(int)CamposEtiqueta.Foto].Largura, campos[(int)CamposEtiqueta.Foto].Altura);
                    }
                }
                
            }
            catch { }


        }

        /// <summary>
        /// Gera imagem da etiqueta para Blue-Tooth
        /// </summary>
        /// <param name="campos">lista de campos e seus valores</param> 
        /// <param name="width">largura da etiqueta </param>  
        /// <param name="height">altura da etiqueta</param>
        /// <param name="DensidadeVertical">Densidade Vertical em pixels para impressora em mm. Ex: 8 p/mm - (Zebra 203 dpi = 8 p/mm) -(Elgin-Brother 180 dpi = 7 p/mm) </param>
        /// <returns>Bitmap</returns>
        private Bitmap GeraImagemEtiqueta(ImpressaoCampo[] campos, int width, int height, int DensidadeVertical)
        {

            // ARGB_8888 canvas of the label size, filled with white.
            Bitmap baseBitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            Canvas compositorBitmap = new Canvas(baseBitmap);

            compositorBitmap.DrawColor(Color.White);

            // One Paint object is shared by every field, so text size and typeface are set again
            // for each text field before drawing.
            Paint paint = new Paint();
            paint.Color = Color.Black;
            paint.SetStyle(Paint.Style.Fill);

            //Campos
            foreach (ImpressaoCampo campo in campos)
            {
                // Text takes precedence over an image for the same field.
                if (!string.IsNullOrWhiteSpace(campo.TextoCampo)) {
                    paint.TextSize = campo.TamanhoFonte;

                    // The two flags select one of four styles of the default typeface. nmFonte
                    // does not affect the choice.
                    if (campo.Negrito && campo.Italico)
                    {
                        paint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.BoldItalic));
                    }
                    else if (campo.Negrito && !campo.Italico)
                    {
                        paint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Bold));
                    }
                    else if (!campo.Negrito && campo.Italico)
                    {
                        paint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Italic));
                    }
                    else
                    {
                        paint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Normal));
                    }

                    // Only the product name gets fitting: it is drawn on one line when it fits the
                    // label width, or split across two lines otherwise.
                    if (campo.cdTipoCampo == Convert.ToInt32(CamposEtiqueta.Produto))
                    {
                        string strTextoProduto = campo.TextoCampo;

                        int PosicaoPixel = RetornaPosicaoPixel(paint, strTextoProduto);
                        
                        if (PosicaoPixel <= width)
                        {
                            // The baseline moves down by one density unit plus −(ascent +
                            // descent). Ascent is negative, so, for example, an ascent of −22 and
                            // a descent of 6 add 16, giving PosicaoY + 8 + 16 at 8 dots/mm.
                            int iPosicaoY = campo.PosicaoY + DensidadeVertical;
                            iPosicaoY = iPosicaoY + -Convert.ToInt32((paint.Ascent() + paint.Descent()));
                            compositorBitmap.DrawText(strTextoProduto, campo.PosicaoX, iPosicaoY, paint);
                        }
                        else
                        {

                            // The last word is dropped repeatedly until the remainder fits, and
                            // that remainder is drawn at PosicaoY. The words after the final cut
                            // then go on the lower line; for example, "ARROZ TIPO 1 PACOTE 5KG"
                            // may split into "ARROZ TIPO 1 PACOTE" and "5KG".
                            string TextoLinha1 = strTextoProduto;

                            bool FazLoop = true;
                            int PosicaoUltimoEspaco;
                            do
                            {
                                PosicaoUltimoEspaco = TextoLinha1.LastIndexOf(" ");
                                if (PosicaoUltimoEspaco > 0)
                                {
                                    TextoLinha1 = TextoLinha1.Substring(0, PosicaoUltimoEspaco);
                                    PosicaoPixel = RetornaPosicaoPixel(paint, TextoLinha1);
                                }
                                else
                                {
                                    FazLoop = false;
                                }
                                if (PosicaoPixel <= width)
                                {
                                    compositorBitmap.DrawText(TextoLinha1, campo.PosicaoX, campo.PosicaoY, paint);
                                    FazLoop = false;
                                }

                            } while (FazLoop);

                            // If no cut ever fit, nothing was drawn on the first line and
                            // LastIndexOf returned −1, so the whole name is drawn on this lower
                            // line.
                            int iPosicaoY = campo.PosicaoY + DensidadeVertical;
                            iPosicaoY = iPosicaoY + -Convert.ToInt32((paint.Ascent() + paint.Descent()));
                            compositorBitmap.DrawText(strTextoProduto.Substring(PosicaoUltimoEspaco+1), campo.PosicaoX, iPosicaoY, paint);
                        }
                    }
                    else
                    {
                        // All other text is drawn with PosicaoY as the baseline and no offset.
                        compositorBitmap.DrawText(campo.TextoCampo, campo.PosicaoX, campo.PosicaoY, paint);
                    }
                } else if (campo.Imagem != null){
                    // The image's top-left corner is placed at the field position, and the image
                    // is drawn at its own pixel size.
                    compositorBitmap.DrawBitmap(campo.Imagem, campo.PosicaoX, campo.PosicaoY, paint);
                }
            }
            return baseBitmap;
        }

        /// <summary>
        /// Measures rendered text width by drawing the text plus a trailing bar into a 5000 × 1
        /// white strip with its baseline just below the strip. It scans from the right edge for the
        /// first pixel exactly equal to black and returns that column, so the bar marks where the
        /// text ends. If no black pixel is found, it returns 0, and a result can never exceed 4999.
        /// </summary>
        private int RetornaPosicaoPixel(Paint paint, string texto)
        {
            Bitmap bmp = Bitmap.CreateBitmap(5000, 1, Bitmap.Config.Argb8888);
            Canvas cv = new Canvas(bmp);
            cv.DrawColor(Color.White);
            cv.DrawText(texto+"|", 0, 1, paint);

            for (int i = bmp.Width-1; i > 0; i--)
            {
                int pcolor = bmp.GetPixel(i,bmp.Height-1);
                Color color = new Color(pcolor);
                if (color == Color.Black)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Converte bytes de imagem em Bitmap
        /// </summary>
        /// <param name="imagem">Logo em bytes</param>
        /// <param name="width">largura do logo</param>
        /// <param name="height">altura do logo</param>
        /// <returns></returns>
        private Bitmap ConvertBytesToBitMapAndResize(byte[] imagem, int width, int height)
        {
            // Decodes the stored image bytes with BitmapFactory.
            Bitmap bitmap = BitmapFactory.DecodeByteArray(imagem, 0, imagem.Length);

            int bitmapWidth = bitmap.Width;
            int bitmapHeight = bitmap.Height;

            // Width and height are scaled independently, so the aspect ratio is not kept. For
            // example, a 400 × 200 source fitted to 160 × 160 uses factors of 0.4 and 0.8.
            float scaleWidth = ((float)width) / bitmapWidth;
            float scaleHeight = ((float)height) / bitmapHeight;


            Matrix matrix = new Matrix();
            matrix.PostScale(scaleWidth, scaleHeight);

            // Creates the scaled copy with filtering enabled, giving exactly the requested size.
            return Bitmap.CreateBitmap(bitmap, 0, 0, bitmapWidth, bitmapHeight, matrix, true);

        }

    }
}
