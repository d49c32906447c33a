/*
 * Runs a title screen and then a help screen that choose solo or co-op play on a LevelController
 * and then start the game. Init runs on the first Update, pausing time and disabling the circuit
 * board. From then on, Update reads input each frame and moves from title to help to level. Once
 * the state is STATE_LEVEL, no branch matches and the screen does nothing more.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour 
{
	public static int STATE_TITLE = 0;
	public static int STATE_HELP = 1;
	public static int STATE_LEVEL = 2;

	public LevelController m_level;

	private SpriteRenderer m_bg;
	private SpriteRenderer m_p1;
	private SpriteRenderer m_p2;
	private SpriteRenderer m_help;

	private float m_timer = 0;

	private int m_state;

	bool inited = false;

	void Awake()
	{
	}

	/// <summary>
	/// Finds the four child sprites by name. If any of those children is missing, Find returns null
	/// and the GetComponent call throws.
	/// </summary>
	void Init()
	{
		m_bg = transform.Find("bg").GetComponent<SpriteRenderer>();
		m_p1 = transform.Find ("p1").GetComponent<SpriteRenderer>();
		m_p2 = transform.Find ("p2").GetComponent<SpriteRenderer>();
		m_help = transform.Find ("help").GetComponent<SpriteRenderer>();
		m_timer = 0;
		m_state = STATE_TITLE;
		TimeScaleManager.getInstance().Pause();
		m_level.mCircuitBoard.SetEnabled(false);

		transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
		inited = true;
	}

	// Update is called once per frame
	void Update () 
	{
		if (!inited)
		{
			Init();
		}

		// Horizontal input is ignored between -0.2 and 0.2, which acts as a dead zone.
		bool left = Input.GetAxis ("Horizontal") < -0.2f;
		bool right = Input.GetAxis ("Horizontal") > 0.2f;
		bool activate = Input.GetButtonDown ("Fire1") || Input.GetButtonDown ("Fire2") || Input.GetKeyDown(KeyCode.Return)|| Input.GetKeyDown(KeyCode.Space);
		bool back = Input.GetKeyDown(KeyCode.Escape);

		m_timer += Time.deltaTime;

		if (m_state == STATE_TITLE)
		{
			m_bg.enabled = true;
			m_help.enabled = false;

			if (left)
			{
				m_level.SetPlayerMode(PlayerMode.SOLO);
			}
			if (right)
			{
				m_level.SetPlayerMode(PlayerMode.COOP);
			}

			if (m_level.GetPlayerMode() == PlayerMode.SOLO)
			{
				// The selected player sprite blinks in a 0.2 s cycle: it is hidden for the first
				// 0.1 s and shown for the rest. For example, at a timer of 0.25 it is hidden
				// (0.05), and at 0.35 it is shown (0.15).
				if (m_timer % 0.2f < 0.1f)
				{
					m_p1.enabled = false;
				}
				else
				{
					m_p1.enabled = true;
				}
				m_p2.enabled = false;
			}
			else if (m_level.GetPlayerMode() == PlayerMode.COOP)
			{
				if (m_timer % 0.2f < 0.1f)
				{
					m_p2.enabled = false;
				}
				else
				{
					m_p2.enabled = true;
				}
				m_p1.enabled = false;
			}

			if (activate)
			{
				m_state = STATE_HELP;
			}
		}
		else if (m_state == STATE_HELP)
		{
			m_bg.enabled = false;
			m_p1.enabled = false;
			m_p2.enabled = false;
			m_help.enabled = true;

			// Escape is checked first, so pressing Escape and activate in the same frame returns
			// to the title.
			if (back)
			{
				m_state = STATE_TITLE;
			}
			else if (activate)
			{
				m_help.enabled = false;
				m_level.StartGame();
				m_state = STATE_LEVEL;
			}
		}
	}
}
