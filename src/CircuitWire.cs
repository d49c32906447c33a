/*
 * Builds and draws a flexible wire between two tips. On Awake it tells each tip which wire owns
 * it, places the tips a fixed distance apart and spawns a chain of hinged physics segments running
 * from the first tip to the second. Each segment's hinge links to the segment before it, the first
 * one links to tip 0, and the tips' own hinges close the chain at both ends. Every frame a
 * LineRenderer is redrawn through the segment positions and tip 1, coloured by the state that
 * other code sets through SetState.
 */
using UnityEngine;

public class CircuitWire : MonoBehaviour
{
    /// <summary>
    /// Slots 0 and 1 are used throughout, so at least two tips are required; any further tips only
    /// receive SetWire.
    /// </summary>
    public CircuitWireTip[] m_tips;
    private LineRenderer m_lineRenderer;
    public GameObject m_segmentPrefab;
    private GameObject[] m_segments;
    private HingeJoint2D m_endJoint;
    private HingeJoint2D m_originJoint;
    private CircuitState m_state;
    private bool inited = false;

    /// <summary>
    /// The tips start WIRE_LENGTH apart, so with 2.0 each one sits 1 unit to either side of the
    /// wire's own position.
    /// </summary>
    private float WIRE_LENGTH = 2.0f;
    private int NUM_SEGMENTS = 15;

    // Use this for initialization
    void Awake () {
        if (!inited)
        {
            Init();
        }
    }

    void Init()
    {
        for (int i = 0; i < m_tips.Length; ++i)
        {
            // SetWire initialises a tip whose Start has not yet run, so every tip is already
            // kinematic with zero gravity before the rope is hung from it.
            m_tips[i].SetWire(this);
        }
        
        m_tips[0].transform.position = transform.position + new Vector3(-WIRE_LENGTH * 0.5f, 0);
        m_tips[1].transform.position = transform.position + new Vector3(WIRE_LENGTH * 0.5f, 0);

        m_lineRenderer = GetComponent<LineRenderer>();
        // CreateRope reads the tip positions set just above, so it must run after them.
        CreateRope();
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
	void Update () {

        Color col = new Color(0.25f, 0.0f, 0.0f);
        // The out argument replaces the colour set above; this first string is the colour kept
        // unless the state is CONNECTED or ACTIVE.
        ColorUtility.TryParseHtmlString("#227182", out col);

        if (m_state == CircuitState.CONNECTED)
            ColorUtility.TryParseHtmlString("#c25a21", out col);

        if (m_state == CircuitState.ACTIVE)
            ColorUtility.TryParseHtmlString("#dcac91", out col);

        m_lineRenderer.startColor = col;
        m_lineRenderer.endColor = col;
        m_lineRenderer.startWidth = 0.05f;
        m_lineRenderer.endWidth = 0.05f;

        // There is one point per segment plus a final point on tip 1: with 15 segments that gives
        // 16 points, where indices 0–14 come from segments and index 15 from the tip.
        m_lineRenderer.positionCount = NUM_SEGMENTS + 1;
        for (int i = 0; i < NUM_SEGMENTS; ++i)
        {
            Vector3 pos = m_segments[i].transform.position;
            m_lineRenderer.SetPosition(i, pos);
        }

        Vector3 endPos = m_tips[1].transform.position;
        m_lineRenderer.SetPosition(NUM_SEGMENTS, endPos);
    }

    void CreateRope()
    {
        m_segments = new GameObject[NUM_SEGMENTS];
        m_endJoint = null;
        m_originJoint = null;

        Vector2 startPos = m_tips[0].transform.position;
        Vector2 endPos = m_tips[1].transform.position;

        GameObject prev = null;
        for (int i = 0; i < NUM_SEGMENTS; ++i)
        {
            // param runs from 0 to 1 inclusive; with 15 segments it steps by 1/14, so segment 0
            // starts on tip 0 and segment 14 on tip 1.
            float param = (float)i / (float)(NUM_SEGMENTS - 1);
            GameObject seg = GameObject.Instantiate(m_segmentPrefab);
            seg.hideFlags = HideFlags.HideInHierarchy;
            // Parenting under the wire ties the hidden segments' lifetime to the wire object.
            seg.transform.parent = transform;
            seg.transform.position = Vector2.Lerp(startPos, endPos, param);

            HingeJoint2D segJoint = seg.GetComponent<HingeJoint2D>();
            if (i == 0)
            {
                // Connect the body to the tip
                segJoint.connectedBody = m_tips[0].GetComponent<Rigidbody2D>();
            }
            else
            {
                // Connect the body to the previous segment
                segJoint.connectedBody = prev.GetComponent<Rigidbody2D>();
            }

            m_segments[i] = seg;
            prev = seg;
        }

        // The tips' hinges close the chain: tip 1 hangs on the last segment, and tip 0 links to
        // the first segment, so segment 0 and tip 0 are joined from both sides.
        m_endJoint = m_tips[1].GetComponent<HingeJoint2D>();
        m_endJoint.connectedBody = m_segments[NUM_SEGMENTS - 1].GetComponent<Rigidbody2D>();

        m_originJoint = m_tips[0].GetComponent<HingeJoint2D>();
        m_originJoint.connectedBody = m_segments[0].GetComponent<Rigidbody2D>();
    }
}
