/*
 * Test harness that maps keyboard keys to calls on two UnimPlayer instances and lists the first
 * player's flag names in a TextMesh; ticking resetFillColors in the inspector resets the fill
 * colours, and Update clears the tick again.
 */
using UnityEngine;

public class UnimSandbox : MonoBehaviour
{
	[Header("Unim")]
	public UnimPlayer unimPlayer;
	public UnimPlayer unimPlayer2;

	[Header("Other variables")]
	public string flagName;
	public string individualSpriteName;

	[Header("Other")]
	public TextMesh flagsList;
	public ParticleSystem spawnParticleExplodePS;

	[Header("Fill color")]
	public Color additiveColor = Color.clear;
	public Color subtractiveColor = Color.white;
	public bool resetFillColors = false;

	void Awake()
	{
		ResetFillColors();
	}

	// Use this for initialization
	void Start ()
	{
		// Start runs after every Awake, so the flags are already loaded here when unimPlayer
		// initializes on Awake.
		flagsList.text = GetFlagsAsString();
	}

	// Update is called once per frame
	void Update()
	{
		if (resetFillColors)
		{
			ResetFillColors();
			resetFillColors = false;
		}

		if (Input.GetKeyDown(KeyCode.Q))
		{
			// SpawnParticleExplode is passed as this clip's completion callback.
			unimPlayer.PlayAnimation("Idle", UnimPlayer.PlayType.Loop, 0, -1, null, SpawnParticleExplode);
		}
		if (Input.GetKeyDown(KeyCode.W))
		{
			unimPlayer2.PlayAnimation("Idle");
		}
		if (Input.GetKeyDown(KeyCode.E))
		{
			unimPlayer.PlayAnimation(flagName);
		}
		if (Input.GetKeyDown(KeyCode.R))
		{
			// The integer form of Random.Range excludes the maximum, so this picks one of Attack01
			// to Attack05.
			unimPlayer.PlayAnimation("Attack0" + UnityEngine.Random.Range(1, 6), UnimPlayer.PlayType.PlayOnce);
		}
		if (Input.GetKeyDown(KeyCode.T))
		{
			unimPlayer.FadeFillColor(Color.clear, additiveColor, 1f, isColorAdditive: true);
		}
		if (Input.GetKeyDown(KeyCode.Y))
		{
			unimPlayer.FadeFillColor(Color.white, subtractiveColor, 1f);
		}
		if (Input.GetKeyDown(KeyCode.U))
		{
			unimPlayer.SetIndividualSpriteColor(individualSpriteName, Color.white, true);
		}
		if (Input.GetKeyDown(KeyCode.I))
		{
			unimPlayer.ResetIndividualAnimSpriteColorsOffset();
		}

		// Test manual frame advancement.
		if(Input.GetKeyDown(KeyCode.O))
		{
			// SingleFrame clips do not advance on their own; this appends one behind the current
			// clip.
			unimPlayer.QueueAnimation("Run", UnimPlayer.PlayType.SingleFrame);
		}
	}

	void SpawnParticleExplode()
	{
		// Turning the object off and on again restarts a particle system that plays on awake.
		spawnParticleExplodePS.gameObject.SetActive(false);
		spawnParticleExplodePS.gameObject.SetActive(true);
	}

	string GetFlagsAsString()
	{
		string fullString = "-FLAGS LIST-\n\n";
		var flags = unimPlayer.GetAvailableAnimationFlagNames();
		for (int i = 0; i < flags.Count; i++)
		{
			fullString += flags[i] + "\n";
		}
		return fullString;
	}

	void ResetFillColors()
	{
		additiveColor = new Color(0f, 0f, 0f, 0f);
		subtractiveColor = new Color(1f, 1f, 1f, 1f);
	}
}
