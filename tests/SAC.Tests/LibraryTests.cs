/*
 * Runs the real program through Sac.Browse on a temporary library and reads what it prints.
 * Folders holding main.sac (Chess, Tools) are listed as scripts. Other folders (Games, Cards) are
 * listed as libraries, and Cards, holding only notes.txt, lists nothing.
 */
using Xunit;

public class LibraryTests
{
    static string Library() => Files.Folder(
        "lib/Games/Chess/main.sac", "Output \"chess\"\n",
        "lib/Games/Cards/notes.txt", "",
        "lib/Tools/main.sac", "Output \"tools\"\n");

    /// <summary>
    /// Splitting on the text gives one piece more than it has matches.
    /// </summary>
    static int Count(string output, string text) => output.Split(new[] { text }, System.StringSplitOptions.None).Length - 1;

    [Fact]
    public void BrowserGoesIntoLibrariesAndBack()
    {
        // The answers go 0 into Games, 0 into Cards, back to Games, -1 to lib, then GAMES by name
        // in other letter case. That makes lib shown twice and Games three times.
        var output = Sac.Browse(Library(), "0", "0", "back", "-1", "GAMES").Replace("\r", "");
        Assert.Contains("Library: lib\nLibraries:\n0: Games\nScripts:\n1: Tools\nNumber or name: ", output);
        Assert.Contains("Library: Games\nParent library: lib\nLibraries:\n0: Cards\nScripts:\n1: Chess\n-1: back\n", output);
        Assert.Contains("Library: Cards\nParent library: Games\n-1: back\n", output);
        Assert.Equal(2, Count(output, "Library: lib\n"));
        Assert.Equal(3, Count(output, "Library: Games\n"));
    }

    [Fact]
    public void WrongNumberAndUnknownAnswerAskAgain()
    {
        var output = Sac.Browse(Library(), "99", "xyz");
        Assert.Contains("There is no entry 99", output);
        Assert.Contains("Unknown answer: xyz", output);
        // Prompted first, then again after each of the two bad answers.
        Assert.Equal(3, Count(output, "Number or name:"));
    }

    [Fact]
    public void RootHasNoParentEntry()
    {
        var output = Sac.Browse(Library(), "-1", "back");
        Assert.DoesNotContain("-1: back", output);
        Assert.Contains("There is no entry -1", output);
        Assert.Contains("Unknown answer: back", output);
    }
}
