// Stand-in for CefSharp, the embedded Chromium browser, which cannot run here: it renders
// no page, shows the address that it was given and keeps the objects bound for the page.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CefSharp
{
    public class CefSettings
    {
    }

    public static class Cef
    {
        public static Boolean Initialize(CefSettings settings)
        {
            return true;
        }
    }
}

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control
    {
        public Dictionary<String, Object> JavascriptObjects = new Dictionary<String, Object>();

        public ChromiumWebBrowser(String address)
        {
            Controls.Add(new Label { Text = address, Dock = DockStyle.Fill });
        }

        public void RegisterJsObject(String name, Object objectToBind)
        {
            JavascriptObjects[name] = objectToBind;
        }
    }
}
