/*
 * Unit-tests Path.GetActionEnergy and HasAction on cells built in code instead of loaded from a
 * scene. The assembly attribute makes xUnit run the test classes one at a time.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PathTests
{
    /// <summary>
    /// Builds a bare cell with a type and an optional action. The default is NONE.
    /// </summary>
    static CircuitCell Cell(CellType type, MechController.Actions action = MechController.Actions.NONE)
    {
        CircuitCell cell = new GameObject(type.ToString()).AddComponent<CircuitCell>();
        cell.m_type = type;
        cell.m_actionType = action;
        return cell;
    }

    [Fact]
    public void EnergyIsSplitPerDistinctActionTypeAndNoneWithoutAnAction()
    {
        // Two energy cells with no action give 0. Adding two MOVE_LEFT cells gives 2/1 = 2, since
        // a repeated action counts once. Adding SHOOT and a third energy cell gives 3/2 = 1.5.
        var path = new Path();
        path.AddCell(Cell(CellType.ENERGY));
        path.AddCell(Cell(CellType.ENERGY));
        Assert.Equal(0f, path.GetActionEnergy());

        path.AddCell(Cell(CellType.LEFT, MechController.Actions.MOVE_LEFT));
        path.AddCell(Cell(CellType.LEFT, MechController.Actions.MOVE_LEFT));
        Assert.Equal(2f, path.GetActionEnergy());

        path.AddCell(Cell(CellType.GUN, MechController.Actions.SHOOT));
        path.AddCell(Cell(CellType.ENERGY));
        Assert.Equal(1.5f, path.GetActionEnergy());
        Assert.True(path.HasAction(MechController.Actions.SHOOT));
        Assert.False(path.HasAction(MechController.Actions.JUMP));
    }
}
