using System;
using System.IO;
using System.Windows.Forms;

namespace Dortevel
{
    static class Archivo
    {
        public static void WriteFile(String nombre, String contenido, String mensajeError)
        {
            try
            {
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, nombre), contenido);
            }
            catch (Exception)
            {
                MessageBox.Show(mensajeError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw;
            }
        }
    }
}
