/*
 * Drives the Level scene through Session to check how enemies walk and turn, charge and shoot at a
 * core, die to bullets or a stomp, and get recycled, plus how a core's health warnings behave.
 * Each test starts a fresh game with Started, places an enemy at a chosen ground x with Enemy,
 * advances with Play, and asserts on animation names, positions and the on-screen text. Animation
 * reads the clip name from a child named Sprite, so the same helper works for both enemies and
 * cores.
 */
using UnityEngine;
using Xunit;
using static Session;

public class EnemyTests
{
    static string Animation(Component c)
    {
        return c.transform.Find("Sprite").GetComponent<UnimPlayer>().CurrentAnimation.Name;
    }

    [Fact]
    public void AnEnemyWalksAndTurnsAtAWall()
    {
        var s = Started();
        // Started at x 28, the enemy passes 29 within 30 frames. After 30 more frames it faces -1
        // and is back below 29, so it has turned around near there.
        EnemyController enemy = Enemy(28f);
        s.Play("30");
        Assert.Equal("Move", Animation(enemy));
        Assert.True(enemy.transform.position.x > 29f);
        s.Play("30");
        Assert.Equal(-1, enemy.GetComponent<Flippable>().GetFacingX());
        Assert.True(enemy.transform.position.x < 29f);
    }

    [Fact]
    public void AnEnemyChargesShootsACoreAheadAndCoolsDown()
    {
        var s = Started();
        // At x 8 the charge shows within 10 frames and the shot within 30 more.
        EnemyController enemy = Enemy(8f);
        s.Play("10");
        Assert.Equal("Charge", Animation(enemy));
        s.Play("30");
        Assert.Equal("Shoot", Animation(enemy));
        Assert.Single(All<EnemyProjectileController>());
        s.Play("60");
        Assert.Contains("DANGER: <Core Beta> is under attack!", s.Screen);
        // 19/20 is one hit out of twenty, the number of OnHitByAttack calls that destroy a core in
        // the other tests.
        Assert.Equal(19f / 20f, Find<ProtectPointController>("EngineCore2").GetHealthPerc());
        Assert.Empty(All<EnemyProjectileController>());
    }

    [Fact]
    public void ABulletKillsAnEnemyAndTheKillIsCounted()
    {
        var s = Started();
        EnemyController enemy = Enemy(4f);
        // Each hit knocks it back; only the hits together take its health
        s.Play("1 Fire2");
        // Fires one frame at a time until Death shows. The 600-round cap makes a run that never
        // kills fail the assertion instead of looping forever.
        for (int i = 0; i < 600 && Animation(enemy) != "Death"; i++)
        {
            s.Play("1 Fire2");
        }
        Assert.Equal("Death", Animation(enemy));
        // Ending beyond x 10 after starting at 4 shows the knockback the hits added up to.
        Assert.True(enemy.transform.position.x > 10f);
        // After 40 more frames the enemy object is gone and the HUD has counted the kill.
        s.Play("40");
        Assert.Empty(All<EnemyController>());
        Assert.Contains("Intruders killed 1", s.Screen);
    }

    [Fact]
    public void AFallingMechStompsAnEnemy()
    {
        var s = Started();
        Mech.position = new Vector3(5f, 12f, 0f);
        // The enemy is placed under wherever the Mech has fallen to after 60 frames.
        s.Play("60");
        EnemyController enemy = Enemy(Mech.position.x);
        // A maxHealth of 2 keeps the enemy weak enough to reach Death from the stomp within 30
        // frames.
        enemy.maxHealth = 2f;
        s.Play("30");
        Assert.Equal("Death", Animation(enemy));
        s.Play("40");
        Assert.Contains("Intruders killed 1", s.Screen);
    }

    [Fact]
    public void TheRecyclerRemovesAnEnemyWithoutCountingIt()
    {
        var s = Started();
        // At x -29 the enemy is removed within 5 frames, and the kill count stays at 0.
        Enemy(-29f);
        s.Play("5");
        Assert.Empty(All<EnemyController>());
        Assert.Contains("Intruders killed 0", s.Screen);
    }

    [Fact]
    public void ACoreWarnsAsItsHealthFallsAndItsAnimationFollows()
    {
        var s = Started();
        ProtectPointController core = Find<ProtectPointController>("EngineCore1");
        // The core starts on animation "6". After 19 of its 20 hits it shows "1", and the
        // twentieth hit shows "0" and turns its hit box off.
        Assert.Equal("6", Animation(core));
        for (int i = 0; i < 19; i++)
        {
            core.OnHitByAttack();
        }
        // One frame lets the new animation take effect before it is read.
        s.Play("1");
        Assert.Equal("1", Animation(core));
        core.OnHitByAttack();
        s.Play("1");
        Assert.Equal("0", Animation(core));
        Assert.False(Find<BoxCollider2D>("EngineCore1/HitBox").enabled);
        // The warnings come at 75, 50 and 25 percent, so each threshold is listed once, in order,
        // before the destroyed line.
        Assert.Contains("DANGER: <Core Alpha> is under attack!\nDANGER: <Core Alpha> now at 75% integrity!\n"
            + "DANGER: <Core Alpha> now at 50% integrity!\nDANGER: <Core Alpha> now at 25% integrity!\n<Core Alpha> has been destroyed!\n", s.Screen);

        // Repairing by 100 from zero brings the percentage back to 1 and adds a fully repairing
        // line after the destroyed one.
        core.OnRepaired(100f);
        Assert.Contains("has been destroyed!\n<Core Alpha> fully repairing!\n", s.Screen);
        Assert.Equal(1f, core.GetHealthPerc());
    }
}
