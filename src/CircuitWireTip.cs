/*
 * One end of a CircuitWire, which can be dragged or plugged in. Its kinematic rigidbody is either
 * moved directly by SetPosition or snapped onto a CircuitPlug by PlugInto, which also registers
 * the tip with that plug. UnPlug clears the link but remembers the plug, so RestoreLastPlug can
 * reconnect it. Initialisation runs from Start or from the wire's SetWire, whichever comes first.
 */
using UnityEngine;

public class CircuitWireTip : MonoBehaviour
{
    private CircuitWire m_wire;
    private CircuitPlug m_pluggedInto;
    private CircuitPlug m_lastPluggedInto;
    private Rigidbody2D m_rigidBody;
    private HingeJoint2D m_hingeJoint;
    private SpriteRenderer m_renderer;
    private bool inited = false;

    // Use this for initialization
    void Start()
    {
        if (!inited)
        {
            Init();
        }
    }

    void Init()
    {
        m_rigidBody = GetComponent<Rigidbody2D>();
        // Kinematic with no gravity, so the tip stays where it is placed and the rope segments
        // hang from it instead of dragging it.
        m_rigidBody.gravityScale = 0;
        m_rigidBody.isKinematic = true;

        m_hingeJoint = GetComponent<HingeJoint2D>();
        m_renderer = GetComponent<SpriteRenderer>();
        SetLayer(-2);
        transform.localScale = new Vector3(0.1f, 0.1f);

        inited = true;
    }

    public void SetWire(CircuitWire _wire)
    {
        if (!inited)
        {
            Init();
        }

        m_wire = _wire;
    }

    public CircuitWire GetWire()
    {
        return m_wire;
    }

    public CircuitWireTip GetOtherTip()
    {
        // This assumes the tip sits in slot 0 or 1 of its wire: any tip other than slot 0 gets
        // slot 0 back.
        return (m_wire.m_tips[0] == this) ? m_wire.m_tips[1] : m_wire.m_tips[0];
    }

    public CircuitPlug GetPluggedInto()
    {
        return m_pluggedInto;
    }

    public void SetLayer(int _order)
    {
        m_renderer.sortingOrder = _order;
    }

	// Update is called once per frame
	void Update ()
    {
	}

    public bool IsTouching(Vector2 _pos)
    {
        // This is a square test, not a circle: the point must be within 0.4 on both axes, so a tip
        // at (0,0) touches (0.3,0.39) but not (0.4,0).
        float touchRadius = 0.4f;
        Vector2 v = (Vector2)transform.position - _pos;
        if (Mathf.Abs(v.x) < touchRadius && Mathf.Abs(v.y) < touchRadius)
        {
            return true;
        }
        return false;
    }

    public void SetPosition(Vector2 _pos)
    {
        // The rigidbody is only fetched in Init, so a move requested before initialisation is
        // ignored.
        if (m_rigidBody)
        {
            m_rigidBody.MovePosition(_pos);
        }
    }

    public void PlugInto(CircuitPlug _plug)
    {
        m_pluggedInto = _plug;
        m_lastPluggedInto = _plug;
        if (m_rigidBody)
        {
            m_rigidBody.MovePosition(m_pluggedInto.transform.position);
        }
        // The plug is told about the tip after the tip records it, so both sides refer to each
        // other.
        _plug.SetTip(this);
    }

    public void UnPlug()
    {
        if (m_pluggedInto)
        {
            // Only a real plug is recorded as the last one, so unplugging twice keeps the earlier
            // plug available to RestoreLastPlug.
            m_lastPluggedInto = m_pluggedInto;
            m_pluggedInto.ClearTip();
        }
        m_pluggedInto = null;
    }

    public void RestoreLastPlug()
    {
        if (m_lastPluggedInto)
        {
            PlugInto(m_lastPluggedInto);
        }
    }

    public CircuitPlug GetLastPlug()
    {
        return m_lastPluggedInto;
    }
}
