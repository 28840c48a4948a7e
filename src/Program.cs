using System;
using System.Windows.Forms;
using CefSharp;

namespace Dortevel
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Cef.Initialize(new CefSettings());
            Application.Run(new App(args.Length > 0 ? args[0] : "about:blank"));
        }
    }
}
