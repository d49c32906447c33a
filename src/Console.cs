/*
 * A scrolling text console drawn on a TextMesh. Submitted lines go into a fixed ring of MAX_LINES
 * slots, each new line overwriting the oldest, and RefreshMesh rebuilds the whole text from oldest
 * to newest, followed by a '>> ' prompt holding the line being typed. While the console is paused,
 * lines are still stored, but the mesh is only redrawn by the next refresh after Unpause.
 */
using UnityEngine;

public class Console : MonoBehaviour
{
    public static int MAX_LINES = 6;

    private TextMesh m_textMesh;
    private TextMesh m_hudTextMesh;
    private string[] m_lines;
    private string m_currentLine;
    /// <summary>
    /// This is the slot written next, and it is also where the display starts, so older lines are
    /// listed first.
    /// </summary>
    private int m_startIndex;
    private bool m_paused;
    private bool inited = false;

	// Use this for initialization
	void Awake ()
    {
        if (!inited)
        {
            Init();
        }
	}

    void Init()
    {
        m_textMesh = transform.Find("text").GetComponentInChildren<TextMesh>();
        m_hudTextMesh = transform.Find("HUD/text").GetComponent<TextMesh>();
        m_lines = new string[MAX_LINES];
        m_startIndex = 0;
        // Clear indexes the line array and redraws the text mesh, so it must come after both are
        // set above.
        Clear();

        inited = true;
    }

    // Update is called once per frame
    void Update ()
    {
		
	}

    public void Pause()
    {
        m_paused = true;
    }

    public void Unpause()
    {
        m_paused = false;
    }

    public void Clear()
    {
        for (int i = 0; i < MAX_LINES; ++i)
        {
            m_lines[i] = string.Empty;
        }
        m_startIndex = 0;
        RefreshMesh();
    }

    public void SubmitMessage(string _text)
    {
        m_lines[m_startIndex] = _text;
        // For example, after 7 messages in 6 slots, the 7th lands in slot 0 and the index becomes
        // 1, so the display order is slots 1–5 and then slot 0.
        m_startIndex = (m_startIndex + 1) % MAX_LINES;
        RefreshMesh();
    }

    public void SetCurrentMessage(string _text)
    {
        m_currentLine = _text;
        RefreshMesh();
    }

    public void SubmitCurrentMessage()
    {
        m_lines[m_startIndex] = m_currentLine;
        m_currentLine = string.Empty;

        m_startIndex = (m_startIndex + 1) % MAX_LINES;
        RefreshMesh();
    }

    public void RefreshMesh()
    {
        if (m_paused)
        {
            return;
        }

        m_textMesh.text = string.Empty;

        for (int i = 0; i < MAX_LINES; ++i)
        {
            int index = (m_startIndex + i) % MAX_LINES;
            m_textMesh.text += m_lines[index];
            m_textMesh.text += '\n';
        }

        // A null current line, as before the first SetCurrentMessage call, renders as a bare
        // prompt.
        m_textMesh.text += ">> " + m_currentLine;
    }

    public void SetHUDText(string _text)
    {
        m_hudTextMesh.text = _text;
    }
}
