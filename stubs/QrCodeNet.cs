// Stand-in for QrCode.Net (Gma.QrCodeNet): the encoding is handed on to QRCoder, and the
// renderer draws the module matrix with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel
    {
        H
    }

    public class QrCode
    {
        public Boolean[,] Matrix { get; internal set; }
    }

    public class QrEncoder
    {
        private ErrorCorrectionLevel nivel;

        public QrEncoder(ErrorCorrectionLevel errorCorrectionLevel)
        {
            nivel = errorCorrectionLevel;
        }

        public Boolean TryEncode(String content, out QrCode qrCode)
        {
            qrCode = new QrCode();
            try
            {
                QRCodeGenerator.ECCLevel eccLevel = (QRCodeGenerator.ECCLevel)Enum.Parse(typeof(QRCodeGenerator.ECCLevel), nivel.ToString());
                QRCodeData datos = new QRCodeGenerator().CreateQrCode(content, eccLevel);

                // QRCoder surrounds the code with a quiet zone of 4 modules: the matrix holds none.
                int lado = datos.ModuleMatrix.Count - 8;
                qrCode.Matrix = new Boolean[lado, lado];
                for (int fila = 0; fila < lado; fila++)
                    for (int columna = 0; columna < lado; columna++)
                        qrCode.Matrix[fila, columna] = datos.ModuleMatrix[fila + 4][columna + 4];
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules
    {
        Zero = 0
    }

    public class FixedCodeSize
    {
        public int CodeSize { get; }
        public QuietZoneModules QuietZoneModules { get; }

        public FixedCodeSize(int qrCodeWidth, QuietZoneModules quietZone)
        {
            CodeSize = qrCodeWidth;
            QuietZoneModules = quietZone;
        }
    }

    public class GraphicsRenderer
    {
        private FixedCodeSize tamano;
        private Brush darkBrush;
        private Brush lightBrush;

        public GraphicsRenderer(FixedCodeSize fixedCodeSize, Brush darkBrush, Brush lightBrush)
        {
            tamano = fixedCodeSize;
            this.darkBrush = darkBrush;
            this.lightBrush = lightBrush;
        }

        public void WriteToStream(Boolean[,] matrix, ImageFormat imageFormat, Stream stream)
        {
            int margen = (int)tamano.QuietZoneModules;
            int modulos = matrix.GetLength(0) + 2 * margen;
            int lado = tamano.CodeSize;

            using (Bitmap imagen = new Bitmap(lado, lado))
            {
                using (Graphics g = Graphics.FromImage(imagen))
                {
                    g.FillRectangle(lightBrush, 0, 0, lado, lado);
                    for (int fila = 0; fila < matrix.GetLength(0); fila++)
                        for (int columna = 0; columna < matrix.GetLength(1); columna++)
                            if (matrix[fila, columna])
                            {
                                int x = (columna + margen) * lado / modulos;
                                int y = (fila + margen) * lado / modulos;
                                g.FillRectangle(darkBrush, x, y, (columna + margen + 1) * lado / modulos - x, (fila + margen + 1) * lado / modulos - y);
                            }
                }
                imagen.Save(stream, imageFormat);
            }
        }
    }
}
