/*
 * Drives one cell on the circuit board: its state, its animation, the electric effect shown while
 * it is damaged, and its timed repair. Init registers the cell with each of its plugs and finds
 * the parent CircuitController, whose console and path refresh the repair uses. Update plays the
 * animation for the state that other code sets through SetState. After StartRepair, Update counts
 * the repair time and reports progress on the console and the loading ring. When the repair
 * finishes, the cell goes back to IDLE and asks the board to recompute all paths and states.
 */
using UnityEngine;

public class CircuitCell : MonoBehaviour
{
    public CircuitPlug[] m_plugs;

    // so we remember what this cell is
    public CellType m_type;
    /// <summary>
    /// Path counts this action only when m_type is not ENERGY.
    /// </summary>
    public MechController.Actions m_actionType;

    public ParticleSystem Electricuted;
    public LoadingRing repairProgress;

    private CircuitController m_circuitBoard;

    private CircuitState m_state;
    private CircuitState m_prevState;

    private SpriteRenderer m_renderer;
    private SpriteAnimator m_animator;

    private MeshRenderer m_label;
    /// <summary>
    /// 1 means the ring is full. It shrinks toward 0 as the repair advances.
    /// </summary>
    private float repairProgressValue = 1.0f;
    /// <summary>
    /// Counts only during REPAIRING and is reset both when a repair starts and when it ends.
    /// </summary>
    private float m_repairTimer;
    /// <summary>
    /// Keeps running in every state; it only drives the blinking of the "R" label.
    /// </summary>
    private float m_timer;

    private bool inited = false;

    // Use this for initialization
    void Start()
    {
        if (!inited)
            Init();
    }

    void Init()
    {
        m_renderer = GetComponent<SpriteRenderer>();
        m_animator = GetComponent<SpriteAnimator>();

        m_circuitBoard = GetComponentInParent<CircuitController>();

        // Used to display "R" above cell when it's reinitializing
        m_label = GetComponentInChildren<MeshRenderer>();
        if (m_label)
        {
            TextMesh tm = GetComponentInChildren<TextMesh>();
            if (tm)
            {
                tm.text = "R";
                tm.fontSize = 25;
            }

            m_label.enabled = false;
        }

        // Every plug must be assigned, because each one gets a reference back to this cell.
        for (int i = 0; i < m_plugs.Length; i++)
        {
            m_plugs[i].SetCell(this);
        }

        m_repairTimer = 0.0f;
        m_timer = 0.0f;

        m_state = CircuitState.IDLE;
        m_prevState = m_state;

        inited = true;

        Electricuted.gameObject.SetActive(false);
        repairProgress.SetProgressBar(1.0f);
    }

    public CircuitPlug GetPlug(int _i)
    {
        return m_plugs[_i];
    }

    public void SetState(CircuitState _state)
    {
        m_state = _state;
    }
    public CircuitState GetState()
    {
        return m_state;
    }

    /// <summary>
    /// Tests whether a point lies inside a square of half-width 1 around the cell's center, on both
    /// axes. The test is strict, so a point exactly 1 away on either axis is outside.
    /// </summary>
    public bool IsTouching(Vector2 _pos)
    {
        float length = 1.0f;

        Vector2 diff = (Vector2)transform.position - _pos;
        if (Mathf.Abs(diff.x) < length && Mathf.Abs(diff.y) < length)
        {
            return true;
        }

        return false;
    }

    public void StartRepair()
    {
        m_state = CircuitState.REPAIRING;
        m_repairTimer = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
        m_timer += TimeScaleManager.getInstance().GetDeltaTime();

        // The electric effect is switched off only on the frame the cell leaves DAMAGED; while
        // damaged, it is switched on again each frame below.
        if (m_prevState == CircuitState.DAMAGED)
        {
            if (m_state != CircuitState.DAMAGED)
            {
                Electricuted.gameObject.SetActive(false);
            }
        }

        if (m_state == CircuitState.REPAIRING)
        {
            if (m_label)
            {
                float blink = 0.4f;
                // With a 0.4 period the label is hidden for the first 0.2 of each cycle. For
                // example, m_timer = 0.5 gives 0.1, so it is hidden; m_timer = 0.7 gives 0.3, so
                // it is shown.
                if (m_timer % blink < (blink * 0.5f))
                {
                    m_label.enabled = false;
                }
                else
                {
                    m_label.enabled = true;
                }
            }

            // The repair pauses with the game, although the blink timer above does not check for a
            // pause.
            if (!TimeScaleManager.getInstance().GetIsPaused())
                m_repairTimer += TimeScaleManager.getInstance().GetDeltaTime();

            // If the repair time were 4, then 1 second repaired would give 25, shown as "25%"
            // after the cast to int.
            float percentRepaired = (100.0f * m_repairTimer) / Tuning.CIRCUIT_REPAIR_TIME;
            m_circuitBoard.m_console.SetCurrentMessage("Reinitializing [" + m_type + "] system " + (int)percentRepaired + "%");

            if (m_repairTimer >= Tuning.CIRCUIT_REPAIR_TIME)
            {
                m_state = CircuitState.IDLE;
                m_repairTimer = 0.0f;

                m_circuitBoard.m_console.SubmitMessage("[" + m_type + "] system reinitialized!");
                m_circuitBoard.m_console.SetCurrentMessage(string.Empty);

                // The state just set to IDLE can change again right away, because the board
                // recalculates every path and state.
                m_circuitBoard.RefreshAllPaths();
                m_circuitBoard.RefreshAllStates();
                repairProgress.SetProgressBar(1.0f);

                if (m_label)
                {
                    m_label.enabled = false;
                }
            }

            // This uses the percent from before the reset, so at completion it is 100 or more and
            // the value is 0 or less; the check below then turns it back into a full ring.
            repairProgressValue = 1.0f - (percentRepaired / 100.0f);
            if (repairProgressValue <= 0.0f)
            {
                repairProgressValue = 1.0f;
            }
            repairProgress.SetProgressBar(repairProgressValue);
        }

        if (m_state == CircuitState.IDLE)
        {
            m_animator.Play("idle", true);
        }
        else if (m_state == CircuitState.CONNECTED)
        {
            m_animator.Play("connected", true);
        }
        else if (m_state == CircuitState.ACTIVE)
        {
            m_animator.Play("glow", true);
        }
        else if (m_state == CircuitState.DAMAGED)
        {
            m_animator.Play("damaged", true);
            Electricuted.gameObject.SetActive(true);
        }

        // Saving the state is what lets the next frame see the move out of DAMAGED.
        m_prevState = m_state;
    }
}
