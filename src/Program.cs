using nom.tam.fits;
using System;
using System.IO;
using System.Windows.Forms;

namespace AutoAstro
{
    sealed class Program
    {
        /// <summary>
        /// Hlavní vstupní bod aplikace.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Opens the reference image, where there is one, and takes its first header-data unit, cast
            // to ImageHDU; a file whose first unit is not an image throws here, before the main window opens.
            if (File.Exists("C:\\astro\\m1\\ref.fit"))
            {
                Fits f = new Fits("C:\\astro\\m1\\ref.fit");
                ImageHDU hdu = (ImageHDU)f.ReadHDU();
                var header = hdu.Header;


                if (header.GetStringValue("DATE-OBS") != "")
                {
                    String TIME_OBS = header.GetStringValue("DATE-OBS");
                }
                f.Close();
            }



            // Visual styles and text rendering must be set before the first form is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
