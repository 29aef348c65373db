using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in engine's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of ../shared/JOBS.md, then the rules they rest on. Each loads a small map
/// through play's scene loader, from an empty scene, and types keys as a user would.</summary>
public class JobTests
{
    // The first row of a map lies at y 14, the top of level 2 where the game starts, so screen
    // line i shows map row i while the camera is on level 2; line 10 is the status line.
    static void Load(params string[] rows) => Play.Load(14, rows);

    /// <summary>
    /// Each level letter costs 68 frames (8 held, 60 released) at 0.02 s, so "dd" advances 2.72 s
    /// of engine time. Screen ends in '\n', so the last array element is always empty.
    /// </summary>
    static string[] Keys(string keys)
    {
        Play.Type(keys);
        return Play.Screen().Split('\n');
    }

    [Fact]
    public void MenuStartsTheGameGoesBackAndQuits()
    {
        Play.Start();
        // Menu buttons print in the dictionary's insertion order, start then quit.
        Assert.Equal("MainMenu\nButtons: start, quit\n", Play.Screen());
        // Row 0 is the built-in map's level-2 top wall, the one holding the '2' tile at y 14. So
        // the start button's scene load was built within the two frames Type runs after a button
        // press.
        Assert.Equal("#########2########", Keys("start")[0]);
        // LoadScene only records the name. The Frame call builds the Complete scene, whose buttons
        // are menu and quit, before "menu" is typed.
        SceneManager.LoadScene("Complete");
        Engine.Frame();
        Assert.Equal("MainMenu", Keys("menu")[0]);
        Play.Type("quit");
        // Quit is set through the Application.quitting event, which Play subscribes to in its
        // static constructor.
        Assert.True(Play.Quit);
    }

    [Fact]
    public void WalkStepsOneCellOntoTriggersAndFacesTheLastKeyEvenWhenBlocked()
    {
        Load("######",
             "#P.Nj#",
             "######");
        // The player is drawn over whatever occupies its cell, so after "dd" the trigger tile N at
        // column 3 shows as P. "wd" then faces the wall and the solid monster, and neither moves
        // the player.
        Assert.Equal("#..Pj#", Keys("dd")[1]);
        Assert.Equal("#..Pj#", Keys("wd")[1]);
        Assert.Equal("#..P.#", Keys("e")[1]);
        // The first e closes the recruit text, as the interact test shows, and only then does a
        // step back to column 2, uncovering N.
        Assert.Equal("#.PN.#", Keys("ea")[1]);
    }

    [Fact]
    public void SlideGoesOnOverIceToTheFirstOtherCellOrStopsBeforeASolid()
    {
        Load("########",
             "#PIII.##",
             "##III.##",
             "########");
        Assert.Equal("#.IIIP##", Keys("d")[1]);
        // s moves down to column 5 of row 2. a then slides over the three ice cells and stops on
        // the last one, column 2, because column 1 is a wall.
        Assert.Equal("##PII.##", Keys("sa")[2]);
    }

    [Fact]
    public void InteractShowsTheTextAndBlocksMovingAndRestartingUntilClosed()
    {
        Load("#####",
             "#P.B#",
             "#####");
        Assert.Equal("Level 2  Party: [ ]", Keys("we")[10]);
        Assert.Equal("Level 2  Party: [ ]  Text: A tall barrier blocks the way.", Keys("de")[10]);
        // While the textbox is open, neither a nor r moves the player off column 2.
        Assert.Equal("#.PB#", Keys("ar")[1]);
        Assert.Equal("Level 2  Party: [ ]", Keys("e")[10]);
        Assert.Equal("#P.B#", Keys("r")[1]);
    }

    [Fact]
    public void RecruitTakesTheMonsterIntoTheFreeSlotUntilThePartyIsFull()
    {
        Load("#####",
             "#jPb#",
             "#####");
        string[] screen = Keys("ae");
        Assert.Equal("#.Pb#", screen[1]);
        Assert.Equal("Level 2  Party: [Jump]  Text: The Jump monster joined your party!", screen[10]);
        screen = Keys("ede");
        Assert.Equal("#.Pb#", screen[1]);
        Assert.Equal("Level 2  Party: [Jump]  Text: Your party is full.", screen[10]);
    }

    [Fact]
    public void SelectMarksTheSlotAndTogglesButIgnoresEmptyAndLockedSlots()
    {
        Load("####",
             "#jP#",
             "####");
        Assert.Equal("Level 2  Party: [ ]", Keys("1")[10]);
        Assert.Equal("Level 2  Party: [Jump*]", Keys("aee1")[10]);
        Assert.Equal("Level 2  Party: [Jump*]", Keys("2")[10]);
        Assert.Equal("Level 2  Party: [Jump]", Keys("1")[10]);
    }

    [Fact]
    public void DropPutsTheSelectedMonsterDownWhereItIsAllowed()
    {
        Load("######",
             "#jPNI#",
             "######");
        Assert.Equal("Level 2  Party: [Jump]", Keys("aeeq")[10]);
        Assert.Equal("Level 2  Party: [Jump*]  Text: You can't drop that here", Keys("1dq")[10]);
        Assert.Equal("Level 2  Party: [Jump*]  Text: You can't drop that here", Keys("edq")[10]);
        Assert.Equal("Level 2  Party: [ ]", Keys("eaaq")[10]);
        Assert.Equal("#.jPI#", Keys("d")[1]);
    }

    [Fact]
    public void RestartGoesBackToTheLastCheckpointWithPartyLevelAndCamera()
    {
        Play.Load(16,
            "#.....#",
            "#.....#",
            "##2####",
            "#bPO..#",
            "#######");
        Assert.Equal("Level 3  Party: [PushBoulder*]", Keys("aee1ww")[10]);
        string[] screen = Keys("ssdeeq");
        Assert.Equal("#.P.O.#", screen[1]);
        Assert.Equal("Level 2  Party: [ ]", screen[10]);
        screen = Keys("r");
        Assert.Equal("#.P...#", screen[9]);
        Assert.Equal("Level 3  Party: [PushBoulder*]", screen[10]);
        screen = Keys("s");
        Assert.Equal("#..O..#", screen[1]);
        Assert.Equal("Level 2  Party: [PushBoulder*]", screen[10]);
    }

    [Fact]
    public void BarrierIsJumpedWithJumpSelectedElseShowsTheHintOrTheFailure()
    {
        Load("#######",
             "#jP.B.#",
             "#######");
        Assert.Equal("Level 2  Party: [ ]  Text: A tall barrier blocks the way.", Keys("de")[10]);
        Assert.Equal("Level 2  Party: [Jump]  Text: Looks like a monster in your party can jump over this!", Keys("eaaeede")[10]);
        string[] screen = Keys("e1e");
        Assert.Equal("#...BP#", screen[1]);
        Assert.Equal("Level 2  Party: [Jump*]  Text: You jumped over the barrier!", screen[10]);
    }

    [Fact]
    public void BoulderIsPushedOverSpikesAndSlidesOnIce()
    {
        Load("#########",
             "#bPOXII.#",
             "##X######",
             "#########");
        Assert.Equal("Level 2  Party: [ ]  Text: Sharp spikes block the way.", Keys("se")[10]);
        Assert.Equal("#.P.OII.#", Keys("eaee1de")[1]);
        // The pushed boulder crosses the spikes, which now draw as their flattened sprite x, and
        // ends past the ice at column 7.
        Assert.Equal("#..PxIIO#", Keys("ede")[1]);
        Assert.Equal("Level 2  Party: [PushBoulder*]", Keys("ee")[10]);
        Assert.Equal("#...PIIO#", Keys("d")[1]);
    }

    [Fact]
    public void BoulderIsStoppedByWallsAndNonPlacableTiles()
    {
        Load("######",
             "#bPON#",
             "#..O##",
             "######");
        Assert.Equal("#.PON#", Keys("aee1de")[1]);
        Assert.Equal("#.PO##", Keys("esde")[2]);
    }

    [Fact]
    public void DoorOpensWithDoorSelectedElseShowsTheHint()
    {
        Load("#######",
             "#dP.D.#",
             "#######");
        Assert.Equal("Level 2  Party: [Door]  Text: Looks like a monster in your party can open this!", Keys("aeede")[10]);
        Assert.Equal("#..P..#", Keys("e1e")[1]);
        Assert.Equal("#....P#", Keys("edd")[1]);
    }

    [Fact]
    public void MeltTurnsTheIceInFrontIntoWater()
    {
        Load("######",
             "#mP.I#",
             "######");
        Assert.Equal("#..PW#", Keys("aee1de")[1]);
    }

    [Fact]
    public void FreezeTurnsAllJoinedWaterIntoIceThatCanBeSlidOver()
    {
        Load("########",
             "#fPWW..#",
             "####W###",
             "########");
        string[] screen = Keys("aee1de");
        Assert.Equal("#.PII..#", screen[1]);
        Assert.Equal("####I###", screen[2]);
        Assert.Equal("#..IIP.#", Keys("ed")[1]);
    }

    [Fact]
    public void LevelEndsMoveBetweenLevelsAddASlotAndCompleteTheGame()
    {
        Play.Load(18, "#.#", "#4#", "#.#", "#3#", "#.#", "#2#", "#P#", "###");
        Assert.Equal("Level 3  Party: [ ]", Keys("ww")[10]);
        Assert.Equal("Level 2  Party: [ ]", Keys("s")[10]);
        // Level numbers come from the camera: a camera at y 30 gives RoundToInt(3) + 1 = 4. The
        // second slot appears as one more bracket.
        Assert.Equal("Level 4  Party: [ ] [ ]  Text: Party slot added!", Keys("www")[10]);
        Play.Type("eww");
        Assert.Equal("Complete", Play.Scene);
    }
}
