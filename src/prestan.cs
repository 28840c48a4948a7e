/*
 * Prints receipt-style layouts described by a tagged text string, and also prints PDF and HTML
 * documents fetched from a URL. A caller passes markup to Printer.print, which picks a printer and
 * a paper mode and then calls PrintDocument.Print one or more times. Each call raises
 * pd_PrintPage, which parses the markup and draws paragraphs, QR codes, file or web images and
 * Base64 images through GDI+. The Printer fields carry state between passes: running y positions,
 * recorded paragraph tops, the measured paper height and the chunk offset for long text. Imagen
 * turns its inputs into bitmaps, numeros parses numbers with 0 as a fallback, and printer choices
 * are stored as JSON in the registry or a text file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CefSharp;
using CefSharp.WinForms;
using System.Windows.Forms;
using System.Drawing;
using Gma.QrCodeNet.Encoding.Windows.Render;
using System.Drawing.Printing;
using Newtonsoft.Json;
using System.Windows.Forms.VisualStyles;
using Gma.QrCodeNet.Encoding;
using System.Net;
using System.IO;
using Spire.Pdf;
using Microsoft.Win32;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Drawing.Text;
using System.Threading;
using Spire.Pdf.HtmlConverter;
using Spire.Pdf.Print;

namespace Dortevel
{
    /// <summary>
    /// Most loaders here catch exceptions and return null, and the print methods test for null
    /// before drawing, so a bad image leaves a gap on the page instead of aborting it.
    /// </summary>
    static class Imagen
    {
        /// <summary>
        /// Encodes the text with the highest error-correction level and renders it as a
        /// black-on-white PNG of fixed 400 pixel size with no quiet zone, then wraps that PNG
        /// stream in a Bitmap. The caller disposes the result; any encoding or rendering failure
        /// gives null.
        /// </summary>
        public static Image getCodigoQr(String texto)
        {
            try
            {
                QrCode qr = new QrCode();
                var qrEncoder = new QrEncoder(ErrorCorrectionLevel.H);
                qrEncoder.TryEncode(texto, out qr);
                MemoryStream ms = new MemoryStream();
                var renderer = new GraphicsRenderer(new FixedCodeSize(400, QuietZoneModules.Zero), Brushes.Black, Brushes.White);
                renderer.WriteToStream(qr.Matrix, ImageFormat.Png, ms);

                // The stream is left open because GDI+ keeps reading from it for the lifetime of a
                // Bitmap built on a stream.
                return new Bitmap(ms);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes a plain Base64 string with no data: prefix; invalid Base64 or undecodable image
        /// bytes give null.
        /// </summary>
        public static Image getBase64Image(String base64String)
        {
            try
            {
                byte[] bytes = Convert.FromBase64String(base64String);
                using (MemoryStream ms = new MemoryStream(bytes, 0,
              bytes.Length))
                {
                    // The image loaded from the stream is copied into a new Bitmap so the result
                    // stays valid after the stream and the temporary image are disposed.
                    using (Image image = Image.FromStream(ms, true))
                        return new Bitmap(image);
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads from a URL when the flag is exactly "1" and from a local path for any other value;
        /// a null flag throws inside the try and so also yields null.
        /// </summary>
        public static Image getImagen(String ruta, String isDeInternet)
        {
            try
            {
                if (isDeInternet.Equals("1"))
                    return ImageFromURL(ruta);
                else
                    return Image.FromFile(ruta);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Accepts a data URL such as "data:image/png;base64,&lt;payload&gt;" and keeps only the
        /// part after the first comma. The Base64 decode runs before the try, so malformed Base64
        /// throws to the caller, while bytes that aren't a readable image return null.
        /// </summary>
        public static Image getDataUrlImage(String dataUrl)
        {
            String regExedUrl = Regex.Match(dataUrl, "data:image/(?<type>.+?),(?<data>.+)").Groups["data"].Value;
            var bytes = Convert.FromBase64String(regExedUrl);

            try
            {
                using (var imageFile = new MemoryStream(bytes))
                {
                    using (Image img = new Bitmap(imageFile))
                        return new Bitmap(img);
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// A failed download comes back as an empty array, so Image.FromStream throws on it and the
        /// method returns null.
        /// </summary>
        private static Image ImageFromURL(string Url)
        {
            var data = DownloadData(Url);
            Image img = null;
            try
            {
                MemoryStream ms = new MemoryStream(data);
                // Copied into a new Bitmap because the decoded image depends on its source stream,
                // which is closed next.
                using (Image imagen = Image.FromStream(ms))
                    img = new Bitmap(imagen);
                ms.Close();
            }
            catch(Exception ex)
            {

            }

            return img;
        }

        /// <summary>
        /// Convenience overload that discards the final response URL.
        /// </summary>
        private static byte[] DownloadData(string Url)
        {
            string responseUrl = string.Empty;
            return DownloadData(Url, out responseUrl);
        }

        /// <summary>
        /// Reads the whole response body into memory in 1024-byte blocks. responseUrl receives the
        /// URI that actually answered, which can differ from Url after redirects. Any failure, from
        /// creating the request to the last read, returns an empty array and an empty responseUrl
        /// instead of throwing.
        /// </summary>
        private static byte[] DownloadData(string Url, out string responseUrl)
        {
            var data = new byte[0];
            try
            {
                WebRequest request = WebRequest.Create(Url);
                WebResponse response = request.GetResponse();

                Stream stream = response.GetResponseStream();

                responseUrl = response.ResponseUri.ToString();

                byte[] buffer = new byte[1024];
                MemoryStream temp = new MemoryStream();

                while (true)
                {
                    // Read returns 0 only at the end of the stream; a short read just appends
                    // fewer bytes.
                    int bytesRead = stream.Read(buffer, 0, buffer.Length);
                    if (bytesRead == 0) // Fin del stream
                        break;
                    temp.Write(buffer, 0, bytesRead);
                }

                data = temp.ToArray();
                stream.Close();
                temp.Close();
            }
            catch(Exception ex)
            {
                responseUrl = string.Empty;
                return new byte[0];
            }
            
            return data;
        }

    }
    
    /// <summary>
    /// Lenient parsers for markup values: text that isn't a number becomes 0. Only FormatException
    /// is caught, so a null string, or for ParseInt a value outside the int range, still throws.
    /// Parsing follows the current culture's number format.
    /// </summary>
    static class numeros
    {
        public static float ParseFloat(String numero)
        {
            try
            {
                return float.Parse(numero);
            }
            catch (FormatException ex)
            {
                return 0;
            }
        }

        public static int ParseInt(String numero)
        {
            try
            {
                return int.Parse(numero);
            }
            catch (FormatException ex)
            {
                return 0;
            }
        }

    }

    /// <summary>
    /// Renders a tagged markup string to a printer. The markup is split on the block tags
    /// &lt;parrafo&gt;, &lt;codigoQr&gt;, &lt;image&gt; and &lt;Base64Image&gt;; the text after
    /// each block tag is searched for child tags such as &lt;x&gt;, &lt;y&gt;, &lt;width&gt;,
    /// &lt;height&gt; and &lt;texto&gt;, each with a default when absent.
    /// </summary>
    class Printer
    {
        /// <summary>
        /// One PrintDocument is reused for every job; its PrintPage event is wired once in the
        /// constructor.
        /// </summary>
        private PrintDocument printDocument = null;
        /// <summary>
        /// Markup of the job in progress; set by print and read by every draw method during the
        /// PrintPage callbacks.
        /// </summary>
        private String texto = "";
        /// <summary>
        /// Bottom of the last paragraph laid out, used by y values starting with NEXT and to size
        /// the paper; reset to 0 on each page.
        /// </summary>
        private float yLineaSiguiente = 0;
        /// <summary>
        /// Top of the last paragraph placed with NEXT, used by y values starting with SAME; it is
        /// not reset between pages.
        /// </summary>
        private float yLineaActual = 0;
        /// <summary>
        /// Paper height measured by the sizing pass of a custom-size job, in the same units as the
        /// markup coordinates.
        /// </summary>
        private float heightPapel = 0;
        /// <summary>
        /// Top y of each paragraph in layout order; image blocks refer to these by index with y
        /// values such as "F0".
        /// </summary>
        private List<float> coordenadasY = new List<float>();
        /// <summary>
        /// When false, the PrintPage handler lays out and measures everything but draws nothing;
        /// this is the sizing pass.
        /// </summary>
        private Boolean esImprimir = false;
        /// <summary>
        /// True while paragraph text is still being printed in successive chunks of up to 1000
        /// characters, one print job per chunk.
        /// </summary>
        private Boolean esImprimirVariasVeces = false;
        /// <summary>
        /// Start index in the paragraph text of the next chunk.
        /// </summary>
        private int contSubstr = 0;
        /// <summary>
        /// Extra height added below the last paragraph when computing the paper height.
        /// </summary>
        private int heightAdicional = 0;

        public Printer()
        {
            printDocument = new PrintDocument();
            printDocument.PrintPage += new PrintPageEventHandler(this.pd_PrintPage);
        }

        /// <summary>
        /// Hands off to printPDF.print, which downloads the URL and prints the PDF either directly
        /// or through a print dialog.
        /// </summary>
        public void pdf(String url, Boolean printDirecto=true)
        {
            printPDF.print(url, printDirecto);
        }

        public String getPrinterSelected2()
        {
            return App.getInfoImpresoras();
        }

        /// <summary>
        /// Returns the printer names from ConfiguracionImpresora as JSON of the form
        /// {"listaImpresoras":[...]}.
        /// </summary>
        public String getPrintersList()
        {
            ConfiguracionImpresora config = new ConfiguracionImpresora();
            List<String> impresoras = config.printersList();
            String datos = JsonConvert.SerializeObject(new
            {
                listaImpresoras = impresoras
            });

            return datos;
        }

        /// <summary>
        /// Wraps the raw string as {"resultado": Datos} and writes it to infoPrinters.txt; returns
        /// true unless the write throws. A null Datos throws before the try is reached.
        /// </summary>
        public Boolean setConfigPrinters2(String Datos)
        {
            var datosSerializados = JsonConvert.SerializeObject(new
            {
                resultado = Datos.ToString()
            });

            try
            {
                Archivo.WriteFile("infoPrinters.txt", datosSerializados, "Error guardando las configuraciones de las impresoras,\nintente de nuevo por favor.");
                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the value "printer" from HKEY_CURRENT_USER\SOFTWARE\PRINT_SELECTED and returns ""
        /// when the key doesn't exist. The stored value is the JSON written by setConfigPrinters,
        /// not a bare printer name.
        /// </summary>
        public String getPrinterSelected()
        {
            using (RegistryKey getKeyPrint = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\PRINT_SELECTED"))
            {
                if (getKeyPrint != null)
                    return getKeyPrint.GetValue("printer").ToString();
                else
                    return "";
            }
        }

        /// <summary>
        /// Stores {"resultado": Datos} as JSON in the registry value read by getPrinterSelected.
        /// CreateSubKey also opens the key when it already exists; only SetValue is guarded, so a
        /// failure there returns false.
        /// </summary>
        public Boolean setConfigPrinters(String Datos)
        {
            var datosSerializados = JsonConvert.SerializeObject(new
            {
                resultado = Datos.ToString()
            });

            RegistryKey setKeyPrint = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\PRINT_SELECTED");

            Boolean esCorrecto = false;
            try
            {
                setKeyPrint.SetValue("printer", datosSerializados);
                setKeyPrint.Close();
                esCorrecto = true;
            }
            catch(Exception ex)
            {
                esCorrecto = false;
            }
            return esCorrecto;
        }

        /// <summary>
        /// Shows the printer configuration dialog modally and returns the NombreImpresora it holds
        /// once closed.
        /// </summary>
        public String getPrinterName()
        {
            ConfiguracionImpresora config = new ConfiguracionImpresora();
            config.ShowDialog();

            return config.NombreImpresora;
        }

        /// <summary>
        /// An empty or "default" printer name selects the system default printer. Three modes
        /// follow. With esConDrivers 0, the text prints in chunks, one job per chunk. A nonzero
        /// esConDrivers with width 0 prints once. Otherwise two passes size a custom page to fit
        /// the content. coordenadasY is cleared before and after, so recorded positions never carry
        /// over from one call to the next.
        /// </summary>
        public void print(String texto, String printer, int esConDrivers, int width, int pHeightAdicional)
        {
            heightAdicional = pHeightAdicional;
            coordenadasY.Clear();

            
            Boolean isDefaultPrinter = printer.Equals("") || printer.Equals("default");

            this.texto = texto;

            if (!isDefaultPrinter)
                printDocument.PrinterSettings.PrinterName = printer;
            else
                printDocument.PrinterSettings.PrinterName = new PrinterSettings().PrinterName;

            if (esConDrivers == 0 || width == 0)
            {
                esImprimir = true;

                if (esConDrivers == 0)
                {
                    printDocument.DefaultPageSettings.PaperSize = null;

                    contSubstr = 0;
                    // Each Print raises pd_PrintPage once, since HasMorePages is never set.
                    // PrintEtiquetasTexto clears esImprimirVariasVeces after the last chunk, or
                    // when the markup has no paragraph, and that ends this loop.
                    esImprimirVariasVeces = true;
                    while (esImprimirVariasVeces)
                    {
                        
                        try
                        {
                            printDocument.Print();
                        }
                        catch (Exception exc)
                        {
                            // On a print error the loop stops and a message is shown; the
                            // remaining chunks are not printed.
                            esImprimirVariasVeces = false;
                            MessageBox.Show("Por favor notificar al adminitrados del sistema", "Error de impresion", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                }
                else
                {
                    esImprimirVariasVeces = false;
                    try
                    {
                        printDocument.Print();
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show("Por favor notificar al adminitrados del sistema", "Error de impresion", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

            }
            else
            {
                esImprimirVariasVeces = false;

                // Sizing pass: with esImprimir false the handler runs the full layout without
                // drawing, which leaves the content height in heightPapel.
                heightPapel = 0;
                esImprimir = false;

                printDocument.DefaultPageSettings.PaperSize = new PaperSize("Custom", 0, 0);
                printDocument.Print();

                esImprimir = true;

                // Printing pass on a custom page width wide and as tall as measured. Example: the
                // last paragraph ends at y 450 and pHeightAdicional is 30, so heightPapel is 480
                // and the paper is width by 480 hundredths of an inch. Exceptions from either pass
                // are not caught here.
                printDocument.DefaultPageSettings.PaperSize = new PaperSize("Custom", width, (int)heightPapel);
                printDocument.Print();
            }
            coordenadasY.Clear();
        }

        /// <summary>
        /// Returns the first paper size of the current printer whose RawKind matches, or null when
        /// none does.
        /// </summary>
        private PaperSize GetPaperSize(int rawKind)
        {
            PaperSize pkCustomSize = null;
            foreach (PaperSize sizes in printDocument.PrinterSettings.PaperSizes)
            {
                if (sizes.RawKind == rawKind)
                {
                    pkCustomSize = sizes;
                    break;
                }
            }

            return pkCustomSize;
        }

        /// <summary>
        /// Text is laid out first so coordenadasY is filled before image blocks resolve "F" y
        /// values. The other block kinds then draw on top of earlier ones in this order.
        /// </summary>
        void imprimirEtiquetas(object sender, PrintPageEventArgs e)
        {
            PrintEtiquetasTexto(e);
            PrintCodigosQr(e);
            PrintImagenes(e);
            PrintBase64Images(e);
        }

        private void pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            imprimirEtiquetas(sender, e);
        }

        /// <summary>
        /// Lays out each &lt;parrafo&gt; block in order; element 0 of the split is whatever
        /// precedes the first tag and is skipped. yLineaSiguiente restarts at 0, so NEXT positions
        /// are relative to the top of each page. At the end heightPapel is the bottom of the last
        /// paragraph plus heightAdicional.
        /// </summary>
        private void PrintEtiquetasTexto(PrintPageEventArgs e)
        {
            yLineaSiguiente = 0;
            if (ExisteEtiqueta("<parrafo>"))
            {
                String[] etiquetasTexto = this.texto.Split(new String[] { "<parrafo>" }, StringSplitOptions.None);
                int countParrafos = etiquetasTexto.Length;

                for (int i = 1; i < countParrafos; i++)
                {
                    String etiqueta = etiquetasTexto[i];

                    float x = numeros.ParseFloat(getPropiedad("x", etiqueta, "0"));
                    float y = GetYTexto(getPropiedad("y", etiqueta, "0"));
                    int width = numeros.ParseInt(getPropiedad("width", etiqueta, "198"));
                    String height = getPropiedad("height", etiqueta, "NONE");
                    String fuente = getPropiedad("fuente", etiqueta, "Arial");
                    float sizeFuente = numeros.ParseFloat(getPropiedad("fontSize", etiqueta, "8"));
                    String fontStyle = getPropiedad("fontStyle", etiqueta, "Regular");
                    String colorFuente = getPropiedad("fontColor", etiqueta, "Black");
                    String align = getPropiedad("align", etiqueta, "LEFT");

                    String text = getPropiedad("texto", etiqueta, "");

                    // contSubstr is shared by every paragraph on the page.
                    if (esImprimirVariasVeces)
                    {
                        String textTotal = text;
                        int maxcharr = 1000;

                        int cantLast = contSubstr + 1000;
                        int cantMax = textTotal.Length;
                        if (cantLast >= cantMax)
                        {
                            esImprimirVariasVeces = false;
                            maxcharr = cantMax - contSubstr;
                        }
                        
                        // Each chunk is cut before its last newline so lines aren't split across
                        // jobs. Example: with 2500 characters and the last newline of the first
                        // 1000 at index 950, br is 50, the chunk is characters 0 to 948, and
                        // contSubstr becomes 950, so the next job starts at that newline.
                        String pedazoTotal = text.Substring(contSubstr, maxcharr);
                        int posicionDivisor = pedazoTotal.LastIndexOf("\n");

                        // br is how far the newline lies from the chunk end; it is subtracted from
                        // the 1000-character step below. A newline at index 0 counts as none.
                        int br = posicionDivisor > 0 ? maxcharr - posicionDivisor : 0;
                        maxcharr = posicionDivisor > 0 ? (posicionDivisor - 1) : maxcharr;

                        text = text.Substring(contSubstr, maxcharr);
                        // The final chunk ignores the newline cut and takes all remaining text.
                        text = cantLast < cantMax ? text : textTotal.Substring(contSubstr, cantMax - contSubstr);

                        // Chunks after the first start at the top of their own page.
                        if (contSubstr > 0)
                            y = 0;

                        contSubstr += 1000;
                        contSubstr -= br;
                    }



                    StringFormat stringFormat = new StringFormat();
                    SetAlignText(stringFormat, align);

                    using (stringFormat)
                    using (SolidBrush brush = new SolidBrush(Color.FromName(colorFuente)))
                    using (Font printFont = new Font(fuente, sizeFuente, (FontStyle)(Enum.Parse(typeof(FontStyle), fontStyle, true))))
                    {
                        SizeF size = e.Graphics.MeasureString(text, printFont);

                        // Recorded in both passes and in every chunk job, so "F" indices count
                        // from the first paragraph laid out since print started.
                        coordenadasY.Add(y);

                        float heightAdicionalAutoSize = 0;

                        // height selects the drawing form. NONE draws at a point with no box.
                        // AUTOSIZE, optionally followed by a signed offset, uses a box of the
                        // given width and the measured text height plus that offset. Any other
                        // value is a fixed box height.
                        if (height.Equals("NONE"))
                        {
                            if (esImprimir)
                                e.Graphics.DrawString(text + " ", printFont, brush, x, y, stringFormat);
                        }
                        else if (height.Length >= 8 && height.Substring(0, 8).Equals("AUTOSIZE"))
                        {
                            heightAdicionalAutoSize = getHeightAdicionalAutoSize(height);
                            if (esImprimir)
                                e.Graphics.DrawString(text + " ", printFont, brush, new RectangleF(x, y, width, size.Height + heightAdicionalAutoSize), stringFormat);
                        }
                        else
                        {
                            if (esImprimir)
                                e.Graphics.DrawString(text + " ", printFont, brush, new RectangleF(x, y, width, numeros.ParseFloat(height)), stringFormat);
                        }

                        // The next NEXT line starts below this paragraph's height, measured
                        // without a width limit, plus any AUTOSIZE offset.
                        yLineaSiguiente = y + getHeightLinea(e, printFont, text) + heightAdicionalAutoSize;
                    }
                }
            }
            else
                esImprimirVariasVeces = false;

            //Calcular altura del papel(para impresoras tipo papel continuo)
            heightPapel = yLineaSiguiente + heightAdicional;
        }

        /// <summary>
        /// Draws one QR code per &lt;codigoQr&gt; block, encoding its &lt;texto&gt; and scaling the
        /// 400-pixel image into a width by height box, 198 by 10 by default. The y value may be a
        /// number or an "F" index into coordenadasY.
        /// </summary>
        private void PrintCodigosQr(PrintPageEventArgs e)
        {
            if (ExisteEtiqueta("<codigoQr>"))
            {
                String[] etiquetas = this.texto.Split(new String[] { "<codigoQr>" }, StringSplitOptions.None);
                int countEtiquetas = etiquetas.Length;

                for (int i = 1; i < countEtiquetas; i++)
                {
                    String etiqueta = etiquetas[i];

                    float x = numeros.ParseFloat(getPropiedad("x", etiqueta, "0"));
                    float y = GetYImagen(getPropiedad("y", etiqueta, "0"));
                    int width = numeros.ParseInt(getPropiedad("width", etiqueta, "198"));
                    int height = numeros.ParseInt(getPropiedad("height", etiqueta, "10"));

                    String dato = getPropiedad("texto", etiqueta, "");

                    using (Image qrcode = Imagen.getCodigoQr(dato))
                        if (esImprimir && qrcode != null)
                            e.Graphics.DrawImage(qrcode, new RectangleF(x, y, width, height));
                }
            }
        }

        /// <summary>
        /// Same layout for &lt;image&gt; blocks. Each loads &lt;ruta&gt; from disk, or from the web
        /// when &lt;internet&gt; is 1, and defaults to height 0. The image is loaded and disposed
        /// even in the sizing pass, where it isn't drawn.
        /// </summary>
        private void PrintImagenes(PrintPageEventArgs e)
        {
            if (ExisteEtiqueta("<image>"))
            {
                String[] etiquetas = this.texto.Split(new String[] { "<image>" }, StringSplitOptions.None);
                int countEtiquetas = etiquetas.Length;

                for (int i = 1; i < countEtiquetas; i++)
                {
                    String etiqueta = etiquetas[i];

                    float x = numeros.ParseFloat(getPropiedad("x", etiqueta, "0"));
                    float y = GetYImagen(getPropiedad("y", etiqueta, "0"));
                    int width = numeros.ParseInt(getPropiedad("width", etiqueta, "198"));
                    int height = numeros.ParseInt(getPropiedad("height", etiqueta, "0"));
                    String ruta = getPropiedad("ruta", etiqueta, "");
                    String isDeInternet = getPropiedad("internet", etiqueta, "0");

                    using (Image imag = Imagen.getImagen(ruta, isDeInternet))
                        if (esImprimir && imag != null)
                            e.Graphics.DrawImage(imag, new RectangleF(x, y, width, height));
                }
            }
        }

        /// <summary>
        /// Same layout for &lt;Base64Image&gt; blocks, decoding the &lt;Base64&gt; child.
        /// </summary>
        private void PrintBase64Images(PrintPageEventArgs e)
        {
            if (ExisteEtiqueta("<Base64Image>"))
            {
                String[] etiquetas = this.texto.Split(new String[] { "<Base64Image>" }, StringSplitOptions.None);
                int countEtiquetas = etiquetas.Length;

                for (int i = 1; i < countEtiquetas; i++)
                {
                    String etiqueta = etiquetas[i];

                    float x = numeros.ParseFloat(getPropiedad("x", etiqueta, "0"));
                    float y = GetYImagen(getPropiedad("y", etiqueta, "0"));
                    int width = numeros.ParseInt(getPropiedad("width", etiqueta, "198"));
                    int height = numeros.ParseInt(getPropiedad("height", etiqueta, "0"));
                    String base64 = getPropiedad("Base64", etiqueta, "");

                    using (Image imag = Imagen.getBase64Image(base64))
                        if (esImprimir && imag != null)
                            e.Graphics.DrawImage(imag, new RectangleF(x, y, width, height));
                }
            }
        }

        /// <summary>
        /// "F" followed by an index returns that paragraph's recorded top; "F2" is the y of the
        /// third paragraph. Any other value is parsed as a number, with 0 when invalid. A
        /// non-numeric or out-of-range index throws.
        /// </summary>
        private float GetYImagen(String yCapturada)
        {
            if (yCapturada.Length >= 2 && yCapturada[0] == 'F')
            {
                return coordenadasY[int.Parse(yCapturada.Substring(1))];
            }
            else
                return numeros.ParseFloat(yCapturada);
        }

        /// <summary>
        /// True when the tag appears anywhere in the markup.
        /// </summary>
        private Boolean ExisteEtiqueta(String nombre)
        {
            return this.texto.IndexOf(nombre) > -1;
        }

        /// <summary>
        /// Resolves a paragraph's y. "NEXT" is the bottom of the previous paragraph and also
        /// becomes the new SAME line. "SAME" reuses the top of the last NEXT line. A sign and
        /// number may follow: "NEXT+5" adds 5 and "SAME-3" subtracts 3. Anything else is read as an
        /// absolute number.
        /// </summary>
        private float GetYTexto(String yCapturada)
        {
            if (yCapturada.Length >= 4 && yCapturada.Substring(0, 4).Equals("NEXT"))
            {
                float valorAdicional = 0;
                // The number starts at index 5 and its sign is read at index 4.
                if (yCapturada.Length >= 6)
                    valorAdicional = getValorAdicional(numeros.ParseFloat(yCapturada.Substring(5)), yCapturada, 4);

                yLineaActual = yLineaSiguiente + valorAdicional;

                return yLineaSiguiente + valorAdicional;
            }
            else if (yCapturada.Length >= 4 && yCapturada.Substring(0, 4).Equals("SAME"))
            {
                float valorAdicional = 0;
                if (yCapturada.Length >= 6)
                    valorAdicional = getValorAdicional(numeros.ParseFloat(yCapturada.Substring(5)), yCapturada, 4);

                return yLineaActual + valorAdicional;
            }
            else
            {
                return numeros.ParseFloat(yCapturada);
            }
        }

        /// <summary>
        /// Reads the signed offset after "AUTOSIZE": "AUTOSIZE+12" gives 12, "AUTOSIZE-12" gives
        /// -12, and plain "AUTOSIZE" gives 0.
        /// </summary>
        private float getHeightAdicionalAutoSize(String height)
        {
            if (height.Length >= 10)
                return getValorAdicional(numeros.ParseFloat(height.Substring(9)), height, 8);
            else
                return 0;
        }

        /// <summary>
        /// Negates the already parsed magnitude when the character at posicionSigno is '-'; any
        /// other character leaves it positive.
        /// </summary>
        private float getValorAdicional(float valorAdicional, String comandoEvaluar, int posicionSigno)
        {
            if (comandoEvaluar.Substring(posicionSigno, 1).Equals("-"))
                valorAdicional = valorAdicional * -1;

            return valorAdicional;
        }

        /// <summary>
        /// Height of the text laid out with no width limit, which for multi-line text covers every
        /// line.
        /// </summary>
        private float getHeightLinea(PrintPageEventArgs e, Font printFont, String valor)
        {
            return e.Graphics.MeasureString(valor, printFont).Height;
        }

        /// <summary>
        /// Sets both horizontal and vertical alignment from LEFT, CENTER or RIGHT; unknown values
        /// fall back to LEFT. With a box the text is placed inside it; with the point form used for
        /// height NONE it is placed around the point.
        /// </summary>
        private void SetAlignText(StringFormat stringFormat, String align)
        {
            switch (align)
            {
                case "LEFT":
                    stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.LineAlignment = StringAlignment.Near;
                    break;
                case "CENTER":
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    break;
                case "RIGHT":
                    stringFormat.Alignment = StringAlignment.Far;
                    stringFormat.LineAlignment = StringAlignment.Far;
                    break;
                default:
                    stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.LineAlignment = StringAlignment.Near;
                    break;
            }
        }

        /// <summary>
        /// Returns the text between the first &lt;nombre&gt; and the next &lt;/nombre&gt; after it,
        /// or valorDefecto when either tag is missing. Example: "&lt;x&gt;12&lt;/x&gt;" gives "12".
        /// Only the first occurrence in the block string is read.
        /// </summary>
        private String getPropiedad(String nombre, String etiqueta, String valorDefecto)
        {
            String value = valorDefecto;

            if ((etiqueta.IndexOf("<" + nombre + ">") > -1) && (etiqueta.IndexOf("</" + nombre + ">") > -1))
            {
                value = etiqueta.Split(new String[] { "<" + nombre + ">" }, StringSplitOptions.None)[1].Split(new String[] { "</" + nombre + ">" }, StringSplitOptions.None)[0];
            }
            return value;
        }

        private Boolean isEtiquetaNull(String etiqueta)
        {
            return etiqueta.Trim().Equals("");
        }

        /// <summary>
        /// Fixed version string reported to callers.
        /// </summary>
        public String getVersion()
        {
            return "4.0";
        }
    }


    /// <summary>
    /// Prints documents fetched over HTTP using the Spire.Pdf library.
    /// </summary>
    class printPDF
    {
        /// <summary>
        /// Downloads the PDF with "&amp;rss=1" appended, so the suffix joins an existing query
        /// string. With printDirecto true it prints at once. With false it shows a PrintDialog and
        /// prints to the chosen printer only on OK. Print failures show a message; download or load
        /// failures happen outside the try and reach the caller.
        /// </summary>
        [STAThreadAttribute]
        public static void print(String url, Boolean printDirecto=true)
        {
            using (WebClient wc = new WebClient())
            {
                byte[] data = wc.DownloadData(url + "&rss=1");

                using (MemoryStream ms = new MemoryStream(data))
                {
                    PdfDocument doc = new PdfDocument(ms);
                    try
                    {
                        if (!printDirecto)
                        {
                            PrintDialog printDlg = new PrintDialog();

                            if (printDlg.ShowDialog() == DialogResult.OK)
                            {
                                doc.PrintSettings.PrinterName = printDlg.PrinterSettings.PrinterName;
                                doc.Print();
                            }
                        }
                        else
                            doc.Print();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Verifique su impresora.", "Error al imprimir", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Downloads an HTML page, decodes it as UTF-8 and converts it to a PDF with page width
        /// 225. It then prints the result at actual size to the default printer, shrinking
        /// oversized pages.
        /// </summary>
        public static void printHTML(String url)
        {
            using (WebClient wc = new WebClient())
            {
                byte[] data = wc.DownloadData(url);

                String html = System.Text.Encoding.UTF8.GetString(data);

                using (MemoryStream ms = new MemoryStream(data))
                {
                    PdfDocument pdf = new PdfDocument();
                    PdfHtmlLayoutFormat htmlLayoutFormat = new PdfHtmlLayoutFormat();
                    htmlLayoutFormat.IsWaiting = false;

                    PdfPageSettings setting = new PdfPageSettings();

                    pdf.PrintSettings.SelectSinglePageLayout(PdfSinglePageScalingMode.ActualSize, true);
                    pdf.PageScaling = PdfPrintPageScaling.ShrinkOversized;

                    setting.Width = 225;

                    // The HTML conversion runs on a separate single-threaded-apartment thread, and
                    // Join blocks until it finishes so Print sees the loaded pages.
                    var thread = new Thread(() =>
                    {
                        pdf.LoadFromHTML(html, false, setting, htmlLayoutFormat);
                    });

                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    thread.Join();

                    pdf.Print();
                }
            }
        }
    }
}
