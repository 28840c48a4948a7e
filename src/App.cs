using System;
using System.IO;
using System.Windows.Forms;
using CefSharp.WinForms;

namespace Dortevel
{
    class App : Form
    {
        private ChromiumWebBrowser browser;

        public App(String address)
        {
            Text = "Dortevel";

            browser = new ChromiumWebBrowser(address);
            browser.Dock = DockStyle.Fill;
            browser.RegisterJsObject("printer", new Printer());
            Controls.Add(browser);
        }

        public static String getInfoImpresoras()
        {
            String ruta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "infoPrinters.txt");

            if (File.Exists(ruta))
                return File.ReadAllText(ruta);
            else
                return "";
        }
    }
}
