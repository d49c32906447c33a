/*
 * Checks the Level scene's title screen, game start, HUD, game over and reload, pause, and enemy
 * spawning by feeding input lines through Session. Shown reports whether a TitleScreen child's
 * sprite is drawn, which the tests use to tell which title panel is up. Tests that exercise the
 * title itself start from a bare Session. The rest use Started, which has already picked a mode
 * and booted the Mech. The spawn test reads its period and cap from Tuning, so it follows changes
 * to those values.
 */
using UnityEngine;
using Xunit;
using static Session;

public class LevelTests
{
    static bool Shown(string part)
    {
        return Find<SpriteRenderer>("TitleScreen/" + part).enabled;
    }

    [Fact]
    public void TitleChoosesTheModeOpensHelpAndBootsTheMech()
    {
        var s = new Session();
        bool p2Shown = false, p2Hidden = false, p1Shown = false;
        // Holds right on the title for 15 frames. p2 must be shown on some frame and hidden on
        // another, and p1 must never show; the flags are OR-ed so any single frame counts.
        for (int i = 0; i < 15; i++)
        {
            s.Play("1 right");
            p2Shown |= Shown("p2");
            p2Hidden |= !Shown("p2");
            p1Shown |= Shown("p1");
        }
        Assert.True(p2Shown && p2Hidden && !p1Shown);
        // The circuit board stays off while the title is up.
        Assert.False(Board.GetEnabled());

        // Fire1 opens help and hides the background, and Escape brings the background back. Return
        // and then Space hide both panels and start play unpaused.
        s.Play("1 Fire1", "1");
        Assert.True(Shown("help") && !Shown("bg"));
        s.Play("1 Escape", "1");
        Assert.True(Shown("bg") && !Shown("help"));
        s.Play("1 Return", "1", "1 Space", "1");
        Assert.False(Shown("help") || Shown("bg"));
        Assert.True(Board.GetEnabled());
        Assert.False(TimeScaleManager.getInstance().GetIsPaused());
        // Holding right on the title chose co-op, as the boot text shows.
        Assert.Contains("Boot sequence.... ok!\n\nMech running in [CO-OP PILOT] mode\n\nAll systems nominal\n", s.Screen);
    }

    [Fact]
    public void SoloStartsInSoloPilotMode()
    {
        var s = new Session();
        // Right and then left ends on solo, the same mode Started picks with its default "left".
        s.Play("1 right", "1 left", "1 Return", "1", "1 Return", "1");
        Assert.Contains("Mech running in [SOLO PILOT] mode", s.Screen);
    }

    [Fact]
    public void HudCountsCoresKillsAndTimeWhileACoreLives()
    {
        var s = Started();
        // 120 frames show as 0:02, so the HUD clock counts 60 frames as a second.
        s.Play("120");
        Assert.Contains("Engine Cores 2/2\nIntruders killed 0\n0:02", s.Screen);

        // One hit leaves Core 1 alive, while twenty destroy Core 2. The count drops to 1/2 and the
        // clock keeps running, reaching 0:03 after 60 more frames.
        Find<ProtectPointController>("EngineCore1").OnHitByAttack();
        for (int i = 0; i < 20; i++)
        {
            Find<ProtectPointController>("EngineCore2").OnHitByAttack();
        }
        s.Play("60");
        Assert.Contains("Engine Cores 1/2\nIntruders killed 0\n0:03", s.Screen);
    }

    [Fact]
    public void LosingEveryCoreEndsTheGameAndRReloadsTheTitle()
    {
        var s = Started();
        foreach (ProtectPointController core in All<ProtectPointController>())
        {
            for (int i = 0; i < 20; i++)
            {
                core.OnHitByAttack();
            }
        }
        // During game over, holding right leaves the Mech at x 0 in StunLoop, and the clock shows
        // 0:00.
        s.Play("60", "60 right");
        string screen = s.Screen;
        Assert.Contains("CRITICAL: All Engine Cores destroyed!\n\nGAME OVER\n\n>> Press R to try again", screen);
        Assert.Contains("Engine Cores 0/2\nIntruders killed 0\n0:00", screen);
        Assert.Equal("StunLoop", Body);
        Assert.Equal(0f, Mech.position.x, 2);

        // R returns to the title with the background shown, a fresh HUD and the game paused.
        s.Play("1 R", "1");
        Assert.True(Shown("bg"));
        Assert.Contains("\n>> \nEngine Cores 2/2\nIntruders killed 0\n0:00\n", s.Screen);
        Assert.True(TimeScaleManager.getInstance().GetIsPaused());
    }

    [Fact]
    public void SpaceFreezesTheMechInSoloAndRestoresIt()
    {
        var s = Started();
        // After 20 frames walking right, Space in solo freezes the Mech. It moves at most 0.2 over
        // 30 frames of held right, its body turns kinematic, the controller and hit box switch
        // off, and the body animation stops.
        s.Play("20 right");
        Vector3 before = Mech.position;
        Rigidbody2D body = Mech.GetComponent<Rigidbody2D>();
        s.Play("1 right Space", "30 right");
        Assert.InRange(Mech.position.x, before.x, before.x + 0.2f);
        Assert.True(body.isKinematic);
        Assert.False(Mech.GetComponent<MechController>().enabled);
        Assert.False(Find<BoxCollider2D>("Mech/HitBox").enabled);
        Assert.False(Find<UnimPlayer>("Mech/BodySprite").GetIsPlaying());

        // A second Space undoes each of these, and the Mech walks more than 2 units past where it
        // froze.
        s.Play("1 Space", "30 right");
        Assert.False(body.isKinematic);
        Assert.True(Mech.GetComponent<MechController>().enabled);
        Assert.True(Find<BoxCollider2D>("Mech/HitBox").enabled);
        Assert.True(Mech.position.x > before.x + 2f);
    }

    [Fact]
    public void SpaceDoesNotPauseInCoop()
    {
        // Started with right, so this is co-op: Space leaves time running and the Mech keeps
        // walking.
        var s = Started("right");
        s.Play("1 Space", "30 right");
        Assert.False(TimeScaleManager.getInstance().GetIsPaused());
        Assert.True(Mech.position.x > 2f);
    }

    [Fact]
    public void PauseKeepsWhatWasStoppedOrDisabled()
    {
        var s = Started();
        // A stopped particle system, a playing one and a controller disabled by hand must each
        // come through a pause and unpause in the state they went in.
        ParticleSystem stopped = Find<ParticleSystem>("Mech/BodySprite/GunArm/GunBarrel/GunBlastPS");
        ParticleSystem playing = Find<ParticleSystem>("Mech/DashChargePS");
        playing.Play();
        MechController controller = Mech.GetComponent<MechController>();
        controller.enabled = false;
        s.Play("1 Space", "1", "1 Space", "1");
        Assert.False(TimeScaleManager.getInstance().GetIsPaused());
        Assert.False(stopped.isPlaying);
        Assert.True(playing.isPlaying);
        Assert.False(controller.enabled);
    }

    [Fact]
    public void EnemiesSpawnEveryPeriodFromASpawnerUpToTheCap()
    {
        var s = Started();
        // Stops 10 frames short of one spawn period (the period in seconds times 60 frames), then
        // 20 more frames cross it.
        s.Play((int)(Tuning.ENEMY_SPAWN_PERIOD * 60) - 10 + "");
        Assert.Empty(All<EnemyController>());
        s.Play("20");
        EnemyController enemy = Assert.Single(All<EnemyController>());
        // Spawned enemies start above y 5, unlike Enemy, which sets y to 0.7.
        Assert.True(enemy.transform.position.y > 5f);

        // Starts from 1 because one enemy already exists, which brings the total to the cap.
        // Another full period must then add none.
        for (int i = 1; i < Tuning.MAX_ENEMIES; i++)
        {
            Enemy(0f);
        }
        s.Play((int)(Tuning.ENEMY_SPAWN_PERIOD * 60) + 10 + "");
        Assert.Equal(Tuning.MAX_ENEMIES, All<EnemyController>().Length);
    }
}
