using UnityEngine;

/// <summary>
/// Game-wide pause. It leaves Time alone: scripts read GetDeltaTime, which is zero while paused, and Pausable
/// freezes the rest.
/// </summary>
public class TimeScaleManager
{
    private static TimeScaleManager m_instance;

    private bool m_isPaused = false;

    public static TimeScaleManager getInstance()
    {
        if (m_instance == null)
        {
            m_instance = new TimeScaleManager();
        }
        return m_instance;
    }

    public void Pause()
    {
        m_isPaused = true;
    }

    public void UnPause()
    {
        m_isPaused = false;
    }

    public bool GetIsPaused()
    {
        return m_isPaused;
    }

    public float GetDeltaTime()
    {
        return m_isPaused ? 0f : Time.deltaTime;
    }

    public float GetUnscaledDeltaTime()
    {
        return Time.deltaTime;
    }
}
