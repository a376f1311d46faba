/*
 * Each test writes main.sac, plus any extra files, into a fresh folder and runs it through
 * Files.Run. The recorded lines hold every Output, <susp> for Susp and <end> when the run
 * finishes. The tests cover loops, calls and returns, computed targets, files read through FRef,
 * and the errors that bad scripts raise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using StmParser;
using Xunit;

public class ScriptTests
{
    [Fact]
    public void CountingLoopOutputsEachPassAndEnds()
    {
        // i goes 1 to 3; at i=3 the JumpIf takes #end.
        var lines = Files.Run("i=0\n#loop\ni=i+1\nOutput \"n\"+Str(i)\nJumpIf i < 3 \"#loop\" \"#end\"\n#end\nOutput \"done\"\n");
        Assert.Equal(new[] { "n1", "n2", "n3", "done", "<end>" }, lines);
    }

    [Fact]
    public void CallsReturnAfterTheCall()
    {
        // A constant target is joined into the caller; a computed one and CallIf run at run time.
        var lines = Files.Run("Call \"#f\"\nOutput \"a\"\nt=\"#f\"\nCall t\nOutput \"b\"\nx=2\nCallIf x = 2 \"#f\" \"#g\"\nOutput \"c\"\nCallIf x > 5 \"#f\" \"#g\"\nOutput \"d\"\nJump \"#e\"\n#f\nOutput \"f\"\nReturn\n#g\nOutput \"g\"\nReturn\n#e\n");
        // Traced: Call gives f then a; Call t gives f then b; x=2 holds, so f then c; x>5 fails,
        // so g then d; the jump to #e ends the run.
        Assert.Equal(new[] { "f", "a", "f", "b", "f", "c", "g", "d", "<end>" }, lines);
    }

    [Fact]
    public void CallIntoALoopComesBack()
    {
        // The first call loops until i=3 and returns. The second starts at i=4, fails 4<3 at once
        // and prints out a single time.
        var lines = Files.Run("i=0\nCall \"#loop\"\nOutput \"back i=\"+Str(i)\nCall \"#loop\"\nOutput \"again i=\"+Str(i)\nJump \"#end\"\n#loop\ni=i+1\nOutput \"i=\"+Str(i)\nJumpIf i < 3 \"#loop\" \"#out\"\n#out\nOutput \"out\"\nReturn\n#end\n");
        Assert.Equal(new[] { "i=1", "i=2", "i=3", "out", "back i=3", "i=4", "out", "again i=4", "<end>" }, lines);
        // A callee that falls through into a block ending in a jump keeps its way to that block.
        lines = Files.Run("x=1\nCall \"#f\"\nOutput \"back\"\nJump \"#end\"\n#f\nOutput \"f\"\n#g\nOutput \"g\"\nJumpIf x < 2 \"#h\" \"#h\"\n#h\nOutput \"h\"\nReturn\n#end\n");
        Assert.Equal(new[] { "f", "g", "h", "back", "<end>" }, lines);
    }

    [Fact]
    public void ReturnIntoABlockThatOnlyReturns()
    {
        // Recurses with x at 2, 1 and 0. At 0 it calls #z, and each of the three #a levels then
        // reaches its own Return back to the top.
        var lines = Files.Run("x=Num(\"3\")\nCall \"#a\"\nOutput \"back x=\"+Str(x)\nJump \"#end\"\n#a\nx=x-1\nOutput \"a x=\"+Str(x)\nCallIf x > 0 \"#a\" \"#z\"\nReturn\n#z\nOutput \"z\"\nReturn\n#end\n");
        Assert.Equal(new[] { "a x=2", "a x=1", "a x=0", "z", "back x=0", "<end>" }, lines);
    }

    [Fact]
    public void ConstantConditionsPickTheirBranchWhenRead()
    {
        // 1<2 holds, so #a runs; "x"="y" fails, so g runs and returns to back.
        var lines = Files.Run("JumpIf 1 < Num(\"2\") \"#a\" \"#b\"\n#a\nCallIf \"x\" = \"y\" \"#f\" \"#g\"\nOutput \"back\"\nJump \"#end\"\n#b\nOutput \"b\"\n#f\nOutput \"f\"\nReturn\n#g\nOutput \"g\"\nReturn\n#end\n");
        Assert.Equal(new[] { "g", "back", "<end>" }, lines);
    }

    [Fact]
    public void EndlessLoopThroughTwoBlocksRunsEachOnceALap()
    {
        var s = new Script(Path.Combine(Files.Folder("main.sac", "Output \"s\"\n#a\nOutput \"a\"\n#b\nOutput \"b\"\nJump \"#a\"\n"), "main.sac"));
        var lines = new List<string>();
        s.Output += lines.Add;
        // The loop never ends, so it is stepped by hand rather than run.
        var ec = new ExecutingContext(s, s.Blocks[s.read_start_lbl_name + "#"], 10);
        // Three steps are expected to print s and then a, b twice.
        for (int i = 0; i < 3; i++) ec.ExecuteNext();
        Assert.Equal(new[] { "s", "a", "b", "a", "b" }, lines);
    }

    [Fact]
    public void ComputedJumpTargetPicksTheLabel()
    {
        // i=1 leads to #l1, which jumps back; i=2 leads to #l2, and the script ends after two.
        var lines = Files.Run("i=0\n#l0\ni=i+1\nJump \"#l\"+Str(i)\n#l1\nOutput \"one\"\nJump \"#l0\"\n#l2\nOutput \"two\"\n");
        Assert.Equal(new[] { "one", "two", "<end>" }, lines);
    }

    [Fact]
    public void RandomSleepAndSuspRun()
    {
        // r is at least 0 and below 1, so both checks go on to #ok; d*2 sleeps 4.
        var lines = Files.Run("Random r\nJumpIf r < 0 \"#bad\" \"#low\"\n#low\nJumpIf r < 1 \"#ok\" \"#bad\"\n#bad\nOutput \"bad\"\n#ok\nSleep 1\nd=2\nSleep d*2\nSusp\nOutput \"ok\"\n");
        Assert.Equal(new[] { "<susp>", "ok", "<end>" }, lines);
    }

    [Fact]
    public void SecondFileIsReadByFRefAndCalled()
    {
        // The first line of other.sac is never output, because only its label g is called.
        var lines = Files.Run("!FRef=sub\\other.sac\nOutput \"m\"\nCall \"sub\\other.sac#g\"\nOutput \"m2\"\n",
            "sub/other.sac", "Output \"first\"\n#g\nOutput \"in g\"\nReturn\n");
        Assert.Equal(new[] { "m", "in g", "m2", "<end>" }, lines);
    }

    [Fact]
    public void FileReadByAReadFileIsReadToo()
    {
        // b.sac is read through a.sac's own FRef, not through main.sac.
        var lines = Files.Run("!FRef=a.sac\nCall \"a.sac#g\"\nOutput \"back\"\n",
            "a.sac", "!FRef=b.sac\n#g\nOutput \"g\"\nCall \"b.sac#f\"\nReturn\n", "b.sac", "#f\nOutput \"f\"\nReturn\n");
        Assert.Equal(new[] { "g", "f", "back", "<end>" }, lines);
    }

    [Fact]
    public void EmptyBlocksDoNotStopTheChain()
    {
        // Labels with nothing under them fall through to the next block.
        Assert.Equal(new[] { "a", "y", "<end>" }, Files.Run("Output \"a\"\n#x\n#y\nOutput \"y\"\n"));
        // f is printed once only: the run ends at the end of the script inside the call instead of
        // coming back to run #f again.
        Assert.Equal(new[] { "a", "f", "<end>" }, Files.Run("Output \"a\"\nCall \"#f\"\n#f\nOutput \"f\"\n"));
    }

    /// <summary>
    /// A negative Sleep is caught both as a constant and from a variable, and both messages carry
    /// -5. The last script keeps calling itself through a computed target until the depth named
    /// 10000 is passed.
    /// </summary>
    [Theory]
    [InlineData("Foo 1\n", typeof(UndefinedOperNameException), "Foo")]
    [InlineData("!Bar=1\n", typeof(UndefinedDirectiveNameException), "Bar")]
    [InlineData("Sleep\n", typeof(InsufficientOperParamCount), "Sleep")]
    [InlineData("JumpIf 1 <= 2 \"#a\" \"#a\"\n#a\n", typeof(InvalidCompNameException), "<=")]
    [InlineData("#a%b\n", typeof(InvalidLabelCharactersException), "#a%b")]
    [InlineData("!FRef=nope.sac\n", typeof(RefFileNotFound), "nope.sac")]
    [InlineData("Jump \"#nope\"\n", typeof(LabelNotFoundException), "#nope")]
    [InlineData("Sleep 0-5\n", typeof(InvalidSleepLengthException), "-5")]
    [InlineData("x=0-5\nSleep x\n", typeof(InvalidSleepLengthException), "-5")]
    [InlineData("#f\nt=\"#f\"\nCall t\n", typeof(RecursionTooBig), "10000")]
    public void MistakesRaiseTheirOwnError(string main, Type error, string named)
    {
        var e = Record.Exception(() => Files.Run(main));
        Assert.IsType(error, e);
        Assert.Contains(named, e.Message);
    }
}
