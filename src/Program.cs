using System;
using System.Windows.Forms;
using BurnMedia;

namespace EZBurner
{
    static class Program
    {
        /// <summary>
        /// "/copy E" burns the copy image to drive E; any other command line opens the burn dialog,
        /// which takes an existing file named as the first argument as its image. Each is shown as
        /// the modal dialog it is: a dialog that closes while loading ends its own modal loop.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 1 && args[0] == "/copy")
            {
                FormBurnISOtoDiscCopy form = new FormBurnISOtoDiscCopy();
                form.s_Drive_Letter = args[1];
                form.ShowDialog();
            }
            else
            {
                new FormBurnISOtoDisk().ShowDialog();
            }
        }
    }
}
