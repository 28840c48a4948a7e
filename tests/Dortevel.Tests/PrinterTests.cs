using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CefSharp.WinForms;
using Xunit;

namespace Dortevel.Tests
{
    public class PrinterTests
    {
        private static readonly String carpetaPdf = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

        private static PrintDocument documento(Printer printer)
        {
            return (PrintDocument)typeof(Printer).GetField("printDocument", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(printer);
        }

        // Prints the ticket with drivers and no paper width, into a preview: the page that was drawn.
        private static Bitmap imprimir(String ticket)
        {
            Printer printer = new Printer();
            PreviewPrintController preview = new PreviewPrintController();
            documento(printer).PrintController = preview;
            printer.print(ticket, "", 1, 0, 0);
            return (Bitmap)preview.GetPreviewPageInfo().Single().Image;
        }

        // The box of the dark pixels inside the area.
        private static Rectangle tinta(Bitmap pagina, Rectangle zona)
        {
            int izquierda = int.MaxValue, arriba = int.MaxValue, derecha = -1, abajo = -1;
            for (int x = zona.Left; x < zona.Right; x++)
                for (int y = zona.Top; y < zona.Bottom; y++)
                    if (pagina.GetPixel(x, y).GetBrightness() < 0.5f)
                    {
                        izquierda = Math.Min(izquierda, x);
                        arriba = Math.Min(arriba, y);
                        derecha = Math.Max(derecha, x);
                        abajo = Math.Max(abajo, y);
                    }
            return derecha < 0 ? Rectangle.Empty : Rectangle.FromLTRB(izquierda, arriba, derecha + 1, abajo + 1);
        }

        private static String png(Color color)
        {
            using (Bitmap imagen = new Bitmap(10, 10))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(imagen))
                    g.Clear(color);
                imagen.Save(ms, ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        // Draws each page on a bitmap of its own, whatever the paper's size.
        private class Hojas : PrintController
        {
            public List<Bitmap> paginas = new List<Bitmap>();

            public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
            {
                paginas.Add(new Bitmap(400, 400));
                Graphics g = Graphics.FromImage(paginas.Last());
                g.Clear(Color.White);
                return g;
            }
        }

        // The jobs sent to the printer, done or not.
        private static int trabajosEn(String impresora)
        {
            Process lpstat = Process.Start(new ProcessStartInfo("lpstat", "-W all -o " + impresora) { UseShellExecute = false, RedirectStandardOutput = true });
            return lpstat.StandardOutput.ReadToEnd().Split('\n').Count(linea => linea.StartsWith(impresora + "-"));
        }

        // Waits for a copy from the PDF printer, made after the files listed, that holds the text.
        private static Boolean impreso(String[] antes, String texto)
        {
            for (int i = 0; i < 60; i++)
            {
                foreach (String copia in Directory.GetFiles(carpetaPdf, "*.pdf").Except(antes))
                {
                    Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + copia + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
                    if (pdftotext.StandardOutput.ReadToEnd().Contains(texto))
                        return true;
                }
                Thread.Sleep(500);
            }
            return false;
        }

        [Fact]
        public void App_BindsPrinterOnItsBrowser()
        {
            using (App app = new App("http://127.0.0.1:8000/"))
            {
                ChromiumWebBrowser browser = app.Controls.OfType<ChromiumWebBrowser>().Single();
                Assert.Equal(DockStyle.Fill, browser.Dock);
                Assert.IsType<Printer>(browser.JavascriptObjects["printer"]);
            }
        }

        [Fact]
        public void Print_DrawsTextQrAndImages()
        {
            String ruta = Path.GetTempFileName();
            File.WriteAllBytes(ruta, Convert.FromBase64String(png(Color.Red)));

            Bitmap pagina = imprimir("<parrafo><texto>Ticket 7</texto><x>10</x><y>10</y><fontSize>12</fontSize>"
                + "<codigoQr><texto>venta 7</texto><x>10</x><y>60</y><width>150</width><height>150</height>"
                + "<image><ruta>" + ruta + "</ruta><x>200</x><y>60</y><width>40</width><height>40</height>"
                + "<Base64Image><Base64>" + png(Color.Blue) + "</Base64><x>300</x><y>60</y><width>40</width><height>40</height>");

            Assert.NotEqual(Rectangle.Empty, tinta(pagina, new Rectangle(0, 0, 200, 50)));
            Assert.Equal("venta 7", new ZXing.BarcodeReader().Decode(pagina.Clone(new Rectangle(0, 50, 180, 180), pagina.PixelFormat)).Text);
            Assert.Equal(Color.Red.ToArgb(), pagina.GetPixel(220, 80).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), pagina.GetPixel(320, 80).ToArgb());
        }

        [Fact]
        public void Print_SinDrivers_SendsLongTextInSeveralJobs()
        {
            Printer printer = new Printer();
            documento(printer).PrintController = new PreviewPrintController();
            int trabajos = 0;
            documento(printer).BeginPrint += (sender, e) => trabajos++;

            String texto = String.Concat(Enumerable.Range(0, 45).Select(i => "linea " + i.ToString("00") + new String('.', 40) + "\r\n"));
            // A ticket with no paragraph, a line longer than a job, a last job that starts at its only line break.
            var casos = new[] { Tuple.Create("<parrafo><texto>" + texto + "</texto>", 3), Tuple.Create("<codigoQr><texto>venta 7</texto>", 1),
                Tuple.Create("<parrafo><texto>" + new String('a', 1500) + "</texto>", 2), Tuple.Create("<parrafo><texto>" + texto.Substring(0, 1000) + "fin</texto>", 2) };
            foreach (var caso in casos)
            {
                trabajos = 0;
                Thread hilo = new Thread(() => printer.print(caso.Item1, "", 0, 0, 0)) { IsBackground = true };
                hilo.Start();
                Assert.True(hilo.Join(20000), caso.Item1);
                Assert.Equal(caso.Item2, trabajos);
            }
        }

        [Fact]
        public void Print_AnchoPropio_MeasuresThePaperHeight()
        {
            Printer printer = new Printer();
            List<PaperSize> papeles = new List<PaperSize>();
            float alto = 0;
            documento(printer).PrintPage += (sender, e) =>
            {
                papeles.Add(e.PageSettings.PaperSize);
                alto = e.Graphics.MeasureString("Uno", new Font("Arial", 8)).Height;
            };

            String ticket = "<parrafo><texto>Uno</texto><parrafo><texto>Uno</texto><y>NEXT</y>";
            printer.print(ticket, "", 1, 300, 20);

            Assert.Equal(2, papeles.Count);
            Assert.Equal(300, papeles[1].Width);
            Assert.Equal((int)(2 * alto + 20), papeles[1].Height);

            // A second call measures without drawing again, then draws the ticket.
            Hojas hojas = new Hojas();
            documento(printer).PrintController = hojas;
            printer.print(ticket, "", 1, 300, 20);
            Assert.Equal(Rectangle.Empty, tinta(hojas.paginas[0], new Rectangle(0, 0, 400, 400)));
            Assert.NotEqual(Rectangle.Empty, tinta(hojas.paginas[1], new Rectangle(0, 0, 400, 400)));
        }

        [Fact]
        public void Pdf_FetchesTheTicketWithRssAndPrintsIt()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();

            byte[] pdf = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n"
                + "2 0 obj<</Type/Pages/Kids[3 0 R]/Count 1>>endobj\n"
                + "3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 100]/Contents 4 0 R/Resources<</Font<</F1 5 0 R>>>>>>endobj\n"
                + "4 0 obj<</Length 37>>stream\nBT /F1 18 Tf 20 40 Td (Ticket 7) Tj ET\nendstream endobj\n"
                + "5 0 obj<</Type/Font/Subtype/Type1/BaseFont/Helvetica>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n");
            List<String> pedidos = new List<String>();
            HttpListener servidor = new HttpListener();
            servidor.Prefixes.Add("http://127.0.0.1:" + puerto + "/");
            servidor.Start();
            AsyncCallback atender = null;
            atender = resultado =>
            {
                HttpListenerContext contexto = servidor.EndGetContext(resultado);
                servidor.BeginGetContext(atender, null);
                pedidos.Add(contexto.Request.RawUrl);
                contexto.Response.OutputStream.Write(pdf, 0, pdf.Length);
                contexto.Response.Close();
            };
            servidor.BeginGetContext(atender, null);
            Directory.CreateDirectory(carpetaPdf);
            String[] antes = Directory.GetFiles(carpetaPdf);

            new Printer().pdf("http://127.0.0.1:" + puerto + "/ticket.pdf?id=7", true);
            Assert.True(impreso(antes, "Ticket 7"));

            // Through the print dialog, on the printer chosen there.
            int enOficina = trabajosEn("Oficina");
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                Form dialogo = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Print");
                if (dialogo == null)
                    return;
                timer.Stop();
                dialogo.Controls.OfType<GroupBox>().First().Controls.OfType<ComboBox>().Single().SelectedItem = "Oficina";
                dialogo.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            };
            timer.Start();
            new Printer().pdf("http://127.0.0.1:" + puerto + "/ticket.pdf?id=8", false);
            Assert.Equal(enOficina + 1, trabajosEn("Oficina"));

            // The stand-in lays out no HTML, so there is nothing to print.
            Assert.IsType<IOException>(Record.Exception(() => printPDF.printHTML("http://127.0.0.1:" + puerto + "/ticket.html")));
            servidor.Stop();

            Assert.Equal(new[] { "/ticket.pdf?id=7&rss=1", "/ticket.pdf?id=8&rss=1", "/ticket.html" }, pedidos);
        }

        [Fact]
        public void Impresoras_ListsThemAndReturnsTheChoice()
        {
            Printer printer = new Printer();
            Assert.Equal("{\"listaImpresoras\":[\"PDF\",\"Oficina\"]}", printer.getPrintersList());

            foreach (String boton in new[] { "btnAceptar", "btnCancelar" })
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (sender, e) =>
                {
                    Form dialogo = Application.OpenForms.OfType<ConfiguracionImpresora>().FirstOrDefault();
                    if (dialogo == null)
                        return;
                    timer.Stop();
                    Assert.Equal("PDF", ((ComboBox)dialogo.Controls["cmbImpresoras"]).Text);
                    ((Button)dialogo.Controls[boton]).PerformClick();
                };
                timer.Start();

                Assert.Equal(boton == "btnAceptar" ? "PDF" : "", printer.getPrinterName());
            }
        }

        [Fact]
        public void Configuracion_RoundTripsThroughRegistryAndFile()
        {
            Printer printer = new Printer();
            String esperado = "{\"resultado\":\"{\\\"ticket\\\":\\\"PDF\\\"}\"}";

            Assert.True(printer.setConfigPrinters("{\"ticket\":\"PDF\"}"));
            Assert.Equal(esperado, printer.getPrinterSelected());
            Assert.True(printer.setConfigPrinters2("{\"ticket\":\"PDF\"}"));
            Assert.Equal(esperado, new Printer().getPrinterSelected2());
        }

        [Fact]
        public void Print_PropertyLeftOutOrBadNumber_TakesDefaultOrZero()
        {
            Bitmap pagina = imprimir("<parrafo><texto>H</texto><x>abc</x>");

            Rectangle letra = tinta(pagina, new Rectangle(0, 0, 100, 100));
            Assert.InRange(letra.Left, 0, 3);
            Assert.InRange(letra.Top, 0, 4);
            Assert.InRange(letra.Height, 6, 9);
        }

        [Fact]
        public void Print_Y_FollowsNextSameAndIndex()
        {
            Bitmap pagina = imprimir("<parrafo><texto>H</texto><x>0</x><y>0</y>"
                + "<parrafo><texto>H</texto><x>100</x><y>NEXT+30</y>"
                + "<parrafo><texto>H</texto><x>200</x><y>SAME-30</y>"
                + "<parrafo><texto>H</texto><x>300</x><y>NEXT</y>"
                + "<Base64Image><Base64>" + png(Color.Black) + "</Base64><x>400</x><y>F1</y><width>10</width><height>10</height>");

            int[] arriba = Enumerable.Range(0, 5).Select(i => tinta(pagina, new Rectangle(i * 100, 0, 100, 200)).Top).ToArray();
            int alto = arriba[2] - arriba[0];
            Assert.InRange(alto, 8, 14);
            Assert.InRange(arriba[1] - arriba[2], 29, 31);
            Assert.InRange(arriba[3] - arriba[2], alto - 1, alto + 1);
            Assert.InRange(arriba[4], arriba[1] - arriba[0] - 1, arriba[1] - arriba[0] + 1);
        }

        [Fact]
        public void Print_Height_AutosizeAddsAndFixedClips()
        {
            Bitmap pagina = imprimir("<parrafo><texto>H\nH</texto><x>0</x><y>0</y><height>AUTOSIZE+40</height>"
                + "<parrafo><texto>H</texto><x>100</x><y>NEXT</y>"
                + "<parrafo><texto>H\nH\nH</texto><x>200</x><y>0</y><height>12</height>");

            float dosLineas;
            using (Graphics g = Graphics.FromImage(new Bitmap(1, 1)))
                dosLineas = g.MeasureString("H\nH", new Font("Arial", 8)).Height;
            int siguiente = tinta(pagina, new Rectangle(100, 0, 100, 200)).Top - tinta(pagina, new Rectangle(0, 0, 100, 200)).Top;
            Assert.InRange(siguiente, (int)(dosLineas + 40) - 1, (int)(dosLineas + 40) + 1);
            Assert.InRange(tinta(pagina, new Rectangle(200, 0, 100, 200)).Bottom, 1, 12);
        }

        [Fact]
        public void Print_Align_PlacesTextInItsBox()
        {
            Bitmap pagina = imprimir("<parrafo><texto>H</texto><x>0</x><y>0</y><width>200</width><height>30</height><align>LEFT</align>"
                + "<parrafo><texto>H</texto><x>0</x><y>100</y><width>200</width><height>30</height><align>CENTER</align>"
                + "<parrafo><texto>H</texto><x>0</x><y>200</y><width>200</width><height>30</height><align>RIGHT</align>");

            Assert.InRange(tinta(pagina, new Rectangle(0, 0, 300, 50)).Left, 0, 4);
            Rectangle centro = tinta(pagina, new Rectangle(0, 100, 300, 50));
            Assert.InRange(centro.Left + centro.Width / 2, 98, 102);
            Assert.InRange(tinta(pagina, new Rectangle(0, 200, 300, 50)).Right, 196, 200);
        }

        [Fact]
        public void Print_BadImages_AreSkipped()
        {
            Bitmap pagina = imprimir("<parrafo><texto>H</texto><x>0</x><y>0</y>"
                + "<image><ruta>/no/existe.png</ruta><x>100</x><width>20</width><height>20</height>"
                + "<Base64Image><Base64>no es base64</Base64><x>200</x><width>20</width><height>20</height>");

            Assert.NotEqual(Rectangle.Empty, tinta(pagina, new Rectangle(0, 0, 50, 50)));
            Assert.Equal(Rectangle.Empty, tinta(pagina, new Rectangle(50, 0, 300, 50)));
        }
    }
}
