// Stand-in for Spire.PDF: loads a PDF document from a stream and prints it through CUPS (lp), on
// the printer named in its print settings, else on the default printer. HTML layout is a
// renderer's work: LoadFromHTML keeps the markup and the settings and lays out nothing.
using System;
using System.Diagnostics;
using System.IO;
using Spire.Pdf.HtmlConverter;
using Spire.Pdf.Print;

namespace Spire.Pdf
{
    public class PdfDocument
    {
        private byte[] datos = new byte[0];
        private String html;
        private PdfPageSettings pageSettings;
        private PdfHtmlLayoutFormat layoutFormat;

        public PdfPrintSettings PrintSettings { get; } = new PdfPrintSettings();
        public PdfPrintPageScaling PageScaling { get; set; }

        public PdfDocument()
        {
        }

        public PdfDocument(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                datos = ms.ToArray();
            }
            if (datos.Length < 5 || System.Text.Encoding.ASCII.GetString(datos, 0, 5) != "%PDF-")
                throw new ArgumentException("The stream does not hold a PDF document.");
        }

        public void LoadFromHTML(String htmlSourceCode, Boolean autoDetectPageBreak, PdfPageSettings setting, PdfHtmlLayoutFormat layoutFormat)
        {
            html = htmlSourceCode;
            pageSettings = setting;
            this.layoutFormat = layoutFormat;
        }

        public void Print()
        {
            String destino = String.IsNullOrEmpty(PrintSettings.PrinterName) ? "" : " -d \"" + PrintSettings.PrinterName + "\"";
            ProcessStartInfo info = new ProcessStartInfo("lp", "-s" + destino) { UseShellExecute = false, RedirectStandardInput = true };
            using (Process lp = Process.Start(info))
            {
                lp.StandardInput.BaseStream.Write(datos, 0, datos.Length);
                lp.StandardInput.Close();
                lp.WaitForExit();
                if (lp.ExitCode != 0)
                    throw new IOException("lp failed with exit code " + lp.ExitCode + ".");
            }
        }
    }

    public class PdfPageSettings
    {
        public float Width { get; set; }
    }
}

namespace Spire.Pdf.HtmlConverter
{
    public class PdfHtmlLayoutFormat
    {
        public Boolean IsWaiting { get; set; }
    }
}

namespace Spire.Pdf.Print
{
    public enum PdfSinglePageScalingMode
    {
        ActualSize
    }

    public enum PdfPrintPageScaling
    {
        ShrinkOversized
    }

    public class PdfPrintSettings
    {
        private PdfSinglePageScalingMode pageScalingMode;
        private Boolean autoPortraitOrLandscape;

        public String PrinterName { get; set; }

        public void SelectSinglePageLayout(PdfSinglePageScalingMode pageScalingMode, Boolean autoPortraitOrLandscape)
        {
            this.pageScalingMode = pageScalingMode;
            this.autoPortraitOrLandscape = autoPortraitOrLandscape;
        }
    }
}
