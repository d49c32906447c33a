using UnityEngine;

public class LoadingRing : MonoBehaviour
{
	#region Variables
	private Renderer _renderer;
	private MaterialPropertyBlock _propBlock;

	private Color progressColor;

	#endregion
	// Use this for initialization
	void Awake ()
	{
		_propBlock = new MaterialPropertyBlock();
		_renderer = GetComponent<Renderer>();

		progressColor = new Color (1, 1, 1, 0);
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void SetProgressBar(float value)
	{
		// Progress is encoded in the alpha of the _Cutoff colour. The value is passed through
		// unclamped, so callers should give 0 to 1.
		progressColor.a = value;
		// Reading the block first keeps any other properties already set on this renderer.
		_renderer.GetPropertyBlock (_propBlock);
		_propBlock.SetColor("_Cutoff", progressColor);
		_renderer.SetPropertyBlock (_propBlock);
	}
}
