using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Aether.Tests
{
    /// <summary>
    /// The game as the README starts it, in its own process, with keys sent by xdotool.
    /// </summary>
    [Collection("game")]
    public class StartCommandTests
    {
        private static void Key(string key)
        {
            foreach (string action in new[] { "keydown", "keyup" })
            {
                using Process xdotool = Process.Start("xdotool", action + " " + key);
                xdotool.WaitForExit();
                Thread.Sleep(150);
            }
        }

        [Fact]
        public void TheGameStartsAndEscapeOrTheExitItemQuits()
        {
            // Escape on the splash, Escape in the menu, and the menu's Exit item.
            string[][] quits = { new[] { "Escape" }, new[] { "Return", "Escape" }, new[] { "Return", "Up", "Return" } };
            foreach (string[] keys in quits)
            {
                string game = Path.Combine(AppContext.BaseDirectory, "Aether.dll");
                using Process process = Process.Start(new ProcessStartInfo("dotnet", "\"" + game + "\"") { UseShellExecute = false });
                try
                {
                    Thread.Sleep(4000);
                    Assert.False(process.HasExited);
                    foreach (string key in keys)
                        Key(key);
                    Assert.True(process.WaitForExit(10000));
                }
                finally
                {
                    if (!process.HasExited)
                        process.Kill();
                }
            }
        }
    }
}
