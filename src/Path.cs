/*
 * Gathers the button, cells and wires that form one circuit path, and from them works out the
 * path's state and how its energy is split among actions. The arrays are allocated once with fixed
 * sizes, and Clear empties them so the Path can be reused. Add calls past the limits are ignored.
 * RefreshStates then applies one common state to every member that was collected.
 */
using UnityEngine;

public class Path
{
    private CircuitButton m_button;
    private ButtonType m_buttonType;

    /// <summary>
    /// Indexed by MechController.Actions, sized by its TOTAL, so the actions' values must run from
    /// 0 to TOTAL - 1.
    /// </summary>
    private int[] m_actionCounts; // how many different action cells do we have?
    /// <summary>
    /// Counts ENERGY cells, which are never added to m_actionCounts.
    /// </summary>
    private int m_energyCount;
    /// <summary>
    /// Static and public, so changing it affects only Paths constructed after the change.
    /// </summary>
    public static int MAX_CELLS = 10;
    private CircuitCell[] m_cells;
    private int m_numCells;

    public static int MAX_WIRES = 10;
    private CircuitWire[] m_wires;
    private int m_numWires;

    public Path()
    {
        m_button = null;
        m_buttonType = ButtonType.NONE;

        m_actionCounts = new int[(int)MechController.Actions.TOTAL];
        m_energyCount = 0;

        m_cells = new CircuitCell[MAX_CELLS];
        m_numCells = 0;
        m_wires = new CircuitWire[MAX_WIRES];
        m_numWires = 0;

        // The arrays must exist before Clear runs, because it writes into every slot.
        Clear();
    }

    public void Clear()
    {
        m_button = null;
        m_buttonType = ButtonType.NONE;

        for (int i = 0; i < (int)MechController.Actions.TOTAL; i++)
        {
            m_actionCounts[i] = 0;
        }
        m_energyCount = 0;

        for (int i = 0; i < MAX_CELLS; i++)
        {
            m_cells[i] = null;
        }
        m_numCells = 0;

        for (int i = 0; i < MAX_WIRES; i++)
        {
            m_wires[i] = null;
        }
        m_numWires = 0;
    }

    public void AddButton(CircuitButton _button)
    {
        // Only the first button is kept while its type is not NONE. A button whose m_type is NONE
        // leaves the slot open for a later one.
        if (m_buttonType == ButtonType.NONE)
        {
            m_buttonType = _button.m_type;
            m_button = _button;
        }
    }

    public void AddCell(CircuitCell _cell)
    {
        // Cells beyond MAX_CELLS are dropped and not counted in either tally.
        if (m_numCells >= MAX_CELLS)
            return;

        if (_cell.m_type == CellType.ENERGY)
        {
            m_energyCount++;
        }
        else
        {
            m_actionCounts[(int)_cell.m_actionType]++;
        }

        m_cells[m_numCells] = _cell;
        m_numCells++;
    }

    public void AddWire(CircuitWire _wire)
    {
        if (m_numWires >= MAX_WIRES)
            return;

        m_wires[m_numWires] = _wire;
        m_numWires++;
    }

    /// <summary>
    /// Counts distinct actions, not cells: two cells with the same action count once.
    /// </summary>
    public int NumActions()
    {
        int count = 0;

        for (int i = 0; i < (int)MechController.Actions.TOTAL; i++)
        {
            if (m_actionCounts[i] > 0)
                count++;
        }

        return count;
    }

    public int TotalEnergy()
    {
        return m_energyCount;
    }

    public bool HasAction(MechController.Actions _action)
    {
        return (m_actionCounts[(int)_action] > 0);
    }

    public float GetActionEnergy()
    {
        float energy = 0.0f;
        if (NumActions() > 0)
        {
            // equally split energy among actions
            energy = (float)TotalEnergy() / (float)NumActions();
        }

        return energy;
    }

    public void RefreshStates(bool _isPressed)
    {
        // default to idle
        CircuitState newState = CircuitState.IDLE;

        // if we have energy leading to the button then that powers the wires/cells to blue (connected)
        if (m_energyCount > 0)
        {
            newState = CircuitState.CONNECTED;
        }

        // if we've got energy and the plug is in, everything turns green
        if (m_energyCount > 0 && _isPressed)
        {
            newState = CircuitState.ACTIVE;
        }

        // A path may have no button, and then only its cells and wires are updated.
        if (m_button)
        {
            m_button.SetState(newState);
        }

        for (int i = 0; i < m_numCells; i++)
        {
            m_cells[i].SetState(newState);
        }

        for (int i = 0; i < m_numWires; i++)
        {
            m_wires[i].SetState(newState);
        }
    }

    public string ActionString()
    {
        string str = string.Empty;

        if (m_button)
        {
            str += m_button.m_type.ToString() + ": ";
        }
        
        float actionEnergy = GetActionEnergy();
        for (int i = 0; i < (int)MechController.Actions.TOTAL; i++)
        {
            if (m_actionCounts[i] > 0)
            {
                // Produces entries such as "Ax1.5, ". The string always ends with a trailing ", "
                // whenever at least one action is present.
                str += ((MechController.Actions)i).ToString() + "x" + actionEnergy + ", ";
            }
        }

        return str;
    }
}
