/*
 * Moves this object to follow per-frame track data of a Unim animation. Start parses a CSV text
 * asset into a map from frame number to position, scale and rotation, adding the unim's
 * CenterCoordOffset to x and y. LateUpdate then looks up the unim's CurrentFrame and applies the
 * enabled parts as local transform values combined with the inspector offsets. Frames with no row
 * leave the transform as it was.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UnimTracker : MonoBehaviour
{
    protected struct TrackData
    {
        public Vector3 pos;
        public Vector3 rotation;
        public Vector3 scale;

        /// <summary>
        /// Arguments come as position, scale, rotation, while the fields list rotation before
        /// scale.
        /// </summary>
        public TrackData(Vector3 _pos, Vector3 _scale, Vector3 _rotation)
        {
            pos = _pos;
            rotation = _rotation;
            scale = _scale;
        }
    }

    public Unim unim;

    public TextAsset trackCSV;

    [SerializeField]
    private bool trackPosition = true;
    [SerializeField]
    private bool trackRotation = true;
    [SerializeField]
    private bool trackScale = false;

    public Vector3 positionOffset = Vector3.zero;
    public Vector3 rotationOffset = Vector3.zero;
    /// <summary>
    /// Multiplied into x and y scale only; z is not used.
    /// </summary>
    public Vector3 scaleOffset = Vector3.one;

    private Dictionary<int, TrackData> trackDataByFrame = new Dictionary<int, TrackData>();
    private TrackData tmpTrackData = new TrackData(Vector3.zero, Vector3.zero, Vector3.zero);
    private Vector3 tmpVec3 = new Vector3();

    private void LateUpdate()
    {
        // Runs in LateUpdate, so it reads the frame set during this frame's Update calls.
        if (trackDataByFrame.ContainsKey(unim.CurrentFrame))
        {
            tmpTrackData = trackDataByFrame[unim.CurrentFrame];
            if (trackPosition)
            {
                transform.localPosition = tmpTrackData.pos + positionOffset;
            }
            if (trackRotation)
            {
                // Only the z angle comes from the CSV; x and y are the offset alone.
                transform.localEulerAngles = tmpTrackData.rotation + rotationOffset;
            }
            if (trackScale)
            {
                tmpVec3.x = tmpTrackData.scale.x * scaleOffset.x;
                tmpVec3.y = tmpTrackData.scale.y * scaleOffset.y;
                // Scale z keeps the current value instead of the 1 stored from the CSV.
                tmpVec3.z = transform.localScale.z;
                transform.localScale = tmpVec3;
            }
        }
    }

    private void Start()
    {
        ParseAnimationTrackData();
    }

    private void ParseAnimationTrackData()
	{
		//Handle text file coordinates.
		if (trackCSV != null) 
		{
			string[] coords = trackCSV.ToString().Trim().Split('\n');
			// Invariant culture keeps float parsing the same on machines whose locale uses a comma
			// as the decimal mark.
			CultureInfo invariant = CultureInfo.InvariantCulture;
			for (int i = 0; i < coords.Length; i++) 
			{
				// CenterCoordOffset is added once here, so changing it later does not move stored
				// positions; the fourth value becomes position z.
				string[] valPair = coords[i].Split(',');
				// Each row must read "frame,x,y,z,scaleX,scaleY,rotationZ" with dot decimals. A
				// trailing newline is trimmed; a blank line inside or a repeated frame number makes
				// this throw.
				trackDataByFrame.Add(int.Parse(valPair[0]), new TrackData(new Vector3(float.Parse(valPair[1], invariant) + unim.CenterCoordOffset.x, float.Parse(valPair[2], invariant) + unim.CenterCoordOffset.y, float.Parse(valPair[3], invariant)),
                                                                new Vector3(float.Parse(valPair[4], invariant), float.Parse(valPair[5], invariant), 1),
                                                                new Vector3(0, 0, float.Parse(valPair[6], invariant))));
			}
		}
		else
		{
			// Without a CSV the map stays empty, and LateUpdate never changes the transform.
			Debug.LogWarning ("Track data was no included.");
		}
	}
}
