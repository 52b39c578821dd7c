using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace GalvaNia.Tests
{
    /// <summary>
    /// The program itself, started as a user starts it and played with the keys of its stand-in
    /// pad (xdotool types them into its window).
    /// </summary>
    public class ProgramTests
    {
        static string Xdotool(string arguments)
        {
            using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", arguments) { RedirectStandardOutput = true }))
            {
                string output = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return output.Trim();
            }
        }

        [Fact]
        public void ExitOnTheMainMenuClosesTheGame()
        {
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "GalvaNia"))
            {
                WorkingDirectory = AppContext.BaseDirectory
            };

            using (Process game = Process.Start(start))
            {
                try
                {
                    string window = Xdotool("search --sync --name ^GalvaNia$");
                    Xdotool("windowfocus --sync " + window);
                    Thread.Sleep(2000);

                    // A on the splash screen, then, once the menu is on, left from play wraps round
                    // to exit, and A.
                    Xdotool("key --delay 200 space");
                    Thread.Sleep(3000);
                    Xdotool("key --delay 200 Delete space");

                    Assert.True(game.WaitForExit(10000));
                }
                finally
                {
                    if (!game.HasExited)
                        game.Kill();
                }
            }
        }
    }
}
