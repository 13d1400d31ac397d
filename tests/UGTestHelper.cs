using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AsyncClient;
using WELVATOR;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace orui_classic.Tests
{
    /// <summary>
    /// Starts the window as Program does and waits for the engine's worker by pumping messages.
    /// </summary>
    static class UGTestHelper
    {
        public static MainFrame StartFrame()
        {
            var frame = new MainFrame(new EngineClient());
            frame.Show();
            return frame;
        }

        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Pumps for a while, so that answers still under way arrive.
        /// </summary>
        public static void Pump(int ms = 300)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public static string WriteFile(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mbox");
            File.WriteAllText(path, text);
            return path;
        }
    }
}
