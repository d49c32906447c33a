using UnityEngine;

/**
		Positions sky background in relation to main camera position
	*/

public class FollowCameraScript : MonoBehaviour
{

    public GameObject camera; // pointer to the main camera
    public float multiplier; // parallax multiplier

    private Vector3 newPos;

    // Use this for initialization
    void Start ()
    {
        // Keeps z and is overwritten in x and y every frame.
        newPos = transform.localPosition;
    }

    // Update is called once per frame
    void Update ()
    {
        // update x and y positions according to camera position * multiplier
        newPos.x = camera.transform.position.x * multiplier;
        // A multiplier of 1 follows the camera fully in local space; smaller values make the
        // background lag behind for parallax.
        newPos.y = camera.transform.position.y * multiplier;
        transform.localPosition = newPos;
    }
}
