using System.Globalization;
using UnityEngine;

/// <summary>
/// A scene played through the example's host, with what the player sees.
/// </summary>
public class Session
{
    public readonly Host Host;

    public Session(string scene = "Level", int seed = 1)
    {
        Random.InitState(seed);
        Host = new Host(scene);
        Host.Play("1");
    }

    /// <summary>Title to game: left or right picks the mode, Return opens help, Return again boots the Mech.</summary>
    public static Session Started(string mode = "left", int seed = 1)
    {
        var session = new Session("Level", seed);
        session.Play("1 " + mode, "1 Return", "1", "1 Return", "1");
        return session;
    }

    public void Play(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Play(line);
        }
    }

    /// <summary>Drags the mouse on the board from one world position to another and lets go.</summary>
    public void Drag(Vector2 from, Vector2 to)
    {
        Play("1 " + At(from) + " Mouse0", "2 " + At(to) + " Mouse0", "2 " + At(to));
    }

    public void Click(Vector2 at)
    {
        Play("1 " + At(at) + " Mouse0", "1");
    }

    public static string At(Vector2 world)
    {
        Vector2 screen = LevelScene.BoardToScreen(world.x - LevelScene.BoardCentre.x, world.y - LevelScene.BoardCentre.y);
        return "@" + screen.x.ToString(CultureInfo.InvariantCulture) + "," + screen.y.ToString(CultureInfo.InvariantCulture);
    }

    public string Screen
    {
        get { return Host.Screen(); }
    }

    public static T Find<T>(string path) where T : class
    {
        string[] parts = path.Split(new[] { '/' }, 2);
        Transform t = GameObject.Find(parts[0]).transform;
        return (parts.Length > 1 ? t.Find(parts[1]) : t).GetComponent<T>();
    }

    public static CircuitController Board
    {
        get { return Find<CircuitController>("CircuitBoard"); }
    }

    public static CircuitCell Cell(string name)
    {
        return Find<CircuitCell>("CircuitBoard/" + name);
    }

    public static Vector2 Plug(string cell, int plug)
    {
        return Cell(cell).m_plugs[plug].transform.position;
    }

    public static Transform Mech
    {
        get { return GameObject.Find("Mech").transform; }
    }

    public static string Body
    {
        get { return Find<UnimPlayer>("Mech/BodySprite").CurrentAnimation.Name; }
    }

    public static Color BodyColour
    {
        get { return Find<MeshFilter>("Mech/BodySprite").mesh.colors[0]; }
    }

    public static T[] All<T>() where T : Component
    {
        return Object.FindObjectsOfType<T>();
    }

    /// <summary>An enemy from a spawner, as the level spawns them, placed at x on the ground.</summary>
    public static EnemyController Enemy(float x)
    {
        EnemyController enemy = Find<EnemySpawnerController>("SpawnerLeft").SpawnEnemy();
        enemy.transform.position = new Vector3(x, 0.7f, 0f);
        return enemy;
    }
}
