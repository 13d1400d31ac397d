using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AsyncClient;
using WELVATOR;

namespace orui_classic
{
    static class Program
    {
        /// <summary>
        /// Without arguments the window starts with the engine client. With FILEMASK OUTDIR it
        /// starts in silent mode: every file that the mask matches is recovered whole into
        /// OUTDIR, and the program ends.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length == 0)
            {
                Application.Run(new MainFrame(new EngineClient()));
                return (int)ConsoleResult.OK;
            }

            ConsoleResult result = CheckArgs(args);
            if (result != ConsoleResult.OK)
            {
                Console.Error.WriteLine("{0}. Usage: orui_classic.exe FILEMASK OUTDIR", result);
                return (int)result;
            }
            string mask = Path.GetFullPath(args[(int)CmdArgs.FileMaskPath - 1]);
            string[] files = Directory.GetFiles(Path.GetDirectoryName(mask), Path.GetFileName(mask));
            Array.Sort(files);

            UGStartup.IsSilentMode = true;
            var frame = new MainFrame(new EngineClient());
            frame.Show();
            UGController controller = frame.GetTreeView().GetPublisher();
            controller.RecoverSilent(files, args[(int)CmdArgs.OutputDir - 1]);
            while (controller.is_silent_recovering)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            frame.Close();
            return (int)ConsoleResult.OK;
        }

        private static ConsoleResult CheckArgs(string[] args)
        {
            if (args.Length != 2)
                return ConsoleResult.BadArgsCount;
            string mask = Path.GetFullPath(args[(int)CmdArgs.FileMaskPath - 1]);
            if (!Directory.Exists(Path.GetDirectoryName(mask)))
                return ConsoleResult.FileDirNotExists;
            if (Directory.GetFiles(Path.GetDirectoryName(mask), Path.GetFileName(mask)).Length == 0)
                return ConsoleResult.FileDirEmpty;
            if (!Directory.Exists(args[(int)CmdArgs.OutputDir - 1]))
                return ConsoleResult.InvalidTargetDir;
            return ConsoleResult.OK;
        }
    }
}
