using System;
using System.Windows.Forms;
using AsyncClient;
using WELVATOR;

namespace orui_classic
{
    static class Program
    {
        /// <summary>
        /// Without arguments the window starts with the engine client.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainFrame(new EngineClient()));
            return (int)ConsoleResult.OK;
        }
    }
}
