using System.Linq;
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

    /// <summary>Title to game: Return opens help, Return again boots the Mech.</summary>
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

    public static Transform Mech
    {
        get { return GameObject.Find("Mech").transform; }
    }

    public static string Body
    {
        get { return Find<UnimPlayer>("Mech/BodySprite").CurrentAnimation.Name; }
    }
}
