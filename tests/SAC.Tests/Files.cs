using System;
using System.Collections.Generic;
using System.IO;
using StmParser;

/// <summary>
/// Writes script files into a fresh temporary folder and runs them as the window joins a script:
/// Output lines, Susp and the end are recorded.
/// </summary>
static class Files
{
    public static string Folder(params string[] nameAndText)
    {
        var dir = Path.Combine(Path.GetTempPath(), "sac_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        for (int i = 0; i < nameAndText.Length; i += 2)
        {
            var path = Path.Combine(dir, nameAndText[i]);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, nameAndText[i + 1]);
        }
        return dir;
    }

    public static List<string> Run(Script s)
    {
        var lines = new List<string>();
        s.Output += lines.Add;
        s.susp_called += () => lines.Add("<susp>");
        s.stoped += () => lines.Add("<end>");
        s.Execute();
        return lines;
    }

    public static List<string> Run(string main, params string[] more)
    {
        var files = new List<string> { "main.sac", main };
        files.AddRange(more);
        return Run(new Script(Path.Combine(Folder(files.ToArray()), "main.sac")));
    }
}
