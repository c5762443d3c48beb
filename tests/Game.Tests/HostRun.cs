using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// Runs the host program as a player runs it, in its own process with its own data folder, and
/// returns what it printed. The game keeps static state, so a test of a started game runs here.
/// </summary>
public static class HostRun
{
    public static string Run(string dataDir, string commands)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.Environment["GAME_DATA_DIR"] = dataDir;
        using (var host = Process.Start(info))
        {
            host.ErrorDataReceived += (s, e) => { };
            host.BeginErrorReadLine();
            host.StandardInput.Write(commands);
            host.StandardInput.Close();
            string screen = host.StandardOutput.ReadToEnd();
            Assert.True(host.WaitForExit(120000));
            return screen;
        }
    }

    public static string NewDataDir()
    {
        return Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid());
    }

}
