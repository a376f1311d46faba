using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Starts the real program (mono SAC.exe) in a folder, as the README's start does.
/// </summary>
static class Sac
{
    public static Process Start(string folder)
    {
        var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SAC.exe") + "\"")
        {
            WorkingDirectory = folder,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        psi.EnvironmentVariables["MONO_IOMAP"] = "all";
        return Process.Start(psi);
    }

    /// <summary>
    /// Answers the browser with the given lines, closes the input and returns all it printed.
    /// </summary>
    public static string Browse(string folder, params string[] answers)
    {
        using (var p = Start(folder))
        {
            foreach (var a in answers) p.StandardInput.WriteLine(a);
            p.StandardInput.Close();
            var output = p.StandardOutput.ReadToEndAsync();
            p.StandardError.ReadToEndAsync();
            if (!p.WaitForExit(20000)) p.Kill();
            return output.Result;
        }
    }
}
