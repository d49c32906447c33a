using UnityEngine;

public class CircuitController : MonoBehaviour
{

    public CircuitButton[] m_buttons; //left right fire jump
    public CircuitCell[] m_cells;
    public CircuitWire[] m_wires;
    public Console m_console;

    public Camera m_camera;

    private CircuitWireTip m_selectedTip;
    private CircuitCell m_repairingCell;
    private float m_repairingTimer;
    /// <summary>
    /// Indexed by (int)CircuitButton.m_type, so the button type values must run 0 to 3 in this
    /// left, right, fire, jump order.
    /// </summary>
    private Path[] m_paths; //left right fire jump
    private float[] m_inputTimers; //left right fire jump
    private bool inited;
    private bool initedWires;
    /// <summary>
    /// This field hides the inherited Behaviour.enabled, so SetEnabled only skips the work in
    /// Update and leaves the component running.
    /// </summary>
    private bool enabled = true;


    private void Awake()
    {
        // Guards against Init running twice.
        if (!inited)
        {
            Init();
        }
    }

    void Init()
    {
        m_paths = new Path[4];
        for (int i = 0; i < 4; i++)
        {
            m_paths[i] = new Path();
        }
        m_inputTimers = new float[4];
        ClearInputs();

        inited = true;
    }

    void InitWires()
    {
        //All the wires from buttons into reactor
        DebugConnect(0, "ButtonLeft", 0, "Left", 0);
        DebugConnect(1, "Left", 1, "Energy3", 1);

        DebugConnect(2, "ButtonRight", 0, "Right", 0);
        DebugConnect(3, "Right", 1, "Energy2", 1);

        DebugConnect(4, "ButtonB", 0, "Gun", 0);
        DebugConnect(5, "Gun", 1, "Energy1", 0);

        DebugConnect(6, "ButtonA", 0, "Jump", 0);
        DebugConnect(7, "Jump", 1, "Energy0", 0);

        //Connecting up reactor from bottom to top
        DebugConnect(8, "Energy7", 0, "Energy6", 1);
        DebugConnect(9, "Energy11", 0, "Energy10", 1);

        DebugConnect(10, "Energy5", 0, "Energy4", 1);
        DebugConnect(11, "Energy9", 0, "Energy8", 1);

        RefreshAllPaths();
    }

    void DebugConnect(
        int _wire,
        string _cellA, int _plugA,
        string _cellB, int _plugB)
    {
        //Get the plugs by name
        CircuitPlug a = FindPlug(_cellA, _plugA);
        CircuitPlug b = FindPlug(_cellB, _plugB);
        
        //Plug them in 
        m_wires[_wire].m_tips[0].PlugInto(a);
        m_wires[_wire].m_tips[1].PlugInto(b);
    }

    /// <summary>
    /// Buttons are searched first, and _plug is ignored for them. Returns null when no name
    /// matches.
    /// </summary>
    CircuitPlug FindPlug(string _name, int _plug=0)
    {
        //Check each of the button
        for (int i = 0; i < m_buttons.Length; i++)
        {
            if(m_buttons[i].name == _name)
            {
                return m_buttons[i].m_plug;
            }
        }

        for (int i = 0; i < m_cells.Length; i++)
        {
            if (m_cells[i].name == _name)
            {
                return m_cells[i].m_plugs[_plug];
            }
        }

        return null;
    }

    public void ClearInputs()
    {
        for (int i = 0; i < m_inputTimers.Length; i++)
        {
            m_inputTimers[i] = 0;
        }
    }

    public void SetEnabled(bool _enabled)
    {
        enabled = _enabled;
    }

    public bool GetEnabled()
    {
        return enabled;
    }

    // Update is called once per frame
    void Update()
    {
        // Wires are connected on the first Update, even while disabled, so they are wired before
        // anything reads the paths.
        if (!initedWires)
        {
            InitWires();
            initedWires = true;
        }

        if (!enabled)
        {
            return;
        }

        ProcessWires();

        ProcessRepairs();

        ProcessInput();

        // Runs last so the lights show this frame's wiring, repairs and held inputs.
        RefreshAllStates();
    }

    public Vector2 WorldPos(Vector2 _mousePos)
    {
        return m_camera.ScreenToWorldPoint(_mousePos);
    }

    public void ProcessWires()
    {
        Vector2 pos = Input.mousePosition;
        pos = WorldPos(pos);

        //Dropped the tip of a wire
        if(!Input.GetMouseButton(0) && m_selectedTip)
        {
            //Try to find a plug to go into
            CircuitPlug plug = FindPlug(false);
            if(plug != null)
            {
                //Is the plug free?
                if (!plug.IsFree())
                {
                    //Get the wire tip that's already in there
                    CircuitWireTip other = plug.GetPluggedInTip();
                    //Get the plug our tip was in last
                    CircuitPlug otherPlug = m_selectedTip.GetLastPlug();
                    //Remove them both
                    other.UnPlug();
                    //Replace them
                    other.PlugInto(otherPlug);
                }

                //Plug it in
                m_selectedTip.PlugInto(plug);
            }
            else
            {
                //Plug it back in
                m_selectedTip.RestoreLastPlug();
            }
            m_selectedTip.SetLayer(-2);
            m_selectedTip = null;

            RefreshAllPaths();
        }

        //Picked up a wire
        if (Input.GetMouseButtonDown(0) && m_selectedTip == null)
        {
            //Try to find 
            m_selectedTip = FindWireTip();
            if (m_selectedTip != null)
            {
                // Unplugging on pickup breaks the circuit at once, so a held wire carries no
                // energy.
                m_selectedTip.UnPlug();
                m_selectedTip.SetLayer(2);
                RefreshAllPaths();
            }
        }

        if (Input.GetMouseButton(0) && m_selectedTip)
        {
            m_selectedTip.SetPosition(pos);
        }
    }

    public void ProcessRepairs()
    {
        if (Input.GetMouseButtonDown(0))
        {
            CircuitCell cell = FindDamagedCell();
            if (cell)
            {
                cell.StartRepair();
            }
        }
    }

    public void ProcessInput()
    {
        float delta = Time.deltaTime;

        // Axis values inside ±0.2 count as neither left nor right.
        bool left = Input.GetAxis("Horizontal") < -0.2f;
        bool right = Input.GetAxis("Horizontal") > 0.2f;
        bool jump = Input.GetButton("Fire1");
        bool fire = Input.GetButton("Fire2");

        // Each timer holds how long its input has been held and resets to 0 on release. Only > 0
        // is read as pressed.
        if(left) { m_inputTimers[0] += delta; } else { m_inputTimers[0] = 0; }
        if(right) { m_inputTimers[1] += delta; } else { m_inputTimers[1] = 0; }
        // Fire1 fills the jump slot 3 and Fire2 the fire slot 2, keeping the left, right, fire,
        // jump order.
        if(jump) { m_inputTimers[3] += delta; } else { m_inputTimers[3] = 0; }
        if(fire) {m_inputTimers[2] += delta;} else { m_inputTimers[2] = 0; }
    }

    public CircuitWireTip FindWireTip()
    {
        Vector2 pos = Input.mousePosition;
        pos = WorldPos(pos);

        for (int i = 0; i < m_wires.Length; i++)
        {
            for (int j = 0; j < m_wires[i].m_tips.Length; j++)
            {
                CircuitWireTip tip = m_wires[i].m_tips[j];
                if (tip.IsTouching(pos))
                {
                    return tip;
                }
            }
        }
        return null;
    }

    public CircuitPlug FindPlug(bool _mustBeFree = true)
    {
        Vector2 pos = Input.mousePosition;
        pos = WorldPos(pos);

        for (int i = 0; i < m_buttons.Length; i++)
        {
            CircuitPlug plug = m_buttons[i].m_plug;
            if(plug.IsFree() || !_mustBeFree)
            {
                if (plug.IsTouching(pos))
                {
                    return plug;
                }
            }
        }

        for (int i = 0; i < m_cells.Length; i++)
        {
            for (int j = 0; j < m_cells[i].m_plugs.Length; j++)
            {
                CircuitPlug plug = m_cells[i].m_plugs[j];
                if (plug.IsFree() || !_mustBeFree)
                {
                    if (plug.IsTouching(pos))
                    {
                        return plug;
                    }
                }
            }
        }

        return null;
    }

    public CircuitCell FindDamagedCell()
    {
        Vector2 pos = Input.mousePosition;
        pos = WorldPos(pos);

        for (int i = 0; i < m_cells.Length; i++)
        {
            if(m_cells[i].GetState() == CircuitState.DAMAGED &&
               m_cells[i].IsTouching(pos))
            {
                return m_cells[i];
            }
        }

        return null;
    }

    void ClearPaths()
    {
        for (int i = 0; i < 4; i++)
        {
            m_paths[i].Clear();
        }
    }

    void FindPath(CircuitButton _button)
    {
        //Get the path that the button is in
        Path path = m_paths[(int)_button.m_type];
        //Clear it
        path.Clear();
        //Add the button
        path.AddButton(_button);

        //Get the tip that's into it
        CircuitWireTip tip = _button.m_plug.GetPluggedInTip();
        //Check at most 100 cells
        for (int i = 0; i < 100; i++)
        {
            //If there isn't a tip in these plugs, end path
            if (tip == null)
            {
                break;
            }

            //Add this wire to the path
            path.AddWire(tip.GetWire());
           
            //Get the tips other end
            tip = tip.GetOtherTip();
            //Find where the other end is plugged in to
            CircuitPlug plug = tip.GetPluggedInto();
            //Not plugged into anything, end path
            if (plug == null || plug.GetCell() == null)
            {
                break;
            }
            CircuitCell cell = plug.GetCell();
            
            //Don't add damaged cells
            if (cell.GetState() == CircuitState.DAMAGED)
            {
                break;
            }

            //Don't add repairing cells
            if (cell.GetState() == CircuitState.REPAIRING)
            {
                break;
            }

            //Add this cell to the path
            path.AddCell(cell);

            //Get the plug to find the next wire
            CircuitPlug nextPlug = cell.GetPlug(0) == plug ? cell.GetPlug(1) : cell.GetPlug(0);
            tip = nextPlug.GetPluggedInTip();
        }
    }

    public void RefreshAllPaths()
    {
        //Makes each action of path, reads the circuit
        for (int i = 0; i < m_buttons.Length; i++)
        {
            FindPath(m_buttons[i]);
        }
    }

    private void ClearAllStates()
    {
        //Set everything to default if has not been damaged
        for (int i = 0; i < m_buttons.Length; i++)
        {
            if (m_buttons[i].GetState() != CircuitState.DAMAGED)
            {
                m_buttons[i].SetState(CircuitState.IDLE);
            }
        }

        for (int i = 0; i < m_cells.Length; i++)
        {
            if (m_cells[i].GetState() != CircuitState.DAMAGED &&
                m_cells[i].GetState() != CircuitState.REPAIRING)
            {
                m_cells[i].SetState(CircuitState.IDLE);
            }
        }

        for (int i = 0; i < m_wires.Length; i++)
        {
            if (m_wires[i].GetState() != CircuitState.DAMAGED)
            {
                m_wires[i].SetState(CircuitState.IDLE);
            }
        }
    }

    public void RefreshAllStates()
    {
        ClearAllStates();

        //4 paths, left right fire jump
        for (int i = 0; i < 4; i++)
        {
            bool pressed = m_inputTimers[i] > 0;
            //Sets each action to true/false, read from the plugged in action
            m_paths[i].RefreshStates(pressed);
        }
    }

    public void DamageRandomCell()
    {
        //Only damage cells not buttons
        int cellCount = m_cells.Length;

        int damageIndex = UnityEngine.Random.Range(0, cellCount);
        //Cells index
        int cellIndex = 0;

        // Counts only undamaged cells and wraps with i % cellCount, so cellIndex can pass the
        // undamaged count and go round again. With 4 cells, cell 1 damaged and damageIndex 2, the
        // damaged cell is skipped and cell 3 is hit. If every cell is damaged, nothing changes
        // after 100 steps. An empty m_cells makes the modulo divide by zero.
        for (int i = 0; i < 100; i++)
        {
            //dont go out of bounds if one already broken
            int j = i % cellCount;

            if (m_cells[j].GetState() != CircuitState.DAMAGED)
            {
                //Damage a cell that'sn ot damaged
                if(cellIndex == damageIndex)
                {
                    m_cells[j].SetState(CircuitState.DAMAGED);
                    // Paths must be rebuilt before states, so the damaged cell cuts its path this
                    // same frame.
                    RefreshAllPaths();
                    RefreshAllStates();
                    //Send message to console
                    m_console.SubmitMessage(
                        "WARNING: [" + m_cells[j].m_type.ToString() + 
                        "] system has been disabled!");

                    break;
                }
                cellIndex++;
            }
        }
    }

    /// <summary>
    /// Needs all three: the input held, its path containing the action, and energy on that path.
    /// </summary>
    public bool IsActionPressed(MechController.Actions _action)
    {
        for (int i = 0; i < 4; i++)
        {
            //Not pressed, dont care
            if(m_inputTimers[i] <= 0)
            {
                continue;
            }

            //Does this path have it
            if (m_paths[i].HasAction(_action))
            {
                //Has lighting
                if (m_paths[i].GetActionEnergy() > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Ignores whether input is held and returns the first path that holds the action, or 0 when
    /// none does.
    /// </summary>
    public float GetActionLevel(MechController.Actions _action)
    {
        for (int i = 0; i < 4; i++)
        {
            //Does this path have it
            if (m_paths[i].HasAction(_action))
            {
                return m_paths[i].GetActionEnergy();
            }
        }
        return 0;
    }
}
