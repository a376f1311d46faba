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

    // Held a while: the window looks at the keys from time to time, not at each event.
    static void Press(string key)
    {
        X("keydown " + key);
        Thread.Sleep(300);
        X("keyup " + key);
    }

    // The pointer is read while the script sleeps: when the last client leaves, Xvfb resets.
    static void Ends(Process p, string pointer)
    {
        try
        {
            var at = X("getmouselocation");
            for (int i = 0; i < 200 && !at.StartsWith(pointer); i++, at = X("getmouselocation")) Thread.Sleep(50);
            Assert.StartsWith(pointer, at);
            Assert.True(p.WaitForExit(20000));
            Assert.Equal(0, p.ExitCode);
        }
        finally
        {
            if (!p.HasExited) p.Kill();
        }
    }

    [Fact]
    public void PauseKeyRunsTheScriptUntilHalt()
    {
        var p = Open("Output \"moving\"\nMousePos 123 45\nSleep 1500\nHalt\nSleep 100000\n");
        X("mousemove --sync 1 1");
        Thread.Sleep(1000);
        Assert.False(p.HasExited);
        Assert.Equal("x:1 y:1", X("getmouselocation").Substring(0, 7));
        Press("grave");
        Ends(p, "x:123 y:45 ");
    }

    [Fact]
    public void SuspPausesUntilThePauseKeys()
    {
        var p = Open("Output \"a\"\nSusp\nMousePos 50 60\nSleep 1500\n");
        X("mousemove --sync 1 1");
        Press("grave");
        Thread.Sleep(2000);
        Assert.False(p.HasExited);
        Assert.StartsWith("x:1 y:1 ", X("getmouselocation"));
        Press("grave");
        Ends(p, "x:50 y:60 ");
    }

    [Fact]
    public void SetKeyRecordsANewPauseKey()
    {
        var p = Open("MousePos 70 80\nSleep 1500\n");
        var w = X("search --name \"SAC: lib\"");
        X("mousemove --window " + w + " 620 21 click 1");
        Thread.Sleep(500);
        Press("q");
        Thread.Sleep(500);
        Press("grave");
        Thread.Sleep(1500);
        Assert.False(p.HasExited);
        Press("q");
        Ends(p, "x:70 y:80 ");
    }

    [Fact]
    public void ScriptStatementsActOnTheDisplay()
    {
        // The stand-in's own display connection keeps Xvfb from resetting when xdotool leaves.
        Files.Run("MousePos 1 1\n");
        X("keydown a key Caps_Lock");
        try
        {
            var lines = Files.Run("MousePos 33 44\nGetMousePos x y\nGetKey 65 k\nGetKeyTrigger 20 t\nGetKey 66 n\nOutput Str(x)+\",\"+Str(y)+\" \"+Str(k)+Str(t)+Str(n)\n");
            Assert.Equal("33,44 110", lines[0]);
        }
        finally
        {
            X("keyup a key Caps_Lock");
        }
    }
}
