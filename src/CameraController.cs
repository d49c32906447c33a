/*
 * Keeps the camera at a fixed offset from the object named "Mech", plus any shake from a Shake
 * component on the same object.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    Shake mShake;

    Transform mPlayer;
    Vector3 baseOffset = new Vector3(0.0f, 2.0f, -10.0f);
    Vector3 windowOffset = new Vector3(-5.0f, -3.0f, 0.0f);

    // Use this for initialization
    void Start ()
    {
        mShake = GetComponent<Shake>();

        // Start throws if no object named "Mech" exists.
        GameObject player = GameObject.Find("Mech");
        mPlayer = player.transform;
    }
	
	// Update is called once per frame
	void Update ()
    {
    }

    /// <summary>
    /// Running in LateUpdate follows the player's position after this frame's movement.
    /// </summary>
    void LateUpdate()
    {
        Vector3 camMove = mPlayer.position;
        if (mShake)
            camMove = camMove + mShake.getShake3();

        // The two offsets add up to (-5, -1, -10) from the player.
        this.transform.position = camMove + baseOffset + windowOffset;
    }

    public void SetShake(float _amount)
    {
        // Unlike LateUpdate, this does not check for a Shake component first.
        mShake.setShake(_amount);
    }
}
