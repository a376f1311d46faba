/*
 * Checks that Script.Save writes a "!PreComp=" file and that loading it gives a Script whose
 * Output, Susp and end match the source text exactly. Each save goes to a separate empty folder,
 * so the saved file alone must carry every referenced file. The last tests write such files byte
 * by byte with bad tags and expect the Script constructor to throw a specific exception.
 */
using System;
using System.IO;
using System.Linq;
using ExprParser;
using StmParser;
using Xunit;

public class PreCompileTests
{
    [Fact]
    public void SavedScriptLoadsAndRunsTheSame()
    {
        // m is "ababab" (s*x), then 9, 8, 2, 4, 65, 3, "el", "a", "5.5" (3*2-1/2), then 2, joined
        // as "ababab9824653ela5.52". Str(x*x/3)+null gives "3". No key is held, so k1+k2+k3+k4 is
        // 0.
        var main = string.Join("\n", new[] {
            "Sleep 1", "d=1", "Sleep d", "Output \"const\"", "x=3", "s=\"ab\"", "Output s+Str(x)",
            "MousePos 10 20", "MousePos x x", "GetMousePos mx my", "Output Str(mx)+\",\"+Str(my)",
            "GetKey 65 k1", "GetKey x+62 k2", "GetKeyTrigger 20 k3", "GetKeyTrigger x+17 k4", "Output Str(k1+k2+k3+k4)",
            "Random r", "JumpIf r < 1 \"#a\" \"#b\"", "#a", "Call \"#f\"", "Output \"back\"",
            "CallIf x = 3 \"#f\" \"#g\"", "CallIf x > 3 \"#f\" \"#g\"",
            "m=s*x+Str(x^2)+Str(2^x)+Str(Length(s))+Str(Num(\"4\"))+Str(Ord(\"A\"))+Str(DeflyNum(x))+CutStr(\"hello\",1,2)+s[0..0]+Str(x*2-1/2)+Str(x-1)",
            "Output m", "Output Str(x*x/3)+null", "Jump \"#l\"+Str(x)", "#l3", "Susp", "Output \"end\"", "Jump \"#b\"",
            "#f", "Output \"f\"", "Return", "#g", "Output \"g\"", "Return", "#b", "" });
        var text = new Script(Path.Combine(Files.Folder("main.sac", main), "main.sac"));
        var saved = Path.Combine(Files.Folder(), "main.sac");
        text.Save(File.Create(saved));

        // The saved form is marked by this prefix rather than by its name.
        Assert.StartsWith("!PreComp=", File.ReadAllText(saved));
        var expected = new[] { "const", "ab3", "3,3", "0", "f", "back", "f", "g", "ababab9824653ela5.52", "3", "<susp>", "end", "<end>" };
        Assert.Equal(expected, Files.Run(text));
        Assert.Equal(expected, Files.Run(new Script(saved)));
    }

    /// <summary>
    /// The first case jumps into the loop and never returns; the second calls it twice with Return
    /// appended, so i carries over from 3 to 4.
    /// </summary>
    [Theory]
    [InlineData("i=0\nOutput \"start\"\nJump \"parts\\u.sac#loop\"\n", "", "start", "i=1", "i=2", "i=3", "out", "<end>")]
    [InlineData("i=0\nCall \"parts\\u.sac#loop\"\nOutput \"back i=\"+Str(i)\nCall \"parts\\u.sac#loop\"\nOutput \"again i=\"+Str(i)\n", "Return\n",
        "i=1", "i=2", "i=3", "out", "back i=3", "i=4", "out", "again i=4", "<end>")]
    public void ScriptOfTwoFilesLoadsAndRunsTheSame(string main, string end, params string[] expected)
    {
        // The reference is written with a backslash while the file lies under parts/u.sac; the
        // test expects it to be found that way.
        var folder = Files.Folder("main.sac", "!FRef=parts\\u.sac\n" + main,
            "parts/u.sac", "#loop\ni=i+1\nOutput \"i=\"+Str(i)\nJumpIf i < 3 \"#loop\" \"#out\"\n#out\nOutput \"out\"\n" + end);
        var text = new Script(Path.Combine(folder, "main.sac"));
        var saved = Path.Combine(Files.Folder(), "main.sac");
        text.Save(File.Create(saved));

        Assert.Equal(expected, Files.Run(text));
        Assert.Equal(expected, Files.Run(new Script(saved)));
    }

    [Fact]
    public void ScriptReachingIntoParentFoldersLoadsAndRunsTheSame()
    {
        // References climb two folders up from a/c and must still resolve after saving into an
        // unrelated folder.
        var folder = Files.Folder("a/c/main.sac", "!FRef=..\\..\\b\\c\\u.sac,..\\..\\o.sac\nCall \"..\\..\\b\\c\\u.sac#f\"\nCall \"..\\..\\o.sac#g\"\n",
            "b/c/u.sac", "#f\nOutput \"f\"\nReturn\n", "o.sac", "#g\nOutput \"g\"\nReturn\n");
        var text = new Script(Path.Combine(folder, "a", "c", "main.sac"));
        var saved = Path.Combine(Files.Folder(), "main.sac");
        text.Save(File.Create(saved));

        Assert.Equal(new[] { "f", "g", "<end>" }, Files.Run(text));
        Assert.Equal(new[] { "f", "g", "<end>" }, Files.Run(new Script(saved)));
    }

    [Fact]
    public void LoadedDeflyNumStillRejectsText()
    {
        // Random gives a value below 1, so r < 2 holds and v becomes the text "t". DeflyNum must
        // then throw, both from the text and after loading.
        var text = new Script(Path.Combine(Files.Folder("main.sac",
            "Random r\nJumpIf r < 2 \"#a\" \"#b\"\n#a\nv=\"t\"\nJump \"#c\"\n#b\nv=1\n#c\nOutput Str(DeflyNum(v))\n"), "main.sac"));
        var saved = Path.Combine(Files.Folder(), "main.sac");
        text.Save(File.Create(saved));

        Assert.IsType<ExpectedNumValueException>(Record.Exception(() => Files.Run(text)));
        Assert.IsType<ExpectedNumValueException>(Record.Exception(() => Files.Run(new Script(saved))));
    }

    // One block holding one statement whose bytes are given in hex.
    static Exception LoadError(string statement, string next = "FFFFFFFF")
    {
        var path = Path.Combine(Files.Folder(), "main.sac");
        using (var bw = new BinaryWriter(File.Create(path)))
        {
            // A char array is written without a length prefix; the strings below get one from
            // BinaryWriter.
            bw.Write("!PreComp=".ToCharArray());
            bw.Write("main.sac");
            bw.Write(1);
            bw.Write(1);
            bw.Write("main.sac");
            bw.Write(1);
            bw.Write("");
            bw.Write(false);
            bw.Write(1);
            // Two hex digits per byte, written raw directly after the header; the bytes of next
            // follow them.
            for (int i = 0; i < statement.Length; i += 2) bw.Write(Convert.ToByte(statement.Substring(i, 2), 16));
            for (int i = 0; i < next.Length; i += 2) bw.Write(Convert.ToByte(next.Substring(i, 2), 16));
        }
        // Only the Script constructor runs, so any error comes from loading, not from running.
        return Record.Exception(() => new Script(path));
    }

    [Theory]
    [InlineData("09", typeof(InvalidStmTException))]
    [InlineData("010909", typeof(InvalidOperTException))]
    [InlineData("020102", typeof(InvalidDrctTException))]
    [InlineData("010601" + "09", typeof(InvalidInpTException))]
    [InlineData("010401" + "09", typeof(InvalidBlRefTException))]
    [InlineData("010401" + "0105000000", typeof(InvalidStmBlIdException))]
    [InlineData("010402" + "000000000000000000000000" + "0103" + "09", typeof(InvalidComprTException))]
    [InlineData("00" + "0178" + "000000000000000000000000" + "0909", typeof(InvalidExprTException))]
    [InlineData("00" + "0178" + "000000000000000000000000" + "0509", typeof(InvalidFuncTException))]
    public void BadTagRaisesItsLoadError(string statement, Type error)
    {
        Assert.IsType(error, LoadError(statement));
    }

    [Fact]
    public void BadNextBlockRaisesItsLoadError()
    {
        Assert.IsType<InvalidStmBlIdException>(LoadError("010501", "07000000"));
    }
}
