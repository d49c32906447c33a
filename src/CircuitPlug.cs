/*
 * Marks a point where a wire tip can plug in. A plug holds references to the cell or button that
 * owns it, which those objects set in their own Init, and to the tip currently plugged in. Awake
 * hides the plug's debug sprite.
 */
using UnityEngine;

public class CircuitPlug : MonoBehaviour
{
    private CircuitCell m_cell;
    private CircuitButton m_button;

    private CircuitWireTip m_pluggedWith;

    private bool inited = false;

    // Use this for initialization
    void Awake()
    {
        if (!inited)
            Init();
    }

    void Init()
    {
        SpriteRenderer debugRenderer = GetComponent<SpriteRenderer>();
        // Throws if the plug has no SpriteRenderer.
        debugRenderer.enabled = false;

        inited = true;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Called by the owning CircuitCell, which lets a plug trace back to its cell.
    /// </summary>
    public void SetCell(CircuitCell _cell)
    {
        m_cell = _cell;
    }
    /// <summary>
    /// Called by the owning CircuitButton in its Awake.
    /// </summary>
    public void SetButton(CircuitButton _button)
    {
        m_button = _button;
    }

    public CircuitCell GetCell()
    {
        return m_cell;
    }
    public CircuitButton GetButton()
    {
        return m_button;
    }

    /// <summary>
    /// Uses a square of half-width 0.4, smaller than a cell's 1.0, so a point has to be close to
    /// the plug itself to count.
    /// </summary>
    public bool IsTouching(Vector2 _pos)
    {
        float length = 0.4f;

        Vector2 diff = (Vector2)transform.position - _pos;
        if (Mathf.Abs(diff.x) < length && Mathf.Abs(diff.y) < length)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A plug is free when no wire tip is recorded. SetTip and ClearTip are the only ways to change
    /// that.
    /// </summary>
    public bool IsFree()
    {
        if (m_pluggedWith == null)
            return true;

        return false;
    }

    public void SetTip(CircuitWireTip _tip)
    {
        m_pluggedWith = _tip;
    }
    public void ClearTip()
    {
        m_pluggedWith = null;
    }

    public CircuitWireTip GetPluggedInTip()
    {
        return m_pluggedWith;
    }
}
