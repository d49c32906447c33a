/*
 * Tests the circuit board that steers the mech. Each test calls Started, then changes the board by
 * dragging wire tips between plugs, clicking cells or calling board and cell methods directly, and
 * runs the game on with s.Play. It then asserts on which plug each tip sits in, the action levels
 * the board reports, and the mech's position and body animation. It also checks cell light
 * sprites, wire colours and the console text in s.Screen. The local helpers only read state back
 * for those assertions.
 */
using UnityEngine;
using Xunit;
using static Session;

public class CircuitTests
{
    static string Light(string name)
    {
        // TrimEnd strips every trailing '0' and '1', so sprite names such as "glow1" or "idle0"
        // compare as "glow" and "idle", whichever variant is showing.
        return Find<SpriteRenderer>("CircuitBoard/" + name).sprite.name.TrimEnd('0', '1');
    }

    static Color WireColour(int wire)
    {
        return Board.m_wires[wire].GetComponent<LineRenderer>().startColor;
    }

    static Color Html(string html)
    {
        ColorUtility.TryParseHtmlString(html, out Color colour);
        return colour;
    }

    [Fact]
    public void DraggingATipPlugsItInSwapsItOrPutsItBackAndThePathsFollow()
    {
        var s = Started();
        CircuitWireTip tip = Board.m_wires[10].m_tips[0];
        CircuitPlug energy5 = Cell("Energy5").m_plugs[0];
        Assert.Same(energy5, tip.GetPluggedInto());

        // The drop point (100, -5) is far from any plug, so the tip must stay on Energy5 and sit
        // exactly on that plug's position, compared in x and y only.
        s.Drag(energy5.transform.position, new Vector2(100f, -5f));
        Assert.Same(energy5, tip.GetPluggedInto());
        Assert.Equal((Vector2)energy5.transform.position, (Vector2)tip.transform.position);

        // Moving the tip to a free plug must also release the plug it left.
        s.Drag(energy5.transform.position, Plug("Energy3", 0));
        Assert.Same(Cell("Energy3").m_plugs[0], tip.GetPluggedInto());
        Assert.True(energy5.IsFree());
        Assert.Equal(2f, Board.GetActionLevel(MechController.Actions.MOVE_LEFT));
        s.Play("30 left");
        Assert.InRange(Mech.position.x, -4.6f, -4f);
        Assert.Equal("glow", Light("ButtonLeft"));
        Assert.Equal("glow", Light("Energy4"));
        Assert.Equal("connected", Light("Right"));
        Assert.Equal("idle", Light("Grenade"));
        Assert.Equal(Html("#dcac91"), WireColour(10));
        Assert.Equal(Html("#c25a21"), WireColour(2));
        Assert.Equal(Html("#227182"), WireColour(8));

        // Onto a taken plug: the tip there goes to the plug this tip came from
        CircuitWireTip other = Board.m_wires[3].m_tips[1];
        s.Drag(Plug("Energy3", 0), Plug("Energy2", 1));
        Assert.Same(Cell("Energy2").m_plugs[1], tip.GetPluggedInto());
        Assert.Same(Cell("Energy3").m_plugs[0], other.GetPluggedInto());
        Assert.Equal(0.5f, Board.GetActionLevel(MechController.Actions.MOVE_RIGHT));
        // Both directions now hang on each button's path, and holding both cancels out
        float x = Mech.position.x;
        // Before this play both MOVE_LEFT and MOVE_RIGHT hang on the rewired paths, so holding
        // right must not move the mech.
        s.Play("30 right");
        // The third argument is a count of decimal places, so the x position must match its old
        // value after rounding to two places.
        Assert.Equal(x, Mech.position.x, 2);
    }

    [Fact]
    public void HalfAnEnergyWalksSlowerStillAnimatesAndALaterStunEnds()
    {
        var s = Started();
        // Two rewirings leave MOVE_RIGHT and GRENADE at 0.5 each, the half level the test name
        // refers to.
        s.Drag(Plug("Energy11", 0), Plug("Energy2", 0));
        s.Drag(Plug("Energy10", 1), Plug("Grenade", 0));
        Assert.Equal(0.5f, Board.GetActionLevel(MechController.Actions.MOVE_RIGHT));
        Assert.Equal(0.5f, Board.GetActionLevel(MechController.Actions.GRENADE));
        s.Play("60 right");
        Assert.InRange(Mech.position.x, 4.2f, 4.6f);
        Assert.Equal("Walk", Body);

        // The hit stuns the mech, and 180 steps of play later the body animation must be back to
        // Idle.
        Mech.GetComponent<MechController>().OnHitByAttack(Vector2.zero);
        s.Play("180");
        Assert.Equal("Idle", Body);
    }

    [Fact]
    public void ClickingADamagedCellRepairsItAndItsPathWorksAgain()
    {
        // The seed fixes which cell the hit damages; with 11 it is Energy1, as asserted below.
        var s = Started(seed: 11);
        Mech.GetComponent<MechController>().OnHitByAttack(Vector2.zero);
        // Assert.Single fails unless exactly one cell is DAMAGED after the hit.
        CircuitCell cell = Assert.Single(Board.m_cells, c => c.GetState() == CircuitState.DAMAGED);
        Assert.Equal("Energy1", cell.name);
        Assert.Contains("WARNING: [ENERGY] system has been disabled!", s.Screen);
        // SHOOT reads 0 while Energy1 is damaged and 1 once it is repaired, so Energy1 lies on
        // SHOOT's path.
        Assert.Equal(0f, Board.GetActionLevel(MechController.Actions.SHOOT));

        // An undamaged cell off every path starts no repair
        s.Click(Cell("Energy8").transform.position);
        Assert.Equal(CircuitState.IDLE, Cell("Energy8").GetState());
        Assert.DoesNotContain("Reinitializing", s.Screen);

        s.Click(cell.transform.position);
        s.Play("118");
        Assert.Equal(CircuitState.REPAIRING, cell.GetState());
        Assert.Matches(@">> Reinitializing \[ENERGY\] system (39|40)%", s.Screen);
        var block = new MaterialPropertyBlock();
        cell.repairProgress.GetComponent<Renderer>().GetPropertyBlock(block);
        // Compared at one decimal place, so the alpha must round to 0.6 partway through the
        // repair.
        Assert.Equal(0.6f, block.GetColor("_Cutoff").a, 1);

        // After this second play (118 steps, then 181) the repair has finished, the console shows
        // an empty prompt after the completion line, and SHOOT is back at full level.
        s.Play("181");
        Assert.Contains("[ENERGY] system reinitialized!\n>> \n", s.Screen);
        Assert.Equal(1f, Board.GetActionLevel(MechController.Actions.SHOOT));
        Assert.Equal("connected", Light("Energy1"));
    }

    [Fact]
    public void DamageSkipsDamagedCellsAndStopsWhenAllAre()
    {
        var s = Started();
        // Every cell but Shield is damaged first, so the random pick can only land on Shield.
        foreach (CircuitCell cell in Board.m_cells)
        {
            if (cell.name != "Shield")
            {
                cell.SetState(CircuitState.DAMAGED);
            }
        }
        Board.DamageRandomCell();
        Assert.Equal(CircuitState.DAMAGED, Cell("Shield").GetState());
        Assert.Contains("WARNING: [SHIELD] system has been disabled!\n>> ", s.Screen);
        Board.DamageRandomCell();
        // A second warning would show as "disabled!" followed directly by another WARNING line;
        // with every cell damaged, the call must write none.
        Assert.DoesNotContain("disabled!\nWARNING", s.Screen);
    }

    [Fact]
    public void TheConsoleKeepsItsLastSixLines()
    {
        var s = Started();
        Console console = Find<Console>("CircuitBoard/Console");
        for (int i = 1; i <= 7; i++)
        {
            console.SubmitMessage("line " + i);
        }
        console.SetCurrentMessage("typing");
        Assert.Contains("line 2\nline 3\nline 4\nline 5\nline 6\nline 7\n>> typing\n", s.Screen);
    }
}
