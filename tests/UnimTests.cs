/*
 * Tests the UnimPlayer animation component on its own and inside the Sandbox scene. Player
 * registers a UnimTest scene holding one player fed from the test's data and flags assets, loads
 * it through a Session, and returns that player. Frames then steps the engine directly at 1/60 s
 * per frame with no input. Colours reads the mesh's vertex colours, which the sandbox test uses to
 * check tints and fades.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Session;

public class UnimTests
{
    /// <summary>A scene holding one UnimPlayer on the test's two-quad data and its three clips.</summary>
    static UnimPlayer Player()
    {
        SceneManager.RegisterScene("UnimTest", () =>
        {
            UnimPlayer player = SceneBuilder.Unim(SceneBuilder.Object("Unim"), "none");
            SceneBuilder.Set(player, "UnimDataAsset", "Assets/Resources/UnimTest/Quad_data.txt");
            SceneBuilder.Set(player, "UnimFlagsAsset", "Assets/Resources/UnimTest/Quad_flags.txt");
        });
        new Session("UnimTest");
        return Find<UnimPlayer>("Unim");
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.RunFrame(1f / 60f);
        }
    }

    static Color[] Colours(UnimPlayer player)
    {
        return player.GetComponent<MeshFilter>().mesh.colors;
    }

    [Fact]
    public void ALoopClipReportsALoopWhenItWraps()
    {
        UnimPlayer player = Player();
        player.PlayAnimation("Loop");
        int loops = 0;
        // Over 12 single frames the Loop clip stays on frames 1 and 2 and reports 3 loops, so each
        // pass takes four frames and the wrap is flagged on its own frame.
        for (int i = 0; i < 12; i++)
        {
            Frames(1);
            Assert.InRange(player.CurrentFrame, 1, 2);
            loops += player.GetDidLoop() ? 1 : 0;
        }
        Assert.Equal(3, loops);
        Assert.True(player.GetIsPlaying());
    }

    [Fact]
    public void APlayOnceClipCompletesAloneOrHandsOverToTheQueuedClip()
    {
        UnimPlayer player = Player();
        bool completed = false;
        // PlayOnce with a completion callback and a queued Loop clip. Within 7 frames the callback
        // has fired, Next has taken over, and the first vertex has moved to Next's pose.
        player.PlayAnimation("Once", UnimPlayer.PlayType.PlayOnce, 0, -1, null, () => completed = true);
        player.QueueAnimation("Next", UnimPlayer.PlayType.Loop);
        Frames(7);
        Assert.True(completed);
        Assert.Equal("Next", player.CurrentAnimation.Name);
        Assert.Equal(new Vector3(-1.5f, 3.5f, 0f).ToString(), player.GetComponent<MeshFilter>().mesh.vertices[0].ToString());

        // With nothing queued the clip still completes, holding its last frame.
        completed = false;
        player.PlayAnimation("Once", UnimPlayer.PlayType.PlayOnce, 0, -1, null, () => completed = true);
        Frames(7);
        Assert.True(completed);
        // With nothing queued, the player stops after completing.
        Assert.False(player.GetIsPlaying());
    }

    [Fact]
    public void AnUnknownFlagIsLoggedAndChangesNothing()
    {
        UnimPlayer player = Player();
        player.PlayAnimation("Loop");
        Frames(3);
        var log = new StringWriter();
        // The error stream is captured for the log and restored in finally, so later tests write
        // to the console again.
        TextWriter error = System.Console.Error;
        System.Console.SetError(log);
        try
        {
            player.PlayAnimation("Missing");
        }
        finally
        {
            System.Console.SetError(error);
        }
        Frames(1);
        Assert.Contains("Missing flag name does not exist in this animation.", log.ToString());
        // The unknown name leaves Loop as the current clip.
        Assert.Equal("Loop", player.CurrentAnimation.Name);
    }

    [Fact]
    public void TheSandboxKeysPlayFadeAndColourItsUnimsAndTheTrackerFollows()
    {
        // The tracker's CSV, which ends with a newline, is read whole with dot decimals whatever
        // the machine's culture.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma. The culture and error stream are held only while the
        // scene loads and are restored right after.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var log = new StringWriter();
        TextWriter error = System.Console.Error;
        System.Console.SetError(log);
        var s = new Session("Sandbox");
        System.Console.SetError(error);
        CultureInfo.CurrentCulture = culture;
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.Contains("-FLAGS LIST-\n\nIdle\nAttack01\nAttack02\nAttack03\nAttack04\nAttack05\nRun\nJump\n_ALL_\n_NONE_\nUnimPlayer: _ALL_", s.Screen);
        UnimPlayer first = Find<UnimPlayer>("UnimPlayer");
        UnimPlayer second = Find<UnimPlayer>("UnimPlayer2");
        UnimSandbox sandbox = Find<UnimSandbox>("UnimSandbox");

        // Q plays Idle on the first player only, W plays Idle on the second, and E plays Jump. R
        // plays one of Attack01 to Attack05, which finishes within 60 frames and holds its end
        // frame.
        s.Play("1 Q", "2");
        Assert.Equal("Idle", first.CurrentAnimation.Name);
        Assert.Null(second.CurrentAnimation);
        s.Play("1 W", "2");
        Assert.Equal("Idle", second.CurrentAnimation.Name);
        s.Play("1 E", "2");
        Assert.Equal("Jump", first.CurrentAnimation.Name);
        s.Play("1 R", "60");
        Assert.Matches("Attack0[1-5]", first.CurrentAnimation.Name);
        Assert.False(first.GetIsPlaying());
        Assert.Equal(first.GetAnimation(first.CurrentAnimation.Name).EndFrame, first.CurrentFrame);

        // With a subtractive grey of 0.5 and an additive red of 0.25, Y starts a fade whose green
        // is between 0.7 and 0.8 after 30 frames. After T the first vertex settles at red 0.75
        // (0.5 plus 0.25), with green and blue at 0.5.
        sandbox.subtractiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        sandbox.additiveColor = new Color(0.25f, 0f, 0f, 0f);
        s.Play("1 Y", "30");
        Assert.InRange(Colours(first)[0].g, 0.7f, 0.8f);
        s.Play("40", "1 T", "70");
        Assert.Equal(new Color(0.75f, 0.5f, 0.5f, 1f), Colours(first)[0]);
        s.Play("1 U", "1");
        Assert.Equal(new Color(1.75f, 1.5f, 1.5f, 2f), Colours(first)[4]);
        s.Play("1 I", "1");
        Assert.Equal(new Color(0.75f, 0.5f, 0.5f, 1f), Colours(first)[4]);

        // O plays Run. At frame 63 the tracker's local x is 0.5 + 0.01 × 63 = 1.13.
        s.Play("1 O", "30");
        Assert.Contains("UnimPlayer: Run frame 63 | base RGBA(0.75, 0.50, 0.50, 1.00) | detail RGBA(0.75, 0.50, 0.50, 1.00)", s.Screen);
        Assert.Equal(0.5f + 0.01f * 63, GameObject.Find("Tracker").transform.localPosition.x, 3);
    }
}
