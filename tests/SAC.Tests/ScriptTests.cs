using System.Collections.Generic;
using Xunit;

public class ScriptTests
{
    [Fact]
    public void CountingLoopOutputsEachPassAndEnds()
    {
        var lines = Files.Run("i=0\n#loop\ni=i+1\nOutput \"n\"+Str(i)\nJumpIf i < 3 \"#loop\" \"#end\"\n#end\nOutput \"done\"\n");
        Assert.Equal(new[] { "n1", "n2", "n3", "done", "<end>" }, lines);
    }
}
