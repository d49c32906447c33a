using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A set of sprites cut from one sprite sheet and animated by their corners: each frame gives every sprite's quad,
/// and the current frame is drawn into the object's mesh (MeshFilter and MeshRenderer on the same object).
/// The data file's first line names the sprites; every further line is a frame giving, for each sprite in order,
/// its four corners as x,y numbers, all comma-separated. Frame 0 is the rest pose.
/// </summary>
public class Unim : MonoBehaviour
{
	public enum ColorOperationType { Overwrite }

	public class UnimAnimation
	{
		// [frame][sprite * 4 + corner]
		public Vector2[][] spriteVertexTransforms;
	}

	[SerializeField]
	[AssetPath.Attribute(typeof(TextAsset))]
	protected string UnimDataAsset;
	[SerializeField]
	[AssetPath.Attribute(typeof(Object))]
	protected string UnimSheetAsset;

	public int CurrentFrame { get; set; }
	public Vector2 CenterCoordOffset { get; private set; }
	public List<string> ImageNames { get; private set; } = new List<string>();

	protected UnimAnimation unimAnim;

	private Mesh mesh;
	// The sheet is art the build does not ship; its path stays beside the mesh.
	private string sheetPath;
	private Color fillAdditive = Color.clear;
	private Color fillSubtractive = Color.white;
	private Dictionary<string, Color> spriteAdditive = new Dictionary<string, Color>();
	private Dictionary<string, Color> spriteSubtractive = new Dictionary<string, Color>();

	protected void InitUnim(string unimDataFilepath, string textureFilepath, float x, float y)
	{
		sheetPath = textureFilepath;
		unimAnim = new UnimAnimation { spriteVertexTransforms = new Vector2[][] { new Vector2[0] } };
		ImageNames = new List<string>();

		TextAsset data = Resources.Load<TextAsset>(AssetPath.ConvertToResourcesPath(System.IO.Path.ChangeExtension(unimDataFilepath, null)));
		if (data == null)
		{
			Debug.LogError("Unim data " + unimDataFilepath + " was not found.");
		}
		else
		{
			string[] lines = data.text.Trim().Split('\n');
			ImageNames.AddRange(lines[0].Trim().Split(','));
			unimAnim.spriteVertexTransforms = new Vector2[lines.Length - 1][];
			for (int i = 1; i < lines.Length; i++)
			{
				string[] values = lines[i].Split(',');
				Vector2[] corners = new Vector2[values.Length / 2];
				for (int j = 0; j < corners.Length; j++)
				{
					corners[j] = new Vector2(float.Parse(values[2 * j], CultureInfo.InvariantCulture), float.Parse(values[2 * j + 1], CultureInfo.InvariantCulture));
				}
				unimAnim.spriteVertexTransforms[i - 1] = corners;
			}
			Resources.UnloadAsset(data);
		}

		// Centre frame 0's quads on the object, then move by x and y.
		Vector2[] rest = unimAnim.spriteVertexTransforms[0];
		Vector2 min = rest.Length > 0 ? rest[0] : Vector2.zero;
		Vector2 max = min;
		for (int i = 0; i < rest.Length; i++)
		{
			min = new Vector2(Mathf.Min(min.x, rest[i].x), Mathf.Min(min.y, rest[i].y));
			max = new Vector2(Mathf.Max(max.x, rest[i].x), Mathf.Max(max.y, rest[i].y));
		}
		CenterCoordOffset = new Vector2(x, y) - (min + max) * 0.5f;

		mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;
		CurrentFrame = 0;
		ResetAnimationColorOffset();
	}

	/// <summary>
	/// Writes the current frame's corners, shifted by CenterCoordOffset, and each vertex's colour into the mesh.
	/// </summary>
	protected void RenderUnimFrame()
	{
		if (mesh == null)
		{
			return;
		}
		Vector2[] corners = unimAnim.spriteVertexTransforms[CurrentFrame];
		Vector3[] vertices = new Vector3[corners.Length];
		Color[] colors = new Color[corners.Length];
		int[] triangles = new int[corners.Length / 4 * 6];
		for (int i = 0; i < corners.Length; i++)
		{
			vertices[i] = corners[i] + CenterCoordOffset;
			colors[i] = SpriteColor(ImageNames[i / 4]);
		}
		for (int q = 0; q < corners.Length / 4; q++)
		{
			int[] quad = { 0, 1, 2, 0, 2, 3 };
			for (int k = 0; k < 6; k++)
			{
				triangles[q * 6 + k] = q * 4 + quad[k];
			}
		}
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.triangles = triangles;
	}

	// White times the subtractive colours plus the additive ones. Not clamped: the drawn pixel is, so an additive
	// colour still tells on a white sprite.
	private Color SpriteColor(string spriteName)
	{
		Color c = Color.white * fillSubtractive;
		Color own;
		if (spriteSubtractive.TryGetValue(spriteName, out own)) { c = c * own; }
		c = c + fillAdditive;
		if (spriteAdditive.TryGetValue(spriteName, out own)) { c = c + own; }
		return c;
	}

	public void SetAnimationFillColour(Color color, bool isAdditive, ColorOperationType operation = ColorOperationType.Overwrite)
	{
		if (isAdditive) { fillAdditive = color; } else { fillSubtractive = color; }
		RenderUnimFrame();
	}

	public void ResetAnimationColorOffset()
	{
		fillAdditive = Color.clear;
		fillSubtractive = Color.white;
		RenderUnimFrame();
	}

	public void SetIndividualSpriteColor(string spriteName, Color color, bool isAdditive = false)
	{
		if (isAdditive) { spriteAdditive[spriteName] = color; } else { spriteSubtractive[spriteName] = color; }
		RenderUnimFrame();
	}

	public void ResetIndividualAnimSpriteColorsOffset()
	{
		spriteAdditive.Clear();
		spriteSubtractive.Clear();
		RenderUnimFrame();
	}

	/// <summary>
	/// Destroys the unim's GameObject and releases its mesh; calling it again does no harm.
	/// </summary>
	public void Destroy()
	{
		if (mesh != null)
		{
			Destroy(mesh);
			mesh = null;
		}
		Destroy(gameObject);
	}
}
