using UnityEngine;
using static SceneBuilder;

/// <summary>
/// The Unim sandbox scene: two players on the same clips, a tracker following the first, and the flags list.
/// </summary>
public static class SandboxScene
{
    public static void Build()
    {
        GameObject cameraObject = Object("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();

        GameObject first = Object("UnimPlayer", null, -3f, 0f);
        UnimPlayer unimPlayer = Unim(first, "Sandbox");
        unimPlayer.playAllOnAwake = true;
        unimPlayer.loopAllOnAwake = true;
        UnimTracker tracker = Object("Tracker", first).AddComponent<UnimTracker>();
        tracker.unim = unimPlayer;
        tracker.trackCSV = Resources.Load<TextAsset>("Unim/Sandbox_track");

        UnimPlayer unimPlayer2 = Unim(Object("UnimPlayer2", null, 3f, 0f), "Sandbox");

        GameObject sandboxObject = Object("UnimSandbox");
        UnimSandbox sandbox = sandboxObject.AddComponent<UnimSandbox>();
        sandbox.unimPlayer = unimPlayer;
        sandbox.unimPlayer2 = unimPlayer2;
        sandbox.flagName = "Jump";
        sandbox.individualSpriteName = "detail";
        sandbox.flagsList = Object("FlagsList", sandboxObject).AddComponent<TextMesh>();
        sandbox.spawnParticleExplodePS = Object("SpawnParticleExplode", sandboxObject).AddComponent<ParticleSystem>();
    }
}
