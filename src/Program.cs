/*
 * Starts the Windows Forms message loop on the converter's main form.
 */
using System;
using System.Windows.Forms;

namespace BrightAuthorZoneConverter
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new HtmlBrightAutorConverterForm());
        }
    }
}
