using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Unity's part: loads the settings and the scenes, feeds typed input frame by frame at 1/60 s, and tells in text
/// what the screen shows. An input line is "&lt;frames&gt;" followed by what is held: left or right (the Horizontal
/// axis), Fire1, Fire2, KeyCode names (Return, Space, Escape, R, Q ...), Mouse0 (the left mouse button) and @x,y
/// (the mouse's screen position, kept until moved). "#" starts a comment.
/// </summary>
public class Host
{
    public const float FrameTime = 1f / 60f;

    public int Frame { get; private set; }

    private bool m_flagsShown;

    public Host(string scene)
    {
        ProjectSettings.Load();
        SceneManager.RegisterScene("Level", LevelScene.Build);
        SceneManager.RegisterScene("Sandbox", SandboxScene.Build);
        SceneManager.LoadScene(scene);
    }

    /// <summary>Runs one input line; false for a blank or comment line, or one without a frame count.</summary>
    public bool Play(string line)
    {
        string[] words = line.Split('#')[0].Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return false;
        }
        if (!int.TryParse(words[0], out int frames))
        {
            Debug.LogWarning("Unknown input " + line);
            return false;
        }
        var held = new List<string>();
        float horizontal = 0f;
        for (int i = 1; i < words.Length; i++)
        {
            string word = words[i];
            if (word == "left" || word == "right")
            {
                horizontal = word == "left" ? -1f : 1f;
            }
            else if (word.StartsWith("@"))
            {
                string[] xy = word.Substring(1).Split(',');
                Input.mousePosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0f);
            }
            else if (word == "Fire1" || word == "Fire2" || System.Enum.TryParse(word, out KeyCode _))
            {
                held.Add(word);
            }
            else
            {
                Debug.LogWarning("Unknown input " + word);
            }
        }
        for (int i = 0; i < frames; i++)
        {
            Input.SetHeld(held, horizontal);
            EngineLoop.RunFrame(FrameTime);
            Frame++;
        }
        return true;
    }

    /// <summary>What the screen shows, in text.</summary>
    public string Screen()
    {
        var text = new StringBuilder();
        if (SceneManager.GetActiveScene().name == "Sandbox")
        {
            if (!m_flagsShown)
            {
                text.AppendLine(GameObject.Find("FlagsList").GetComponent<TextMesh>().text.TrimEnd());
                m_flagsShown = true;
            }
            foreach (string name in new[] { "UnimPlayer", "UnimPlayer2" })
            {
                UnimPlayer player = GameObject.Find(name).GetComponent<UnimPlayer>();
                Color[] colors = player.GetComponent<MeshFilter>().mesh.colors;
                text.Append(string.Format("{0}: {1} frame {2}", name, player.CurrentAnimation == null ? "-" : player.CurrentAnimation.Name,
                    player.CurrentFrame));
                // Each sprite's colour is its first vertex's
                for (int i = 0; i < player.ImageNames.Count && i * 4 < colors.Length; i++)
                {
                    text.Append(string.Format(" | {0} {1}", player.ImageNames[i], colors[i * 4]));
                }
                text.AppendLine();
            }
            text.AppendLine("tracker at " + GameObject.Find("Tracker").transform.localPosition);
            return text.ToString();
        }

        Transform console = GameObject.Find("Console").transform;
        text.AppendLine(console.Find("text").GetComponent<TextMesh>().text);
        text.AppendLine(console.Find("HUD/text").GetComponent<TextMesh>().text.TrimEnd());
        GameObject mech = GameObject.Find("Mech");
        UnimPlayer body = mech.transform.Find("BodySprite").GetComponent<UnimPlayer>();
        text.Append(string.Format("frame {0} | mech at {1} | body {2}", Frame, (Vector2)mech.transform.position,
            body.CurrentAnimation == null ? "-" : body.CurrentAnimation.Name));
        Transform title = GameObject.Find("TitleScreen").transform;
        foreach (string part in new[] { "bg", "p1", "p2", "help" })
        {
            if (title.Find(part).GetComponent<SpriteRenderer>().enabled)
            {
                text.Append(" | " + part);
            }
        }
        text.AppendLine();

        text.Append("arena:");
        foreach (EnemyController enemy in Object.FindObjectsOfType<EnemyController>())
        {
            UnimPlayer sprite = enemy.transform.Find("Sprite").GetComponent<UnimPlayer>();
            text.Append(string.Format(" enemy {0} {1}", (Vector2)enemy.transform.position,
                sprite.CurrentAnimation == null ? "-" : sprite.CurrentAnimation.Name));
        }
        Arena<BulletController>(text, "bullet");
        Arena<GrenadeController>(text, "grenade");
        Arena<GrenadeExplosionController>(text, "blast");
        Arena<EnemyProjectileController>(text, "shot");
        if (mech.transform.Find("ShieldSprite").GetComponent<SpriteRenderer>().enabled)
        {
            text.Append(" shield");
        }
        text.AppendLine(string.Format(" | camera at {0} | background at {1}", (Vector2)GameObject.Find("Main Camera").transform.position,
            (Vector2)GameObject.Find("Background").transform.position));

        text.Append("board:");
        foreach (CircuitCell cell in Object.FindObjectsOfType<CircuitCell>())
        {
            if (cell.GetState() != CircuitState.IDLE)
            {
                text.Append(string.Format(" {0} {1}", cell.name, cell.GetState()));
            }
        }
        return text.AppendLine().ToString();
    }

    /// <summary>Appends the position of each T in the scene.</summary>
    static void Arena<T>(StringBuilder text, string label) where T : Component
    {
        foreach (T thing in Object.FindObjectsOfType<T>())
        {
            text.Append(string.Format(" {0} {1}", label, (Vector2)thing.transform.position));
        }
    }
}
