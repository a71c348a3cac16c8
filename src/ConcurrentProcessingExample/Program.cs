using System;
using System.Windows.Forms;

namespace ConcurrentProcessingExample
{
    class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new MandelbrotExplorer());
        }
    }
}
