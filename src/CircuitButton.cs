/*
 * Shows the state of a circuit button by choosing the matching looping animation each frame. In
 * Awake it registers itself with its assigned plug, so the plug can later find it. Other code sets
 * the state through SetState.
 */
using UnityEngine;

public class CircuitButton : MonoBehaviour
{
    public ButtonType m_type;
    public CircuitPlug m_plug;

    private CircuitState m_state;

    private SpriteRenderer m_renderer;
    private SpriteAnimator m_animator;

    private bool inited = false;

	// Use this for initialization
    void Awake()
    {
        // The inited flag keeps Init from running twice.
        if (!inited)
            Init();
    }

    void Init()
    {
        m_renderer = GetComponent<SpriteRenderer>();
        m_animator = GetComponent<SpriteAnimator>();

        // m_plug must be assigned in the inspector, or this registration throws.
        m_plug.SetButton(this);

        m_state = CircuitState.IDLE;

        inited = true;
    }

    public void SetState(CircuitState _state)
    {
        m_state = _state;
    }
    public CircuitState GetState()
    {
        return m_state;
    }

    // Update is called once per frame
    void Update()
    {
        // Any state not listed here, such as REPAIRING, makes no Play call this frame.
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
        }
    }
}
