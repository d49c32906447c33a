/*
 * Exercises the Mech's systems through the circuit board. The default wiring covers walking,
 * flying and shooting. Rewiring a cell reaches the grenade, dash, shield and repair actions. Other
 * tests cover stuns from enemy shots and the camera that follows the Mech. Rewire drags both plugs
 * of one cell onto another cell's plugs with Session.Drag, which moves that wiring to a different
 * system. Controller gives direct access to OnHitByAttack. The tests expect it to return true when
 * a hit lands and false when a dash or a shield blocks it.
 */
using UnityEngine;
using Xunit;
using static Session;

public class MechTests
{
    static MechController Controller
    {
        get { return Mech.GetComponent<MechController>(); }
    }

    /// <summary>Moves the two wires of one system's cell onto another's.</summary>
    static void Rewire(Session s, string from, string to)
    {
        // Plug 0 is moved before plug 1, and each drag ends with a frame of release.
        s.Drag(Plug(from, 0), Plug(to, 0));
        s.Drag(Plug(from, 1), Plug(to, 1));
    }

    [Fact]
    public void TheBoardWalksFliesAndFiresTheMech()
    {
        var s = new Session();
        // Before the title is passed, input does not move the Mech.
        s.Play("30 right");
        Assert.Equal(0f, Mech.position.x);

        // Starts the game by hand. 30 frames of right put the Mech between x 2.5 and 3.1 facing
        // right (positive scale x), and 2 frames of left flip the scale.
        s.Play("1 Return", "1", "1 Return", "30 right");
        Assert.InRange(Mech.position.x, 2.5f, 3.1f);
        Assert.Equal("Walk", Body);
        Assert.True(Mech.localScale.x > 0);
        s.Play("2 left");
        Assert.True(Mech.localScale.x < 0);

        // 40 frames of Fire1 lift the Mech above y 2 with the wings thrusting. 150 idle frames
        // bring it back down to the ground height of 1.1.
        s.Play("40 Fire1");
        Assert.Equal("Thrust", Find<UnimPlayer>("Mech/BodySprite/Wings/WingsSprite").CurrentAnimation.Name);
        Assert.True(Mech.position.y > 2f);
        s.Play("150");
        Assert.Equal(1.1f, Mech.position.y, 1);
        Assert.Equal("Idle", Body);

        // 60 frames of Fire2 make three bullets. All of them are behind the Mech's x because it
        // still faces left from the earlier input.
        s.Play("60 Fire2");
        BulletController[] bullets = All<BulletController>();
        Assert.Equal(3, bullets.Length);
        Assert.All(bullets, b => Assert.True(b.transform.position.x < Mech.position.x));
    }

    [Fact]
    public void APathWithoutEnergyMovesNothing()
    {
        var s = Started();
        // Dragging Energy3's plug 1 onto Shield's plug 0 leaves move-left at level 0. Left then
        // does nothing, while right still works.
        s.Drag(Plug("Energy3", 1), Plug("Shield", 0));
        Assert.Equal(0f, Board.GetActionLevel(MechController.Actions.MOVE_LEFT));
        s.Play("30 left");
        Assert.Equal(0f, Mech.position.x, 2);
        s.Play("30 right");
        Assert.True(Mech.position.x > 2f);
    }

    [Fact]
    public void AGrenadeChargedOneToThreeSecondsIsThrownAndItsBlastHitsEnemies()
    {
        var s = Started();
        // Grenade takes the gun's wiring, so grenade has level 1 and shoot has 0.
        Rewire(s, "Gun", "Grenade");
        Assert.Equal(1f, Board.GetActionLevel(MechController.Actions.GRENADE));
        Assert.Equal(0f, Board.GetActionLevel(MechController.Actions.SHOOT));

        // Half a second of charge throws nothing, and 1.5 seconds throws one grenade.
        s.Play("30 Fire2", "1");
        Assert.Empty(All<GrenadeController>());
        s.Play("90 Fire2", "1");
        GrenadeController grenade = Assert.Single(All<GrenadeController>());
        s.Play("100");
        // Places two enemies half a unit past the grenade. Within 2 frames the grenade has become
        // one explosion and the camera ripple has started, and 10 frames later an enemy has been
        // lifted above y 0.8.
        EnemyController enemy = Enemy(grenade.transform.position.x + 0.5f);
        Enemy(grenade.transform.position.x + 0.5f);
        s.Play("2");
        Assert.Empty(All<GrenadeController>());
        Assert.Single(All<GrenadeExplosionController>());
        Assert.True(Find<RippleEffect>("Main Camera").startTime > 0f);
        s.Play("10");
        Assert.True(enemy.transform.position.y > 0.8f);
        s.Play("40");
        Assert.Empty(All<GrenadeExplosionController>());

        // Holding Fire2 for 200 frames leaves exactly one grenade.
        s.Play("200 Fire2");
        Assert.Single(All<GrenadeController>());

        // A hit after more than a second of charge drops the grenade without a throw.
        s.Play("130", "70 Fire2");
        // 70 frames is more than a second of charge, so the hit lands and the following release
        // throws nothing.
        Assert.True(Controller.OnHitByAttack(Vector2.zero));
        s.Play("1 Fire2", "1");
        Assert.Empty(All<GrenadeController>());
    }

    [Fact]
    public void AChargedDashRushesBlocksHitsAndKnocksEnemiesBack()
    {
        var s = Started();
        Rewire(s, "Jump", "Dash");
        // The enemy at x 3.5 stands in the dash's path.
        EnemyController enemy = Enemy(3.5f);
        // 70 frames of charge alone is not a dash. It starts within 3 frames of release at
        // Tuning's speed for level 1, and it blocks hits.
        s.Play("70 Fire1");
        Assert.NotEqual("Dash", Body);
        s.Play("3");
        Assert.Equal("Dash", Body);
        Assert.Equal(Tuning.GetDashSpeedFromLevel(1f), Mech.GetComponent<Rigidbody2D>().velocity.x);
        Assert.False(Controller.OnHitByAttack(Vector2.zero));
        // After 30 frames the enemy has been knocked upward and the Mech stands idle between x 5
        // and 7.
        s.Play("30");
        Assert.True(enemy.transform.position.y > 0.8f);
        Assert.Equal("Idle", Body);
        Assert.InRange(Mech.position.x, 5f, 7f);

        // A hit while a full charge is held drops it: the stun is not cut short by a dash.
        s.Play("70 Fire1");
        Assert.True(Controller.OnHitByAttack(Vector2.zero));
        // Releasing after the hit ends in AirStun rather than Dash.
        s.Play("3 Fire1", "3");
        Assert.Equal("AirStun", Body);
    }

    [Fact]
    public void AChargedShieldBlocksHitsForItsDuration()
    {
        var s = Started();
        Rewire(s, "Jump", "Shield");
        SpriteRenderer shield = Find<SpriteRenderer>("Mech/ShieldSprite");
        // After 60 frames of charge the shield is drawn at about a quarter of its scale. After 70
        // more it is at full scale and blocks a hit.
        s.Play("60 Fire1");
        Assert.True(shield.enabled);
        Assert.Equal(0.25f, shield.transform.localScale.x, 1);
        s.Play("70 Fire1");
        Assert.Equal(1f, shield.transform.localScale.x);
        Assert.False(Controller.OnHitByAttack(Vector2.zero));
        // Once released, the shield is gone within 251 frames, and hits land again.
        s.Play("1", "250");
        Assert.False(shield.enabled);
        Assert.True(Controller.OnHitByAttack(Vector2.zero));
    }

    [Fact]
    public void RepairHeldAtACoreRestoresItsHealth()
    {
        var s = Started();
        Rewire(s, "Jump", "Repair");
        ProtectPointController core = Find<ProtectPointController>("EngineCore1");
        // Six hits take the core from 1 to 0.7 (six of twenty hits gone) and print its 75%
        // warning. 70 frames of repair at the core's x of -12 bring it up to 0.8.
        for (int i = 0; i < 6; i++)
        {
            core.OnHitByAttack();
        }
        Assert.Contains("DANGER: <Core Alpha> is under attack!\nDANGER: <Core Alpha> now at 75% integrity!\n", s.Screen);
        Mech.position = new Vector3(-12f, 1.1f, 0f);
        s.Play("5", "70 Fire1");
        Assert.Contains("Repairing <Core Alpha> at 75%", s.Screen);
        Assert.Equal(0.8f, core.GetHealthPerc(), 2);
        Assert.True(GameObject.Find("Mech").transform.Find("PlayerRepairPs").gameObject.activeInHierarchy);
    }

    [Fact]
    public void AnEnemyShotStunsTheMechFlickersItAndDisablesACell()
    {
        var s = Started();
        Enemy(-5f);
        string before = s.Screen;
        bool flickered = false;
        // Waits up to 120 frames for the enemy at x -5 to shoot and stun the Mech. The stun
        // damages exactly one cell and prints that system's warning.
        for (int i = 0; i < 120 && Body != "AirStun"; i++)
        {
            s.Play("1");
        }
        Assert.Equal("AirStun", Body);
        Assert.Matches(@"WARNING: \[\w+\] system has been disabled!", s.Screen);
        Assert.Single(Board.m_cells, c => c.GetState() == CircuitState.DAMAGED);
        // The body's green dropping below 0.9 on any frame of the stun counts as the flicker.
        for (int i = 0; i < 150 && Body.Contains("Stun"); i++)
        {
            s.Play("1");
            flickered |= BodyColour.g < 0.9f;
        }
        Assert.True(flickered);
        // Up after the stun but still invincible: a second shot damages nothing
        Assert.False(Controller.OnHitByAttack(Vector2.zero));
        // 40 frames later the Mech is past x 1, stands idle and is white again.
        s.Play("40");
        Assert.Single(Board.m_cells, c => c.GetState() == CircuitState.DAMAGED);
        Assert.True(Mech.position.x > 1f);
        Assert.Equal("Idle", Body);
        Assert.Equal(Color.white, BodyColour);
        float x = Mech.position.x;
        // 60 frames walking left move it more than 4 units and end in a new stun.
        s.Play("60 left");
        Assert.True(Mech.position.x < x - 4f);
        // The enemy's next shot, after the invincibility, damages a second cell
        Assert.Equal("AirStun", Body);
        Assert.Equal(2, System.Array.FindAll(Board.m_cells, c => c.GetState() == CircuitState.DAMAGED).Length);
    }

    [Fact]
    public void TheCameraFollowsTheMechShakesOnLandingAndTheBackgroundFollowsIt()
    {
        var s = Started();
        // The camera holds an offset of (-5, -1, -10) from the Mech, compared through ToString,
        // which rounds. The background sits at half the camera's x and y.
        s.Play("30 right", "5");
        Transform camera = GameObject.Find("Main Camera").transform;
        Vector3 offset = camera.position - Mech.position;
        Assert.Equal(new Vector3(-5f, -1f, -10f).ToString(), offset.ToString());
        Assert.Equal((Vector2)camera.position * 0.5f, (Vector2)GameObject.Find("Background").transform.position);

        float shake = 0f;
        s.Play("30 Fire1");
        // Tracks the largest x-y drift from that offset over 150 frames after a jump. A drift
        // above 0.01 counts as a shake, and afterwards the camera settles back to the same offset.
        for (int i = 0; i < 150; i++)
        {
            s.Play("1");
            shake = Mathf.Max(shake, ((Vector2)(camera.position - Mech.position - offset)).magnitude);
        }
        Assert.True(shake > 0.01f);
        Assert.Equal(offset.ToString(), (camera.position - Mech.position).ToString());
    }
}
