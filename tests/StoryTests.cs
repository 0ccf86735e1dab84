using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The scene tests share the stand-in's engine, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs a story through the start's scene, Main and the real components, reads the
/// stand-in's screen once it is still, and clicks its buttons by caption.
/// </summary>
public class StoryTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory().FullName;
    string screen;

    public StoryTests()
    {
        // Application.systemLanguage reads LANG, so this makes it report English whatever the
        // machine is set to.
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        // Keeps the persistent folder out of the user's profile, since its getter creates it.
        Application.persistentDataPath = Path.Combine(dir, "data");
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    string Start()
    {
        // The engine's lists are static, so without Reset they would still hold the previous
        // test's objects and coroutines.
        Engine.Reset();
        Scene.Build();
        // Click matches captions against this kept screen.
        return screen = Engine.Still();
    }

    /// <summary>Starts the story as tsn_en, with no newline at its end, beside the shipped pictures.</summary>
    string Play(string story)
    {
        // Resources.Load looks under dataPath, so the written story replaces the shipped one.
        Application.dataPath = dir;
        Write("Resources/0_SRC/tsn_en.txt", story);
        // Copies the shipped pictures with their paths under Resources kept, so that Load finds
        // them and reads their sizes from the PNG headers.
        foreach (string png in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "*.png", SearchOption.AllDirectories))
            Write(Path.GetRelativePath(AppContext.BaseDirectory, png), null, png);
        return Start();
    }

    void Write(string path, string text, string copyOf = null)
    {
        path = Path.Combine(dir, path);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        if (copyOf != null)
            File.Copy(copyOf, path);
        else
            File.WriteAllText(path, text);
    }

    string Click(string caption)
    {
        // A button line reads "button N: caption", optionally followed by " [sprite]". The escaped
        // caption matches literally, and an empty caption picks the first button drawn with no
        // caption, such as WaitTouch's full-screen one.
        Match m = Regex.Match(screen, "^button (\\d+): " + Regex.Escape(caption) + "( \\[.*)?$", RegexOptions.Multiline);
        Assert.True(m.Success, "no button '" + caption + "' on the screen:\n" + screen);
        // The number is clicked on the next frame, and Still then runs until the screen settles
        // again.
        Engine.Click(int.Parse(m.Groups[1].Value));
        return screen = Engine.Still();
    }

    string[] Slots()
    {
        return File.ReadAllLines(Path.Combine(dir, "savegame.txt"));
    }

    [Fact]
    public void TheShippedStoryStartsWithItsFirstText()
    {
        // Plays the shipped Resources beside the test binary rather than a written story.
        Application.dataPath = AppContext.BaseDirectory;
        Start();
        Assert.Contains("image forest", screen);
        Assert.Contains("image alice", screen);
        Assert.Contains("text #000000: Alice", screen);
        Assert.Contains("Good morning! I am Alice", screen);
    }

    [Fact]
    public void TextComesInPagesOfMaxLinesMovedOnByTheScreen()
    {
        // The test expects three lines to fill a page, so "four" waits for a click on the
        // captionless button.
        Play("one @r two @r three @r four");
        Assert.Contains("one\n    two\n    three", screen);
        Assert.DoesNotContain("four", screen);
        Click("");
        Assert.Contains("text #000000: four", screen);
    }

    [Fact]
    public void FastForwardRunsThroughTheTextsUpToAMenu()
    {
        Play("First. { } Second. { START \"Stop\" MENU }");
        // Scene.Build named the fast-forward texture ffTexture, and an image button shows its
        // texture's name as its caption.
        Click("ffTexture");
        Assert.Contains("button 1: Stop", screen);
    }

    [Fact]
    public void DotPrefixesTheNextTextAndPrintShowsItsOwn()
    {
        Play("{ 3 . } apples. { \"Hello there\" PRINT }");
        Assert.Contains("text #000000: 3 apples.", screen);
        Click("");
        Assert.Contains("text #000000: Hello there", screen);
    }

    [Fact]
    public void BackgroundCharacterNameAndColourShowAndTheCharacterHides()
    {
        Play("{ lake SETBKG 100 0 alice SETCHAR \"Bob\" SETNAME #FF8000 SETCOLOR } Hi. { HIDECHAR } Bye.");
        Assert.Contains("image lake at 0,0 1280x800", screen);
        Assert.Contains("image alice at 266,80 360x720", screen);
        Assert.Contains("text #FF8000: Hi.", screen);
        Assert.Contains("text #FF8000: Bob", screen);
        Click("");
        Assert.Contains("Bye.", screen);
        Assert.DoesNotContain("image alice", screen);
    }

    [Fact]
    public void MenuListsTheLastOptionFirstAndCaseActsOnTheChoice()
    {
        Play("{ START \"B\" \"A\" MENU CASE 0 OF \"picked A\" PRINT ENDOF 1 OF \"picked B\" PRINT ENDOF ENDCASE }");
        // B is pushed first but listed second, and choosing it gives 1, so the choice counts from
        // 0 in the listed order.
        Assert.StartsWith("button 1: A\nbutton 2: B", screen);
        Click("B");
        Assert.Contains("text #000000: picked B", screen);
    }

    [Fact]
    public void AutomenuGoesToTheLabelOfTheChoice()
    {
        Play("{ START left \"Left\" right \"Right\" AUTOMENU AUTOGOTO } { right: } Went right. { left: } Went left.");
        Click("Left");
        Assert.Contains("text #000000: Went left.", screen);
    }

    [Fact]
    public void GotoJumpsToALabel()
    {
        Play("{ there GOTO } Skipped. { there: } Arrived.");
        Assert.Contains("text #000000: Arrived.", screen);
    }

    [Fact]
    public void CheckpointSaveLoadAndGotoLastCheckpointUseSavegameTxt()
    {
        // Four slots to start with. Slot 2 holds hall, so "2 LOAD" jumps there and "Not loaded."
        // is never shown.
        Write("savegame.txt", "@START\n@START\nhall\n@START\n");
        Play("{ : POPUPMENU START \"Continue\" MENU ; room: CP 1 SAVE } In the room. { 2 LOAD } Not loaded. { hall: } In the hall. { GOTOLASTCP } Not back.");
        // Expects "1 SAVE" to write room into slot 1 and CP to write it into slot 3, leaving slots
        // 0 and 2 as written.
        Assert.Equal(new[] { "@START", "room", "hall", "room" }, Slots()[..4]);
        Click("");
        Assert.Contains("text #000000: In the hall.", screen);
        // The wallet's menu, after a load that the story ran, goes back to the text it left.
        Click("walletTexture");
        Click("Continue");
        Assert.Contains("text #000000: In the hall.", screen);
        Click("");
        Assert.Contains("text #000000: In the room.", screen);
    }

    [Fact]
    public void FadeOutLeavesTheScreenBlackUntilFadeIn()
    {
        Play("{ 10 FADEOUT } Dark. { 10 FADEIN } Light.");
        // After the fade out the overlay is still drawn at full alpha, so no percentage follows
        // the line.
        Assert.Contains("image black at 0,0 1280x800", screen);
        Click("");
        Assert.DoesNotContain("image black", screen);
        Assert.Contains("Light.", screen);
    }

    [Fact]
    public void WaitTouchWaitsForATouchOnTheScreen()
    {
        Play("{ WAITTOUCH \"Touched\" PRINT }");
        // Components draw in the order Scene.Build adds them, so WaitTouch's captionless button
        // comes before the background.
        Assert.Equal("button 1: \nimage bg at 0,0 1280x800", screen);
        Click("");
        Assert.Contains("text #000000: Touched", screen);
    }

    [Fact]
    public void SetMenuGivesTheMenuButtonsTheirSprite()
    {
        Play("{ 0 0_BG/lake 0_BG/forest SETMENU START \"A\" MENU }");
        // The bracketed name is the button style's normal background, which Engine.Button appends.
        Assert.Contains("button 1: A [forest]", screen);
    }

    [Fact]
    public void ShowLinksAndHideLinks()
    {
        Play("{ SHOWLINKS } Links. { HIDELINKS } No links.");
        // Buttons drawn earlier take numbers 1 to 3, so the links are numbered 4 to 6.
        Assert.Contains("button 4: twitter\nbutton 5: facebook\nbutton 6: web", screen);
        Click("");
        Assert.DoesNotContain("twitter", screen);
    }

    [Fact]
    public void WrapByLetterBreaksAWordThatIsLongerThanALine()
    {
        Play("{ WRAPBYLETTER } " + new string('x', 100));
        // The test expects 93 letters to a line, so 100 x's wrap into 93 and then 7 on an indented
        // line.
        Assert.Matches("text #000000: +x{93}\n    x{7} $", screen);
    }

    [Fact]
    public void TheWalletButtonRunsPopupmenu()
    {
        Play("{ : POPUPMENU START \"Quit\" \"Save\" \"Continue\" MENU CASE 1 OF 1 SAVE ENDOF 2 OF QUITGAME ENDOF ENDCASE ; here: CP } Text.");
        Click("walletTexture");
        Click("Save");
        // Save is the second listed option, so CASE gets 1 and slot 1 receives the label "here".
        Assert.Equal("here", Slots()[1]);
        Assert.Contains("text #000000: Text.", screen);
        Click("walletTexture");
        Click("Quit");
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void SetLangRestartsInTheChosenStory()
    {
        // Written before Play, so SETLANG finds the Spanish story when the game restarts.
        Write("Resources/0_SRC/tsn_es.txt", "Hola.\n");
        Play("{ tsn_es SETLANG } English.");
        Click("");
        Assert.Contains("text #000000: Hola.", screen);
        Assert.Equal("tsn_es", File.ReadAllText(Path.Combine(dir, "lang.txt")));
    }

    [Fact]
    public void ClearAllClearsThePendingTextTheCharacterAndTheName()
    {
        Play("{ 100 0 alice SETCHAR \"Bob\" SETNAME 5 . CLEARALL } Cleared.");
        Assert.Contains("text #000000: Cleared.", screen);
        Assert.DoesNotContain("alice", screen);
        Assert.DoesNotContain("Bob", screen);
    }

    [Fact]
    public void GotoAddrFromPopupmenuGoesBackToAChunkWithoutTheName()
    {
        Play("{ : POPUPMENU START \"Back\" MENU CASE 0 OF 1 GOTOADDR ENDOF ENDCASE ; } First. { \"Ann\" SETNAME } Second.");
        Click("");
        Assert.Contains("text #000000: Ann", screen);
        Click("walletTexture");
        Click("Back");
        Assert.Contains("text #000000: First.", screen);
        Assert.DoesNotContain("Ann", screen);
    }

    [Fact]
    public void QuitGameEndsTheProgram()
    {
        Play("{ QUITGAME }");
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void AStoryThatEndsOnACodeLineSimplyEnds()
    {
        Play("{ end: \"The end\" PRINT }");
        Click("");
        // Once the story has ended, only the background is drawn.
        Assert.Equal("image bg at 0,0 1280x800", screen);
    }
}
