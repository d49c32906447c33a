/*
 * Runs a player mech whose every ability is read from a CircuitController: each action has a
 * pressed flag and a numeric level, and a level of zero disables the action. Each frame Update
 * handles dash charging, then runs the body, gun arm and grenade arm state machines, repair and
 * shield, and then applies hit flashing, jetpack lift, walk animation speed, wing animation and
 * attack boxes. The state machines read a "next state" field that Update, OnHitByAttack and
 * OnDeath write. The switch happens when the owning update runs, and it resets that state's timer
 * to zero, which each state uses to run its entry actions once. All timers advance by
 * TimeScaleManager's delta time, and a hit state makes every action read as not pressed.
 */
using UnityEngine;

public class MechController : MonoBehaviour
{
    /// <summary>
    /// MOVE_LEFT to SHIELD take the values 0 to 7, so TOTAL equals 8, the count of real actions,
    /// and NONE sits outside that range at -1.
    /// </summary>
    public enum Actions {NONE = -1, MOVE_LEFT, MOVE_RIGHT, JUMP, SHOOT, GRENADE, REPAIR, DASH, SHIELD, TOTAL}

    /// <summary>
    /// AirbornHurt, Hurt and Dead count as hit states, which block input and incoming hits.
    /// </summary>
    private enum MechState {Idle, Walking, Hurt, Airborn, AirbornHurt, Dash, Dead }
    private enum GunArmState { Idle, Shooting }
    private enum GrenadeArmState { Idle, Shooting, Charging }
    
    public GameObject BulletPrefab;
    public GameObject GrenadePrefab;

    public ParticleSystem gunBlastPS;    //Particles emitted when gun is fired

    public ParticleSystem DashChargePS;  //Particles emitted while Dash is charging
    /// <summary>
    /// Switched off and back on each time a dash charge completes, so its object is re-enabled once
    /// per charge.
    /// </summary>
    public ParticleSystem DashChargedPS;
    public ParticleSystem DashPS;
    
    /// <summary>
    /// The only input source: when it is unset, every action has level 0 and is never pressed.
    /// </summary>
    public CircuitController CircuitBoard;

    //COmponents
    private UnimPlayer mBodyAnimator;
    private UnimPlayer mGunAnimator;
    private UnimPlayer mGrenadeAnimator;
    private UnimPlayer mWingsAnimator;
    
    private Flippable mFlippable;
    private Rigidbody2D mBody;
    private Transform mGunBarrel;
    private Transform mGrenadeBarrel;
    private BoxCollider2D mFeet;
    private BoxCollider2D mFeetAttackBox;
    private BoxCollider2D mDashAttackBox;
    private SpriteRenderer mShieldRenderer;
    private GameObject mRepairPS;

    private CameraController mCamera;

    //States
    private MechState mMechState = MechState.Idle;
    private MechState mPrevMechState = MechState.Idle;
    private MechState mNextMechState = MechState.Idle;
    /// <summary>
    /// Seconds spent in the current body state. It is exactly zero on the first update after a
    /// switch, which each state's entry block tests.
    /// </summary>
    private float mMechStateTimer = 0;

    private GunArmState mGunState = GunArmState.Idle;
    private GunArmState mNextGunState = GunArmState.Idle;
    private float mGunStateTimer = 0;

    private float mDashChargeTimer = 0;                  // Zero if not charging
        
    private GrenadeArmState mGrenadeState = GrenadeArmState.Idle;
    private GrenadeArmState mNextGrenadeState = GrenadeArmState.Idle;
    private float mGrenadeStateTimer = 0;

    /// <summary>
    /// Grows every frame, even while the gun is idle, so the first shot after a pause fires at once
    /// if the cooldown has already passed.
    /// </summary>
    private float timeSinceShot = 0f;
    /// <summary>
    /// Seconds since the last accepted hit, compared with Tuning.INVICIBILITY_TIME for both the
    /// flash and hit immunity.
    /// </summary>
    private float timeSinceHit = 0f;

    /// <summary>
    /// Only advances while repair is held and is reset to zero on each repair tick.
    /// </summary>
    private float mTimeSinceRepair = 0f;
    private float mShieldChargeTimer = 0f;
    private float mShieldedTimer = 0f;
    
    private bool mIsGrounded = false;
    private bool mIsShielded = false;
    
    /// <summary>
    /// Set by entering a protect point trigger and cleared only when leaving that same point.
    /// </summary>
    private ProtectPointController mCurrentProtectPoint = null;

    private bool prevInInvincibility = false;
    private bool inInvincibility = false;
    /// <summary>
    /// Red stays at 1 while the invincibility flash rewrites green and blue, which gives a pulsing
    /// red tint.
    /// </summary>
    private Color tmpColor = Color.white;

    private bool isDashCharged = false;
    /// <summary>
    /// Raised on entering Hurt or Dead, and lowered by the EndHurtState callback or when Hurt ends.
    /// </summary>
    private bool isHurtState = false;


    void Start()
    {
        //Components
        mBodyAnimator = transform.Find("BodySprite").GetComponent<UnimPlayer>();
        mGrenadeAnimator = transform.Find("BodySprite/GrenadeArm/GrenadeArmSprite").GetComponent<UnimPlayer>();
        mGunAnimator = transform.Find("BodySprite/GunArm/GunArmSprite").GetComponent<UnimPlayer>();
        mWingsAnimator = transform.Find("BodySprite/Wings/WingsSprite").GetComponent<UnimPlayer>();
        mWingsAnimator.PlayAnimation("Idle", UnimPlayer.PlayType.Loop);

        mFlippable = transform.GetComponent<Flippable>();
        mBody = GetComponent<Rigidbody2D>();
        mGunBarrel = transform.Find("BodySprite/GunArm/GunBarrel");
        mGrenadeBarrel = transform.Find("BodySprite/GrenadeArm/GrenadeBarrel");
        mFeet = transform.Find("Feet").GetComponent<BoxCollider2D>();
        mFeetAttackBox = transform.Find("FeetAttackBox").GetComponent<BoxCollider2D>();
        mDashAttackBox = transform.Find("DashAttackBox").GetComponent<BoxCollider2D>();
        mShieldRenderer = transform.Find("ShieldSprite").GetComponent<SpriteRenderer>();
        
        // The main camera must carry a CameraController, because landing and firing call SetShake
        // on it.
        mCamera = Camera.main.GetComponent<CameraController>();

        // Starting at float.MaxValue means the mech is not invincible at spawn. Adding delta time
        // to MaxValue leaves it at MaxValue rather than overflowing.
        timeSinceHit = float.MaxValue;
        // Starting at MaxValue makes the first repair tick fire on the first frame repair is held.
        mTimeSinceRepair = float.MaxValue;

        //States
        mMechState = MechState.Idle;
        mPrevMechState = MechState.Idle;
        mNextMechState = MechState.Idle;
        mMechStateTimer = 0f;
            
        mGunState = GunArmState.Idle;
        mNextGunState = GunArmState.Idle;
        mGunStateTimer = 0f;
        mGunAnimator.PlayAnimation("Disabled", UnimPlayer.PlayType.Loop);

        mGrenadeState = GrenadeArmState.Idle;
        mNextGrenadeState = GrenadeArmState.Idle;
        mGrenadeStateTimer = 0f;
        mGrenadeAnimator.PlayAnimation("Disabled", UnimPlayer.PlayType.Loop);       

        mWingsAnimator.PlayAnimation("Disabeled", UnimPlayer.PlayType.Loop);
        
        mRepairPS = transform.Find("PlayerRepairPs").gameObject;

        mDashChargeTimer = 0f;

        mIsShielded = false;

        // All dash particle objects stay hidden until a dash charge begins.
        DashChargePS.gameObject.SetActive(false);
        DashChargedPS.gameObject.SetActive(false);
        DashPS.gameObject.SetActive(false);
    }


    void Update()
    {        
        timeSinceHit += TimeScaleManager.getInstance().GetDeltaTime();
        // Holding dash charges the timer. The isDashCharged flag makes the charged tint and the
        // charged particles fire once per charge, not every frame past the threshold.
        if(IsActionPressed(Actions.DASH) && !GetIsInHitState())
        {
            DashChargePS.gameObject.SetActive(true);
            mDashChargeTimer += TimeScaleManager.getInstance().GetDeltaTime();
            if (mDashChargeTimer >= Tuning.DASH_CHARGE_TIME && !isDashCharged)
            {
                // Deactivating and then reactivating the object re-enables the charged effect even
                // if it was left active by an earlier charge.
                DashChargedPS.gameObject.SetActive(false);
                DashChargedPS.gameObject.SetActive(true);
                isDashCharged = true;
                mBodyAnimator.SetAnimationFillColour(new Color(1, 0.3f, 0.5f, 1.00f), true, Unim.ColorOperationType.Overwrite);
            }
        }
        else
        {
            // The dash fires on release, not when the charge completes, so holding the button
            // keeps the charge without dashing. A stun or death drops the charge without a dash.
            if (mDashChargeTimer >= Tuning.DASH_CHARGE_TIME && !GetIsInHitState())
            {
                mBodyAnimator.ResetAnimationColorOffset();
                // UpdateMechState runs a few lines below, so the dash starts on this same frame.
                mNextMechState = MechState.Dash;
            }
            isDashCharged = false;
            DashChargePS.gameObject.SetActive(false);
            mDashChargeTimer = 0f;
        }

        // Order matters: the body state runs before the arms and shield, so a state switch made
        // here (such as entering a hit state) already affects their IsActionPressed checks this
        // frame.
        UpdateMechState();
        UpdateGunArmState();
        UpdateGrenadeArmState();
        UpdateRepairing();
        UpdateShield();
        
        // Green and blue follow sin(t*10)/3 + 0.7, which swings between about 0.37 and 1.03. The
        // inInvincibility flag makes the reset to white happen only once when the window ends.
        if (timeSinceHit < Tuning.INVICIBILITY_TIME)
        {
            inInvincibility = true;
            tmpColor.g = tmpColor.b = Mathf.Sin(Time.time * 10) / 3 + 0.7f;
            mBodyAnimator.SetAnimationFillColour(tmpColor, false, Unim.ColorOperationType.Overwrite);
        }
        else if(inInvincibility)
        {
            mBodyAnimator.SetAnimationFillColour(Color.white, false, Unim.ColorOperationType.Overwrite);
            inInvincibility = false;
        }

        // Jetpack lift is added to the vertical velocity by hand each frame, on top of whatever
        // the Rigidbody2D's gravity does.
        setYVelocity(mBody.velocity.y + GetYAcceleration() * TimeScaleManager.getInstance().GetDeltaTime());
        
        //Do ani speed

        if (mBodyAnimator.CurrentAnimation != null && (mBodyAnimator.CurrentAnimation.Name == "Walk" || mBodyAnimator.CurrentAnimation.Name == "WalkStart"))
        {
            if (GetMoveVelocity() > 0)
            {
                // The walk frame rate scales with the move level, e.g. level 2 gives 300 * 2 / 2 =
                // 300 and level 0.5 gives 75. The cast truncates the product, not the level.
                mBodyAnimator.SetFrameRate((int)(300 * GetActionLevel(Actions.MOVE_RIGHT) / 2));
            }
            else if (GetMoveVelocity() < 0)
            {
                mBodyAnimator.SetFrameRate((int)(300 * GetActionLevel(Actions.MOVE_LEFT) / 2));
            }
        }
        else
        {
            // Every body animation other than the walk clips runs at a fixed 30 frames per second.
            mBodyAnimator.SetFrameRate(30);
        }

        if (mWingsAnimator.CurrentAnimation != null)
        {
            // Wing logic: pressing jump shows Thrust, a jump level of zero plays the disable
            // sequence, and an equipped but unpressed jetpack plays the enable transition if the
            // wings are disabled, otherwise Idle. Transition clips are left to finish because
            // their queued loop follows them.
            if(IsActionPressed(Actions.JUMP))
            {
                if(mWingsAnimator.CurrentAnimation.Name != "Thrust")
                {
                    mWingsAnimator.PlayAnimation("Thrust", UnimPlayer.PlayType.Loop);
                }
            }
            else if(GetActionLevel(Actions.JUMP) == 0)
            {
                if (mWingsAnimator.CurrentAnimation.Name != "Disabeled" 
                    && mWingsAnimator.CurrentAnimation.Name != "EnabledToDisabled")
                {
                    mWingsAnimator.PlayAnimation("EnabledToDisabled", UnimPlayer.PlayType.PlayOnce);
                    mWingsAnimator.QueueAnimation("Disabeled", UnimPlayer.PlayType.Loop);
                }
            }
            else if(mWingsAnimator.CurrentAnimation.Name == "Disabeled"
                || mWingsAnimator.CurrentAnimation.Name == "EnabledToDisabled")
            {
                mWingsAnimator.PlayAnimation("DisabledToEnabled", UnimPlayer.PlayType.PlayOnce);
                mWingsAnimator.QueueAnimation("Idle", UnimPlayer.PlayType.Loop);
            }
            else if(mWingsAnimator.CurrentAnimation.Name != "DisabledToEnabled")
            {
                mWingsAnimator.PlayAnimation("Idle", UnimPlayer.PlayType.Loop);
            }
        }

      
        //Enable feet attack box if player is falling downwards (and not grounded)
        if(!GetIsGrounded() && mBody.velocity.y < -10f)
        {
            mFeetAttackBox.enabled = true;
        }
        else
        {
            mFeetAttackBox.enabled = false;
        }

        // The dash hitbox exists only while the body is in the Dash state.
        mDashAttackBox.enabled = mMechState == MechState.Dash;
    }

    private void UpdateMechState()
    {
        // Switches requested by Update or the hit and death callbacks take effect here, before the
        // state body runs, so a new state's entry block runs on the same frame. Switches requested
        // inside this method apply on the next frame, and the last write wins.
        if(mMechState != mNextMechState)
        {
            mMechState = mNextMechState;
            mMechStateTimer = 0f;
        }

        if(mMechState == MechState.Idle)
        {
            if(mMechStateTimer == 0f)
            {
                // Idle is entered after walking, landing, hurting and dashing alike, so every
                // entry plays the Walk End clip before looping Idle.
                mBodyAnimator.PlayAnimation("Walk End", UnimPlayer.PlayType.PlayOnce);
                mBodyAnimator.QueueAnimation("Idle", UnimPlayer.PlayType.Loop);
            }

            SetXVelocity(0);

            if(GetMoveVelocity() != 0)
            {
                mNextMechState = MechState.Walking;
            }

            // Checked after the move check, so losing the ground overrides a pending switch to
            // Walking.
            if(!GetIsGrounded())
            {
                mNextMechState = MechState.Airborn;
            }
        }
        else if (mMechState == MechState.Walking)
        {
            if (mMechStateTimer == 0f)
            {
                mBodyAnimator.PlayAnimation("WalkStart", UnimPlayer.PlayType.PlayOnce);
                mBodyAnimator.QueueAnimation("Walk", UnimPlayer.PlayType.Loop);
            }

            if (GetMoveVelocity() == 0)
            {
                mNextMechState = MechState.Idle;
            }
            else
            {
                mFlippable.CheckFlip(Mathf.Sign(GetMoveVelocity()));
                SetXVelocity(GetMoveVelocity());
            }

            if (!GetIsGrounded())
            {
                mNextMechState = MechState.Airborn;
            }
        }
        else if (mMechState == MechState.Airborn)
        {
            if (GetIsGrounded())
            {
                // Landing shakes the camera by 0.15 and returns to Idle, which then switches to
                // Walking if movement is held.
                mCamera.SetShake(0.15f);
                mNextMechState = MechState.Idle;
            }
            else
            {
                SetXVelocity(GetMoveVelocity());
                if(Mathf.Abs(GetMoveVelocity()) > 0)
                {
                    mFlippable.CheckFlip(Mathf.Sign(GetMoveVelocity()));
                }

                // Vertical speeds between -0.3 and 0.3 leave the current air animation unchanged,
                // which avoids flicker at the top of an arc.
                if (mBody.velocity.y > 0.3f)
                {
                    if(mBodyAnimator.CurrentAnimation.Name != "RiseLoop" && mBodyAnimator.CurrentAnimation.Name != "GroundToRise")
                    {
                        mBodyAnimator.PlayAnimation("GroundToRise", UnimPlayer.PlayType.PlayOnce);
                        mBodyAnimator.QueueAnimation("RiseLoop", UnimPlayer.PlayType.Loop);
                    }
                }
                else if(mBody.velocity.y < -0.3f && mBodyAnimator.CurrentAnimation.Name != "FallLoop" && mBodyAnimator.CurrentAnimation.Name != "RiseToFall")
                {
                    mBodyAnimator.PlayAnimation("RiseToFall", UnimPlayer.PlayType.PlayOnce);
                    mBodyAnimator.QueueAnimation("FallLoop", UnimPlayer.PlayType.Loop);
                }
            }
        }
        else if (mMechState == MechState.AirbornHurt)
        {
            if (mMechStateTimer == 0f)
            {
                mBodyAnimator.PlayAnimation("AirStun", UnimPlayer.PlayType.Loop);

                // Knockback launches the mech up at 6 and sideways at 6 against its facing. No
                // horizontal speed is set afterwards, so the sideways motion is left to physics
                // until landing.
                Vector2 vel = new Vector2(mFlippable.GetFacingX() * -6f, 6f);
                mBody.velocity = vel;
            }

            if(GetIsGrounded())
            {
                // Requiring a non-rising velocity stops the first frame, when the mech is still
                // touching the ground with an upward velocity of 6, from ending the knockback at
                // once.
                if(mBody.velocity.y <= 0)
                {
                    mNextMechState = MechState.Hurt;
                }
            }
        }
        else if (mMechState == MechState.Hurt)
        {
            if (mMechStateTimer == 0f)
            {
                isHurtState = true;
                mBodyAnimator.PlayAnimation("IdleToStun", UnimPlayer.PlayType.PlayOnce);
                mBodyAnimator.QueueAnimation("StunLoop", UnimPlayer.PlayType.PlayOnce);
                // EndHurtState is passed along with the final StunToIdle clip, and it clears
                // isHurtState.
                mBodyAnimator.QueueAnimation("StunToIdle", UnimPlayer.PlayType.PlayOnce, 0, -1, null, EndHurtState);
            }

            //Stop horizontal momentum on the ground
            mBody.velocity = new Vector2(0, mBody.velocity.y);

            // Hurt ends when the animator reports a loop or when EndHurtState has already lowered
            // the flag.
            if (mBodyAnimator.GetDidLoop() || !isHurtState)
            {
                isHurtState = false;
                mNextMechState = MechState.Idle;
            }
        }
        else if (mMechState == MechState.Dead)
        {
            // Nothing in this class moves the mech out of Dead: the dash and hit paths both refuse
            // to act in a hit state.
            if (mMechStateTimer == 0f)
            {
                isHurtState = true;
                mBodyAnimator.PlayAnimation("IdleToStun", UnimPlayer.PlayType.PlayOnce);
                mBodyAnimator.QueueAnimation("StunLoop", UnimPlayer.PlayType.PlayOnce);
            }

            mBody.velocity = new Vector2(0, mBody.velocity.y);

        }
        else if (mMechState == MechState.Dash)
        {
            DashPS.gameObject.SetActive(true);

            if (mMechStateTimer == 0f)
            {
                mBodyAnimator.PlayAnimation("Dash", UnimPlayer.PlayType.Loop);
            }

            // Horizontal speed comes from the dash level and facing, and vertical speed is zeroed
            // every frame, so the dash runs flat for Tuning.DASH_DURATION seconds.
            mBody.velocity = new Vector2(mFlippable.GetFacingX() * Tuning.GetDashSpeedFromLevel(GetActionLevel(Actions.DASH)), 0);

            if (mMechStateTimer >= Tuning.DASH_DURATION)
            {
                DashPS.gameObject.SetActive(false);
                if (GetIsGrounded())
                {
                    mNextMechState = MechState.Idle;
                }
                else
                { 
                    mNextMechState = MechState.Airborn;
                }
            }
        }

        // The timer advances after the state body runs, so entry blocks see exactly zero once. If
        // the delta time were zero, the entry block would run again on the next frame.
        mMechStateTimer += TimeScaleManager.getInstance().GetDeltaTime();
        mPrevMechState = mMechState;

    }

    private void EndHurtState()
    {
        isHurtState = false;
    }

    /// <summary>
    /// The gun arm shows an enabled or disabled pose based on the shoot level, and fires whenever
    /// the cooldown has elapsed while shoot is held. State switches apply at the end of this
    /// method, so a new state's entry runs on the next frame.
    /// </summary>
    private void UpdateGunArmState()
    {
        //Increment Timer
        timeSinceShot += TimeScaleManager.getInstance().GetDeltaTime();


        if (mGunState == GunArmState.Idle)
        {
            if(GetActionLevel(Actions.SHOOT) == 0)
            {
                if (mGunAnimator.CurrentAnimation != null && mGunAnimator.CurrentAnimation.Name != "EnabledToDisabled" && mGunAnimator.CurrentAnimation.Name != "Disabled")
                {
                    mGunAnimator.PlayAnimation("EnabledToDisabled", UnimPlayer.PlayType.PlayOnce);
                    mGunAnimator.QueueAnimation("Disabled", UnimPlayer.PlayType.Loop);
                }
            }
            else
            {
                if(mGunAnimator.CurrentAnimation != null && (mGunAnimator.CurrentAnimation.Name == "EnabledToDisabled" || mGunAnimator.CurrentAnimation.Name == "Disabled"))
                {
                    mGunAnimator.PlayAnimation("DisabledToEnabled", UnimPlayer.PlayType.PlayOnce);
                    mGunAnimator.QueueAnimation("EnabledLoop", UnimPlayer.PlayType.Loop);
                }
            }
            
            if (IsActionPressed(Actions.SHOOT))
            {
                mNextGunState = GunArmState.Shooting;
            }
        }
        else if(mGunState == GunArmState.Shooting)
        {
            if (mGunStateTimer == 0f)
            {
                mGunAnimator.PlayAnimation("EnabledLoop", UnimPlayer.PlayType.Loop);
            }

            // The cooldown is a period taken from the shoot level. Because timeSinceShot is reset
            // only when a bullet fires, holding the trigger gives one shot per period.
            if(timeSinceShot >= GetBulletCooldown())
            {
                mGunAnimator.PlayAnimation("Shoot", UnimPlayer.PlayType.PlayOnce);
                mGunAnimator.QueueAnimation("EnabledLoop", UnimPlayer.PlayType.Loop);

                FireBullet();
            }

            if (!IsActionPressed(Actions.SHOOT))
            {
                mNextGunState = GunArmState.Idle;
            }
        }

        mGunStateTimer += TimeScaleManager.getInstance().GetDeltaTime();
        if (mNextGunState != mGunState)
        {
            mGunState = mNextGunState;
            mGunStateTimer = 0f;
        }
    }

    /// <summary>
    /// The grenade charges for at least 1 second and at most 3 seconds. Releasing inside that
    /// window or reaching 3 seconds throws, and releasing earlier cancels.
    /// </summary>
    private void UpdateGrenadeArmState()
    {
        if (mGrenadeState == GrenadeArmState.Idle)
        {
            if (GetActionLevel(Actions.GRENADE) == 0)
            {
                if (mGrenadeAnimator.CurrentAnimation != null && mGrenadeAnimator.CurrentAnimation.Name != "EnabledToDisabled" && mGrenadeAnimator.CurrentAnimation.Name != "Disabled")
                {
                    mGrenadeAnimator.PlayAnimation("EnabledToDisabled", UnimPlayer.PlayType.PlayOnce);
                    mGrenadeAnimator.QueueAnimation("Disabled", UnimPlayer.PlayType.Loop);
                }
            }
            else
            {
                if (mGrenadeAnimator.CurrentAnimation != null && (mGrenadeAnimator.CurrentAnimation.Name == "EnabledToDisabled" || mGrenadeAnimator.CurrentAnimation.Name == "Disabled"))
                {
                    mGrenadeAnimator.PlayAnimation("DisabledToEnabled", UnimPlayer.PlayType.PlayOnce);
                    mGrenadeAnimator.QueueAnimation("EnabledLoop", UnimPlayer.PlayType.Loop);
                }
            }

            if (IsActionPressed(Actions.GRENADE))
            {
                mNextGrenadeState = GrenadeArmState.Charging;
            }
        }
        else if (mGrenadeState == GrenadeArmState.Charging)
        {
            float chargeTime = 3f;
            float minChargeTime = 1f;

            if (mGrenadeStateTimer == 0f)
            {
                mGrenadeAnimator.PlayAnimation("Charging", UnimPlayer.PlayType.Loop);
            }
            else if(mGrenadeStateTimer > minChargeTime && mGrenadeAnimator.CurrentAnimation.Name == "Charging")
            {
                mGrenadeAnimator.PlayAnimation("Charged", UnimPlayer.PlayType.Loop);
            }
            
            if(mGrenadeStateTimer > chargeTime)
            {
                // Holding past three seconds throws automatically at full charge.
                ShootGrenade(1f);                

                mNextGrenadeState = GrenadeArmState.Shooting;
            }
            else if (!IsActionPressed(Actions.GRENADE))
            {

                // The level and hit state checks cover the grenade being unequipped or the suit
                // being hit mid-charge, since IsActionPressed then reads false, and cancel instead
                // of throwing.
                if(mGrenadeStateTimer > minChargeTime && GetActionLevel(Actions.GRENADE) > 0 && !GetIsInHitState())
                {
                    // The charge fraction is the held time over 3 seconds. For example, 1.5
                    // seconds gives 0.5, so the grenade has half the level's radius and damage.
                    // The minimum hold means the fraction always exceeds one third.
                    ShootGrenade(mGrenadeStateTimer / chargeTime);
                    mNextGrenadeState = GrenadeArmState.Shooting;
                }
                else
                {
                    mNextGrenadeState = GrenadeArmState.Idle;
                }
            }
        }
        else if (mGrenadeState == GrenadeArmState.Shooting)
        {
            if (mGrenadeStateTimer == 0f)
            {
                mGrenadeAnimator.PlayAnimation("Shoot", UnimPlayer.PlayType.PlayOnce);
            }

            // The arm returns to Idle once the Shoot clip reports a loop.
            if (mGrenadeAnimator.GetDidLoop())
            {
                mNextGrenadeState = GrenadeArmState.Idle;
            }
        }

        mGrenadeStateTimer += TimeScaleManager.getInstance().GetDeltaTime();
        if (mNextGrenadeState != mGrenadeState)
        {
            mGrenadeState = mNextGrenadeState;
            mGrenadeStateTimer = 0f;
        }
    }

    /// <summary>
    /// While repair is held, a tick fires each time the timer passes the period taken from the
    /// repair level. Ticks still happen with no protect point nearby, but only a present point gets
    /// OnRepaired(1). Releasing repair keeps the timer, so the next press resumes the count.
    /// </summary>
    private void UpdateRepairing()
    {
        if(IsActionPressed(Actions.REPAIR))
        {
            mTimeSinceRepair += TimeScaleManager.getInstance().GetDeltaTime();
            float repairPeriod = Tuning.GetRepairPeriodFromLevel(GetActionLevel(Actions.REPAIR));
            
            if(mCurrentProtectPoint != null)
            {
                mRepairPS.SetActive(true);
            }
            else
            {
                mRepairPS.SetActive(false);
            }
            
            if(mTimeSinceRepair > repairPeriod)
            {
                mTimeSinceRepair = 0f;

                if(mCurrentProtectPoint != null)
                {
                    mCurrentProtectPoint.OnRepaired(1f);                 
                }
            }
        }
        else
        {
            mRepairPS.SetActive(false);
        }
    }

    /// <summary>
    /// Holding shield fills a charge timer up to the charge time for the shield level. The shield
    /// then stays up for the duration for that level. Releasing early or being shielded resets the
    /// charge. When the shield expires while the button is still held, charging resumes on the next
    /// frame.
    /// </summary>
    private void UpdateShield()
    {
        if(IsActionPressed(Actions.SHIELD) && !mIsShielded)
        {
            mShieldChargeTimer += TimeScaleManager.getInstance().GetDeltaTime();
            if(mShieldChargeTimer >= Tuning.GetShieldChargeTimeFromLevel(GetActionLevel(Actions.SHIELD)))
            {
                mIsShielded = true;
            }
        }
        else
        {
            mShieldChargeTimer = 0f;
        }

        // The sprite shows during charging and while shielded.
        mShieldRenderer.enabled = mShieldChargeTimer > 0f || mIsShielded;
        if(mIsShielded)
        {
            mShieldRenderer.transform.localScale = Vector3.one;

            mShieldedTimer += TimeScaleManager.getInstance().GetDeltaTime();

            if(mShieldedTimer > Tuning.GetShieldDurationFromLevel(GetActionLevel(Actions.SHIELD)))
            {
                mIsShielded = false;
                mShieldedTimer = 0f;
            }
        }
        else if(mShieldChargeTimer > 0f)
        {
            float progression = mShieldChargeTimer / Tuning.GetShieldChargeTimeFromLevel(GetActionLevel(Actions.SHIELD));
            // The sprite grows to half size as charging completes and then jumps to full size when
            // the shield is raised. For example, a 2 second charge held for 1 second gives a scale
            // of 0.25.
            mShieldRenderer.transform.localScale = new Vector3(progression / 2, progression / 2, 1);
        }
    }

    private void FireBullet()
    {
        // Each shot emits 30 blast particles, launches the bullet toward the facing direction,
        // restarts the cooldown and shakes the camera slightly.
        GameObject newBullet = Instantiate(BulletPrefab, mGunBarrel.transform.position + Vector3.back * 2, Quaternion.identity);
        gunBlastPS.Emit(30);
        newBullet.transform.position = mGunBarrel.position;
        newBullet.GetComponent<BulletController>().Launch(mFlippable.GetFacingX());
        timeSinceShot = 0f;

        mCamera.SetShake(0.1f);
    }

    private bool IsActionPressed(Actions action)
    {
        // This check is how hits and unequipped actions cancel every ability: any hit state or a
        // zero level reads as not pressed, whatever the board says.
        if(GetIsInHitState() || GetActionLevel(action) == 0)
        {
            return false;
        }
        
        // Unity's bool conversion makes this false both for an unset board and for a destroyed
        // one.
        if(CircuitBoard)
        {
            return CircuitBoard.IsActionPressed(action);
        }

        return false;
    }

    private float GetActionLevel(Actions action)
    {
        if(CircuitBoard)
        {
            return CircuitBoard.GetActionLevel(action);
        }
        return 0f;
    }
    
    private void SetXVelocity(float xVel)
    {
        Vector2 vel = mBody.velocity;
        vel.x = xVel;
        mBody.velocity = vel;
    }
    private void setYVelocity(float yVel)
    {
        Vector2 vel = mBody.velocity;
        vel.y = yVel;
        mBody.velocity = vel;
    }

    private float GetMoveVelocity()
    {
        // Opposing directions cancel to zero. Otherwise the speed comes from the pressed
        // direction's level, and it is negative for left.
        if(IsActionPressed(Actions.MOVE_RIGHT) && IsActionPressed(Actions.MOVE_LEFT))
        {
            return 0f;
        }
        else if(IsActionPressed(Actions.MOVE_LEFT))
        {
            return Tuning.GetRunSpeedFromLevel(GetActionLevel(Actions.MOVE_LEFT)) * -1;
        }
        else if(IsActionPressed(Actions.MOVE_RIGHT))
        {
            return Tuning.GetRunSpeedFromLevel(GetActionLevel(Actions.MOVE_RIGHT));
        }
        else
        {
            return 0f;
        }
    }

    private float GetYAcceleration()
    {
        if(IsActionPressed(Actions.JUMP))
        {
            
            //Jetpack lasts longer in the air than on the ground, 
            //we give the player a smooth transition from no jetpack to one that is slightly weaker in the air
            // if we don't do this the player can jump too high
            float acc = 1f;
            // In the air, blendPerc climbs from 0 to 1 over the first 0.25 seconds. For example,
            // 0.1 seconds gives 0.4, which Util.lerp uses between full strength and half strength.
            float blendTime = 0.25f;
            float downAccPerc = 0.5f;
            
            if (mMechState == MechState.Airborn)
            {
                float blendPerc = 1f;
                if (mMechStateTimer < blendTime)
                {
                    blendPerc = mMechStateTimer / blendTime;
                }

                acc = Util.lerp(1, downAccPerc, blendPerc);
            }


            // Scaling by gravityScale keeps the jetpack's pull in step with the body's gravity
            // setting.
            return Tuning.GetJetpackAccelerationFromLevel(GetActionLevel(Actions.JUMP)) * acc * mBody.gravityScale;
        }
        else
        {
            return 0f;
        }
    }

    private bool GetIsGrounded()
    {
        RaycastHit2D[] results = new RaycastHit2D[5];
        ContactFilter2D contactFilter = new ContactFilter2D();

        // NameToLayer returns a layer index, and the shift turns it into the single-bit mask that
        // ContactFilter2D expects.
        contactFilter.SetLayerMask((1 << LayerMask.NameToLayer("Ground")));

        // A zero-distance cast reports colliders the feet already overlap. Any hit, up to the five
        // slots in the buffer, counts as grounded.
        int count = mFeet.Cast(Vector2.down, contactFilter, results, 0);

        return count > 0;
    }

    private float GetBulletCooldown()
    {
        return Tuning.GetBulletPeriodFromLevel(GetActionLevel(Actions.SHOOT));
    }

    //Args: 
    //  chargePerc: 0-1 based on how long player charged grenade
    public void ShootGrenade(float chargePerc)
    {
        // Radius and damage both scale linearly with the charge fraction, applied to the values
        // for the current grenade level.
        float radius = chargePerc * Tuning.GetGrenadeRadiusFromLevel(GetActionLevel(Actions.GRENADE));
        float damage = chargePerc * Tuning.GetGrenadeDamageFromLevel(GetActionLevel(Actions.GRENADE));
        GameObject newGrenade = Instantiate(GrenadePrefab);
        newGrenade.transform.position = mGrenadeBarrel.position;
        newGrenade.GetComponent<GrenadeController>().Launch(mFlippable.GetFacingX(), radius, damage);
    }

   
    //Returns: false if damage is blocked, true otherwise
    public bool OnHitByAttack(Vector2 position, float dir = 0f)
    {
        // The checks run in this order: hit state, dash, invincibility window, then shield. Each
        // blocked case returns before any state is changed.
        if(GetIsInHitState())
        {
            return false;
        }

        //Prevent damage while dashing
        if(mMechState == MechState.Dash)
        {
            return false;
        }

        //prevent multiple hits making the player flash
        if (timeSinceHit < Tuning.INVICIBILITY_TIME)
        {
            return false;
        }

        if(mIsShielded)
        {
            return false;
        }

        // The switch to AirbornHurt applies on the next UpdateMechState.
        mNextMechState = MechState.AirbornHurt;
        
        if(dir != 0f)
        {
            // Facing is only changed when a direction is given; a dir of zero leaves it as it was.
            mFlippable.CheckFlip(-dir);
        }

        // Forcing both arms to Idle drops any grenade charge without throwing, since
        // IsActionPressed reads false from now on.
        mNextGunState = GunArmState.Idle;
        mNextGrenadeState = GrenadeArmState.Idle;

        //Consume one hit
        if (CircuitBoard)
        {
            CircuitBoard.DamageRandomCell();
        }
                
        // This starts the invincibility window that drives both the flash and the rejection of
        // further hits.
        timeSinceHit = 0f;

        return true;
    }

    private bool GetIsInHitState()
    {
        // Including Dead means a dead mech ignores all input and every later hit.
        return mMechState == MechState.AirbornHurt || mMechState == MechState.Hurt || mMechState == MechState.Dead;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.layer == LayerMask.NameToLayer("ProtectPoint"))
        {
            // The protect point controller is read from the trigger's parent object, and a later
            // point entered replaces it.
            mCurrentProtectPoint = collision.transform.parent.GetComponent<ProtectPointController>();
        }

        if (collision.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            float knockBackSpeed = 2f;
            EnemyController enemyController = collision.transform.parent.GetComponent<EnemyController>();
            if(enemyController)
            {
                // The enemy is pushed away from the mech: an enemy to the left of the mech gets
                // -1, and one to the right gets 1, at a speed of 2.
                float knockBackDirection = transform.position.x > enemyController.transform.position.x ? -1 : 1;
                enemyController.OnHitByBullet(knockBackSpeed, knockBackDirection);
            }            
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("ProtectPoint"))
        {
            // Clearing only when the parent matches means leaving a different point's trigger
            // keeps the current one.
            if (mCurrentProtectPoint != null && collision.transform.parent == mCurrentProtectPoint.transform)
            {
                mCurrentProtectPoint = null;
            }
        }
    }

    public void OnDeath()
    {
        // Dead is only applied on the next UpdateMechState and is never left afterwards.
        mNextMechState = MechState.Dead;
    }

    private void Hide()
    {
        // Only MeshRenderers are toggled, so SpriteRenderers such as the shield are unaffected.
        // GetComponentsInChildren skips inactive objects by default, so their renderers keep their
        // state.
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        for(int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = false;
        }
    }
    private void Show()
    {
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = true;
        }
    }
}
