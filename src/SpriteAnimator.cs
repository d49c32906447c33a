using UnityEngine;

/// <summary>
/// Plays named sprite clips on the object's SpriteRenderer, frames advancing with time. Asking again for the clip
/// that plays changes nothing, so callers may ask every frame.
/// </summary>
public class SpriteAnimator : MonoBehaviour
{
    [System.Serializable]
    public class Clip
    {
        public string m_name;
        public Sprite[] m_frames;
        public float m_framesPerSecond = 10.0f;
    }

    public Clip[] m_clips;

    private SpriteRenderer m_renderer;
    private Clip m_clip;
    private bool m_loop;
    private float m_timer;
    private Vector3 m_restPosition;
    private bool m_shaking = false;

    void Awake()
    {
        m_renderer = GetComponent<SpriteRenderer>();
    }

    public void Play(string _clip, bool _loop)
    {
        if (m_clip != null && m_clip.m_name == _clip)
        {
            return;
        }

        m_clip = null;
        for (int i = 0; i < m_clips.Length; i++)
        {
            if (m_clips[i].m_name == _clip)
            {
                m_clip = m_clips[i];
            }
        }
        if (m_clip == null)
        {
            Debug.LogError("SpriteAnimator has no clip " + _clip);
            return;
        }

        m_loop = _loop;
        m_timer = 0.0f;
        ShowFrame();
    }

    void Update()
    {
        if (m_clip == null)
        {
            return;
        }
        m_timer += Time.deltaTime;
        ShowFrame();
    }

    void ShowFrame()
    {
        int frame = (int)(m_timer * m_clip.m_framesPerSecond);
        // A clip played once holds its last frame
        frame = m_loop ? frame % m_clip.m_frames.Length : Mathf.Min(frame, m_clip.m_frames.Length - 1);
        m_renderer.sprite = m_clip.m_frames[frame];
    }

    public void ApplyShake(Vector2 _offset)
    {
        if (!m_shaking)
        {
            m_restPosition = transform.localPosition;
            m_shaking = true;
        }
        transform.localPosition = m_restPosition + (Vector3)_offset;
    }

    public void EndShake()
    {
        if (m_shaking)
        {
            transform.localPosition = m_restPosition;
            m_shaking = false;
        }
    }
}
