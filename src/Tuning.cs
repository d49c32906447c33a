/// <summary>
/// Game balance. A level is a path's energy per action (0.5, 1, 1.5, 2 ...); more energy makes a system
/// stronger or quicker.
/// </summary>
public static class Tuning
{
    public const float DASH_CHARGE_TIME = 1.0f;
    public const float DASH_DURATION = 0.3f;
    public const float INVICIBILITY_TIME = 2.0f;
    public const float CIRCUIT_REPAIR_TIME = 5.0f;
    public const int MAX_ENEMIES = 5;
    public const float ENEMY_SPAWN_PERIOD = 8.0f;

    // Units per second: level 1 crosses a 27 unit wide screen in about 4.5 s
    public static float GetRunSpeedFromLevel(float level)
    {
        return 3.0f + 3.0f * level;
    }

    // At level 1 the thrust beats gravity even when halved in the air
    public static float GetJetpackAccelerationFromLevel(float level)
    {
        return 15.0f + 10.0f * level;
    }

    // Seconds between bullets
    public static float GetBulletPeriodFromLevel(float level)
    {
        return 0.4f / level;
    }

    public static float GetGrenadeRadiusFromLevel(float level)
    {
        return 2.0f + 2.0f * level;
    }

    public static float GetGrenadeDamageFromLevel(float level)
    {
        return 3.0f * level;
    }

    public static float GetDashSpeedFromLevel(float level)
    {
        return 15.0f + 5.0f * level;
    }

    // Seconds per point of core health restored
    public static float GetRepairPeriodFromLevel(float level)
    {
        return 1.0f / level;
    }

    public static float GetShieldChargeTimeFromLevel(float level)
    {
        return 2.0f / level;
    }

    public static float GetShieldDurationFromLevel(float level)
    {
        return 2.0f + 2.0f * level;
    }
}
