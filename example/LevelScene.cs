using System.Collections.Generic;
using UnityEngine;
using static SceneBuilder;

/// <summary>
/// The Level scene as the editor would have saved it. The arena runs from x -30 to 30 with its ground at y 0;
/// the circuit board sits away from it, centred on (100, 0), seen by its own camera at 50 pixels a unit.
/// </summary>
public static class LevelScene
{
    public static readonly Vector2 BoardCentre = new Vector2(100f, 0f);

    // Cells of the board, by row and column: (name, type, action)
    static readonly (string, CellType, MechController.Actions)[,] Cells =
    {
        { ("Left", CellType.LEFT, MechController.Actions.MOVE_LEFT), ("Right", CellType.RIGHT, MechController.Actions.MOVE_RIGHT), ("Gun", CellType.GUN, MechController.Actions.SHOOT), ("Jump", CellType.JUMP, MechController.Actions.JUMP), ("Grenade", CellType.GRENADE, MechController.Actions.GRENADE) },
        { Energy(3), Energy(2), Energy(1), Energy(0), ("Repair", CellType.REPAIR, MechController.Actions.REPAIR) },
        { Energy(4), Energy(5), Energy(6), Energy(7), ("Dash", CellType.DASH, MechController.Actions.DASH) },
        { Energy(8), Energy(9), Energy(10), Energy(11), ("Shield", CellType.SHIELD, MechController.Actions.SHIELD) },
    };

    static (string, CellType, MechController.Actions) Energy(int i)
    {
        return ("Energy" + i, CellType.ENERGY, MechController.Actions.NONE);
    }

    public static void Build()
    {
        GameObject level = Object("Level");
        LevelController levelController = level.AddComponent<LevelController>();

        GameObject cameraObject = Object("Main Camera");
        cameraObject.tag = "MainCamera";
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographicSize = 7.5f;
        cameraObject.AddComponent<CameraController>();
        cameraObject.AddComponent<Shake>();
        cameraObject.AddComponent<RippleEffect>();

        GameObject background = Object("Background");
        Sprite(background);
        FollowCameraScript follow = background.AddComponent<FollowCameraScript>();
        follow.camera = cameraObject;
        follow.multiplier = 0.5f;

        GameObject title = Object("TitleScreen", cameraObject);
        title.AddComponent<TitleScreen>().m_level = levelController;
        foreach (string part in new[] { "bg", "p1", "p2", "help" })
        {
            Sprite(Object(part, title));
        }

        CircuitController board = BuildBoard();
        levelController.mCircuitBoard = board;

        GameObject ground = Object("Ground", null, 0f, -1f, "Ground");
        Box(ground, 64f, 2f);
        Box(Object("WallLeft", null, -31f, 10f, "Ground"), 2f, 20f);
        Box(Object("WallRight", null, 31f, 10f, "Ground"), 2f, 20f);

        BuildMech(board);

        BuildCore("EngineCore1", "Core Alpha", -12f, board);
        BuildCore("EngineCore2", "Core Beta", 12f, board);

        GameObject enemy = EnemyPrefab();
        Object("SpawnerLeft", null, -18f, 6f).AddComponent<EnemySpawnerController>().EnemyPrefab = enemy;
        Object("SpawnerRight", null, 22f, 6f).AddComponent<EnemySpawnerController>().EnemyPrefab = enemy;

        GameObject recycler = Object("EnemyRecycler", null, -29f, 1f, "Recycler");
        Box(recycler, 1f, 2f, true);
        recycler.AddComponent<EnemyRecycler>();
    }

    /// <summary>Screen pixel of a board position, for aiming the mouse.</summary>
    public static Vector2 BoardToScreen(float x, float y)
    {
        return new Vector2(400f + 50f * x, 300f + 50f * y);
    }

    static CircuitController BuildBoard()
    {
        GameObject boardObject = Object("CircuitBoard", null, BoardCentre.x, BoardCentre.y);
        CircuitController board = boardObject.AddComponent<CircuitController>();

        GameObject boardCamera = Object("BoardCamera", boardObject);
        boardCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
        board.m_camera = boardCamera.AddComponent<Camera>();
        board.m_camera.orthographicSize = 6f;
        board.m_camera.pixelWidth = 800;
        board.m_camera.pixelHeight = 600;

        GameObject console = Object("Console", boardObject, 0f, -5.5f);
        Object("text", console).AddComponent<TextMesh>();
        Object("text", Object("HUD", console)).AddComponent<TextMesh>();
        board.m_console = console.AddComponent<Console>();

        SpriteAnimator.Clip[] clips = LightClips();
        string[] buttonNames = { "ButtonLeft", "ButtonRight", "ButtonB", "ButtonA" };
        board.m_buttons = new CircuitButton[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject buttonObject = Object(buttonNames[i], boardObject, -6f + 3f * i, 4.5f);
            Sprite(buttonObject);
            buttonObject.AddComponent<SpriteAnimator>().m_clips = clips;
            CircuitButton button = buttonObject.AddComponent<CircuitButton>();
            button.m_type = (ButtonType)i;
            button.m_plug = Plug(buttonObject, 0f, -0.8f);
            board.m_buttons[i] = button;
        }

        var cells = new List<CircuitCell>();
        for (int row = 0; row < Cells.GetLength(0); row++)
        {
            for (int column = 0; column < Cells.GetLength(1); column++)
            {
                (string name, CellType type, MechController.Actions action) = Cells[row, column];
                GameObject cellObject = Object(name, boardObject, -6f + 3f * column, 2f - 2f * row);
                Sprite(cellObject);
                cellObject.AddComponent<SpriteAnimator>().m_clips = clips;
                CircuitCell cell = cellObject.AddComponent<CircuitCell>();
                cell.m_type = type;
                cell.m_actionType = action;
                cell.m_plugs = new[] { Plug(cellObject, -0.6f, 0f), Plug(cellObject, 0.6f, 0f) };
                cell.Electricuted = Object("Electricuted", cellObject).AddComponent<ParticleSystem>();
                GameObject label = Object("Label", cellObject, 0f, 0.7f);
                label.AddComponent<TextMesh>();
                label.AddComponent<MeshRenderer>();
                GameObject ring = Object("Ring", cellObject);
                Sprite(ring);
                cell.repairProgress = ring.AddComponent<LoadingRing>();
                cells.Add(cell);
            }
        }
        // Action cells first, then the energy cells in order
        cells.Sort((a, b) => Order(a).CompareTo(Order(b)));
        board.m_cells = cells.ToArray();

        GameObject segment = Prefab("WireSegment");
        // No joints are solved, so the rope's links stay where they are laid
        Body(segment, 0f, true);
        segment.AddComponent<HingeJoint2D>();
        board.m_wires = new CircuitWire[12];
        for (int i = 0; i < 12; i++)
        {
            GameObject wireObject = Object("Wire" + i, boardObject);
            wireObject.AddComponent<LineRenderer>();
            CircuitWire wire = wireObject.AddComponent<CircuitWire>();
            wire.m_segmentPrefab = segment;
            wire.m_tips = new[] { Tip(wireObject, "TipA"), Tip(wireObject, "TipB") };
            board.m_wires[i] = wire;
        }
        return board;
    }

    static int Order(CircuitCell cell)
    {
        return cell.m_type == CellType.ENERGY ? 100 + int.Parse(cell.name.Substring(6)) : (int)cell.m_type;
    }

    static SpriteAnimator.Clip[] LightClips()
    {
        var clips = new List<SpriteAnimator.Clip>();
        foreach (string name in new[] { "idle", "connected", "glow", "damaged" })
        {
            clips.Add(new SpriteAnimator.Clip { m_name = name, m_frames = new[] { new Sprite { name = name + "0" }, new Sprite { name = name + "1" } } });
        }
        return clips.ToArray();
    }

    static CircuitPlug Plug(GameObject parent, float x, float y)
    {
        GameObject plug = Object("Plug", parent, x, y);
        Sprite(plug);
        return plug.AddComponent<CircuitPlug>();
    }

    static CircuitWireTip Tip(GameObject wire, string name)
    {
        GameObject tip = Object(name, wire);
        Body(tip, 0f, true);
        tip.AddComponent<HingeJoint2D>();
        Sprite(tip);
        return tip.AddComponent<CircuitWireTip>();
    }

    static void BuildMech(CircuitController board)
    {
        GameObject mech = Object("Mech", null, 0f, 1.1f, "Player");
        Body(mech);
        mech.AddComponent<Flippable>();
        Pausable pausable = mech.AddComponent<Pausable>();
        MechController controller = mech.AddComponent<MechController>();
        pausable.m_scriptToPause = controller;
        controller.CircuitBoard = board;
        controller.BulletPrefab = BulletPrefab();
        controller.GrenadePrefab = GrenadePrefab();

        GameObject body = Object("BodySprite", mech);
        Unim(body, "MechBody");
        GameObject gunArm = Object("GunArm", body, 0.3f, 0f);
        Unim(Object("GunArmSprite", gunArm), "MechGunArm");
        GameObject gunBarrel = Object("GunBarrel", gunArm, 1.0f, -0.1f);
        controller.gunBlastPS = Object("GunBlastPS", gunBarrel).AddComponent<ParticleSystem>();
        GameObject grenadeArm = Object("GrenadeArm", body, -0.2f, 0.4f);
        Unim(Object("GrenadeArmSprite", grenadeArm), "MechGrenadeArm");
        Object("GrenadeBarrel", grenadeArm, 0.6f, 0.4f);
        Unim(Object("WingsSprite", Object("Wings", body, -0.5f, 0.3f)), "MechWings");

        Box(Object("HitBox", mech, 0f, 0.1f, "Player"), 1.6f, 1.8f);
        Box(Object("Feet", mech, 0f, -0.95f, "Player"), 1.4f, 0.3f);
        Box(Object("FeetAttackBox", mech, 0f, -1.1f, "PlayerAttack"), 1.6f, 0.6f, true);
        Box(Object("DashAttackBox", mech, 0.4f, 0f, "PlayerAttack"), 2.2f, 2f, true);
        // Hidden until the shield charges
        Sprite(Object("ShieldSprite", mech, 0f, 0.2f)).enabled = false;
        Object("PlayerRepairPs", mech).AddComponent<ParticleSystem>();
        controller.DashChargePS = Object("DashChargePS", mech).AddComponent<ParticleSystem>();
        controller.DashChargedPS = Object("DashChargedPS", mech).AddComponent<ParticleSystem>();
        controller.DashPS = Object("DashPS", mech).AddComponent<ParticleSystem>();
    }

    static void BuildCore(string objectName, string coreName, float x, CircuitController board)
    {
        GameObject core = Object(objectName, null, x, 0f);
        ProtectPointController controller = core.AddComponent<ProtectPointController>();
        controller.name = coreName;
        controller.circuitBoard = board;
        Box(Object("HitBox", core, 0f, 1.5f, "ProtectPoint"), 2f, 3f, true);
        Unim(Object("Sprite", core, 0f, 1.5f), "EngineCore");
    }

    static GameObject BulletPrefab()
    {
        GameObject bullet = Prefab("Bullet", "PlayerAttack");
        Body(bullet, 0f);
        Circle(bullet, 0.15f, true);
        bullet.AddComponent<BulletController>();
        return bullet;
    }

    static GameObject GrenadePrefab()
    {
        GameObject explosion = Prefab("GrenadeExplosion", "PlayerAttack");
        // A body of its own, so that its child collider's triggers reach the controller
        Body(explosion, 0f, true);
        explosion.AddComponent<GrenadeExplosionController>();
        Circle(Object("Collider", explosion, 0f, 0f, "PlayerAttack"), 0.5f, true);

        GameObject grenade = Prefab("Grenade", "PlayerAttack");
        Body(grenade);
        Circle(grenade, 0.25f);
        GrenadeController controller = grenade.AddComponent<GrenadeController>();
        controller.LaunchVelocity = new Vector2(6f, 6f);
        controller.ExplosionPrefab = explosion;
        return grenade;
    }

    static GameObject EnemyPrefab()
    {
        GameObject projectile = Prefab("EnemyProjectile", "EnemyAttack");
        Body(projectile, 0.6f);
        Circle(projectile, 0.2f, true);
        projectile.AddComponent<EnemyProjectileController>();

        GameObject enemy = Prefab("Enemy", "Enemy");
        Body(enemy);
        enemy.AddComponent<Flippable>();
        Pausable pausable = enemy.AddComponent<Pausable>();
        EnemyController controller = enemy.AddComponent<EnemyController>();
        pausable.m_scriptToPause = controller;
        controller.Projectile = projectile;
        controller.deathPS = Prefab("EnemyDeathPS");
        controller.deathPS.AddComponent<ParticleSystem>();
        controller.moveSpeed = 3f;
        Unim(Object("Sprite", enemy), "Enemy");
        Object("GunBarrel", enemy, 0.6f, 0.2f);
        Box(Object("Collider", enemy, 0f, 0f, "Enemy"), 1f, 1.4f);
        return enemy;
    }
}
