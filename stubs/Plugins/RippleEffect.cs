// Stand-in for the RippleEffect camera image effect: a renderer effect, so nothing is drawn; it keeps the
// ripple's centre (0 to 1 screen units) and the time it started.
using UnityEngine;

public class RippleEffect : MonoBehaviour
{
    public Vector3 position;
    public float startTime = -1f;

    public void Emit()
    {
        startTime = Time.time;
    }

    public void SetPosition(Vector3 screenPosition)
    {
        position = screenPosition;
    }
}
