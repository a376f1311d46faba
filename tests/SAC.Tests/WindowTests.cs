using System.Diagnostics;
using System.Threading;
using Xunit;

/// <summary>
/// The executor window, run as a user would: the real program under the test run's X display,
/// keys and clicks sent with xdotool.
/// </summary>
public class WindowTests
{
    static string X(string args)
    {
        var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true });
        var output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output.Trim();
    }

    // Chooses the only script of a library holding it and waits for its window.
    static Process Open(string script)
    {
        var p = Sac.Start(Files.Folder("lib/Win/main.sac", script));
        p.StandardInput.WriteLine("0");
        p.StandardOutput.ReadToEndAsync();
        p.StandardError.ReadToEndAsync();
        for (int i = 0; i < 100 && X("search --name \"SAC: lib\"") == ""; i++) Thread.Sleep(200);
        Assert.Equal(@"SAC: lib\Win\main.sac", X("search --name \"SAC: lib\" getwindowname"));
        return p;
    }

    // The pointer is read while the script sleeps: when the last client leaves, Xvfb resets.
    static void Ends(Process p, string pointer)
    {
        Thread.Sleep(700);
        Assert.StartsWith(pointer, X("getmouselocation"));
        Assert.True(p.WaitForExit(20000));
        Assert.Equal(0, p.ExitCode);
    }

    [Fact]
    public void PauseKeyRunsTheScriptToItsEnd()
    {
        var p = Open("Output \"moving\"\nMousePos 123 45\nSleep 1500\n");
        X("mousemove --sync 1 1");
        Thread.Sleep(1000);
        Assert.False(p.HasExited);
        Assert.Equal("x:1 y:1", X("getmouselocation").Substring(0, 7));
        X("key grave");
        Ends(p, "x:123 y:45 ");
    }

    [Fact]
    public void SuspPausesUntilThePauseKeys()
    {
        var p = Open("Output \"a\"\nSusp\nMousePos 50 60\nSleep 1500\n");
        X("mousemove --sync 1 1");
        X("key grave");
        Thread.Sleep(2000);
        Assert.False(p.HasExited);
        Assert.StartsWith("x:1 y:1 ", X("getmouselocation"));
        X("key grave");
        Ends(p, "x:50 y:60 ");
    }

    [Fact]
    public void SetKeyRecordsANewPauseKey()
    {
        var p = Open("MousePos 70 80\nSleep 1500\n");
        var w = X("search --name \"SAC: lib\"");
        X("mousemove --window " + w + " 620 21 click 1");
        Thread.Sleep(500);
        X("keydown q");
        Thread.Sleep(300);
        X("keyup q");
        Thread.Sleep(500);
        X("key grave");
        Thread.Sleep(1500);
        Assert.False(p.HasExited);
        X("key q");
        Ends(p, "x:70 y:80 ");
    }

}
