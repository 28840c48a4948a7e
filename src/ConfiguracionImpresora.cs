using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Dortevel
{
    public partial class ConfiguracionImpresora : Form
    {
        public String NombreImpresora = "";

        public ConfiguracionImpresora()
        {
            InitializeComponent();
        }

        public List<String> printersList()
        {
            List<String> impresoras = new List<String>();
            foreach (String impresora in PrinterSettings.InstalledPrinters)
                impresoras.Add(impresora);

            return impresoras;
        }

        private void ConfiguracionImpresora_Load(object sender, EventArgs e)
        {
            cmbImpresoras.Items.AddRange(printersList().ToArray());
            cmbImpresoras.SelectedItem = new PrinterSettings().PrinterName;
        }

        private void btnAceptar_Click(object sender, EventArgs e)
        {
            NombreImpresora = cmbImpresoras.Text;
        }
    }
}
