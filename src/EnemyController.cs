/*
 * A ground enemy driven by a state machine. It walks in its facing direction, stops to charge and
 * fire a projectile when a raycast finds the player or the protected point ahead, then cools down
 * and repeats. Other methods and physics callbacks only set mNextState; Update applies it at the
 * start of the next frame and resets mStateTimer, so a zero timer marks a state's first frame and
 * triggers that state's entry actions. Collisions flip the enemy at walls and report landings,
 * which end knockback. It reports to the level controller when it appears, dies or is recycled.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    public GameObject Projectile;
    public GameObject deathPS;
    public float moveSpeed = 8.0f;
    public float maxHealth = 6.0f;

    enum EnemyState
    {
        Walking,
        Attacking,
        Cooldown,
        Death,
        Charge,
        Shoot,
        Knockback
    }

    private UnimPlayer mAnimator;
    private Rigidbody2D mBody;
    private Flippable mFlippable;
    private float mHealth;
    private float mLookAheadAmount;
    private Transform mGunBarrel;
    private LevelController mLevel;
    private CameraController mCamera;
    /// <summary>
    /// The parity of mId decides which long landings reverse direction; see OnLand.
    /// </summary>
    private int mId;
    /// <summary>
    /// Seconds since the last landing contact; it starts at 1 so that the first landing already
    /// counts as a long fall.
    /// </summary>
    private float mFallTimer;
    private int mLandCount;
    /// <summary>
    /// A per-enemy speed jitter of ±10%.
    /// </summary>
    private float mMoveRand;
    private EnemyState mState;
    private EnemyState mNextState;
    private float mStateTimer;

    // Use this for initialization
    void Start ()
    {
        mAnimator = transform.Find("Sprite").GetComponent<UnimPlayer>();
        mAnimator.PlayAnimation("Move");
        mBody = GetComponent<Rigidbody2D>();
        mFlippable = GetComponent<Flippable>();
        mGunBarrel = transform.Find("GunBarrel");
        mHealth = maxHealth;
        mCamera = Camera.main.GetComponent<CameraController>();
        mLevel = GameObject.Find("Level").GetComponent<LevelController>();
        mFallTimer = 1.0f;
        mLandCount = 0;
        mState = EnemyState.Walking;
        mNextState = EnemyState.Walking;
        mStateTimer = 0.0f;
        mLookAheadAmount = Random.Range(4.0f, 8.0f);
        mMoveRand = Random.Range(0.9f, 1.1f);

        mLevel.IncrementEnemyCount();
    }

    public void SetID(int _id)
    {
        mId = _id;
    }

    // Update is called once per frame
    void Update ()
    {
        float dt = TimeScaleManager.getInstance().GetDeltaTime();

        if (mState != mNextState)
        {
            mState = mNextState;
            mStateTimer = 0.0f;
        }

        if (mState == EnemyState.Walking)
        {
            if (mStateTimer == 0.0f)
            {
                mAnimator.PlayAnimation("Move");
            }

            Vector2 vel = mBody.velocity;
            vel.x = moveSpeed * mMoveRand * mFlippable.GetFacingX();
            // Horizontal speed is set only while grounded, so an airborne enemy keeps its
            // momentum; for example, moveSpeed 8 and mMoveRand 1.05 give 8.4 units per second.
            if (!IsFalling())
            {
                mBody.velocity = vel;
            }

            // Branch to charge if player is close
            if (!IsFalling() && IsTargetInRange())
            {
                mNextState = EnemyState.Charge;
            }
        }
        else if (mState == EnemyState.Charge)
        {
            if (mStateTimer == 0.0f)
            {
                mAnimator.PlayAnimation("Charge");
            }

            Vector2 vel = mBody.velocity;
            vel.x = 0.0f;
            mBody.velocity = vel;

            // GetDidLoop ends the state after one full play of the animation.
            if (mAnimator.GetDidLoop())
            {
                mNextState = EnemyState.Shoot;
            }
        }
        else if (mState == EnemyState.Shoot)
        {
            if (mStateTimer == 0.0f)
            {
                mAnimator.PlayAnimation("Shoot");
                // This runs on the entry frame only, so each Shoot state spawns one projectile.
                GameObject proj = GameObject.Instantiate(Projectile);
                proj.transform.position = mGunBarrel.position;
                proj.GetComponent<EnemyProjectileController>().Launch(mFlippable.GetFacingX());

                // The recoil pushes the enemy back against its facing and slightly upward.
                Vector2 recoil = new Vector2(mFlippable.GetFacingX() * -2, 2);
                mBody.velocity = recoil;
            }
            if (mAnimator.GetDidLoop())
            {
                mNextState = EnemyState.Cooldown;
            }
        }
        else if (mState == EnemyState.Knockback)
        {
            if (mStateTimer == 0.0f)
            {
                // Nothing in this branch leaves Knockback; only OnLand moves it on to Cooldown.
                mAnimator.PlayAnimation("Move");

                Vector2 vel = new Vector2((float)mFlippable.GetFacingX() * -4, 4);
                mBody.velocity = vel;
            }
        }
        else if (mState == EnemyState.Cooldown)
        {
            if (mStateTimer == 0.0f)
            {
                mAnimator.PlayAnimation("Move");
            }

            // After one second of cooldown the range is checked again: the enemy fires again if
            // the target is still in range, otherwise it walks.
            if (mStateTimer >= 1.0f)
            {
                if (IsTargetInRange())
                {
                    mNextState = EnemyState.Charge;
                }
                else
                {
                    mNextState = EnemyState.Walking;
                }
            }
        }
        else if (mState == EnemyState.Death)
        {
            if (mStateTimer == 0.0f)
            {
                mAnimator.PlayAnimation("Death");
            }

            if (mAnimator.GetDidLoop())
            {
                Instantiate(deathPS, gameObject.transform.position, Quaternion.identity);
                // True reports a kill, unlike the false passed by OnRecycle.
                mLevel.DecrementEnemyCount(true);
                Destroy(gameObject);
            }
        }

        // The timer advances after the state logic, so the first frame of a state always sees 0.
        mStateTimer += dt;
    }

    private void LateUpdate()
    {
        ProcessFalling();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.contacts.Length > 0)
        {
            // A mostly horizontal normal at nearly the body's own height counts as a wall.
            if (Mathf.Abs(collision.contacts[0].normal.x) > 0.5f)
            {
                if (Mathf.Abs(collision.contacts[0].point.y - mBody.position.y) < 0.2f)
                {
                    // Flip when the contact normal's horizontal sign differs from the facing sign.
                    if (Mathf.Sign(collision.contacts[0].normal.x) != Mathf.Sign((float)mFlippable.GetFacingX()))
                    {
                        mFlippable.Flip();
                    }
                }
            }
        }
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.contacts.Length > 0)
        {
            // A contact with |normal.y| over 0.5 counts as a landing only while falling, so a
            // steady floor contact resets the fall timer about once every 0.1 s.
            if (Mathf.Abs(collision.contacts[0].normal.y) > 0.5f && IsFalling())
            {
                OnLand();
            }
        }
    }

    void ProcessFalling()
    {
        float dt = TimeScaleManager.getInstance().GetDeltaTime();
        // The timer grows every frame and is only brought back to zero by landings reported from
        // OnCollisionStay2D.
        mFallTimer += dt;
    }

    bool IsFalling()
    {
        // More than 0.1 s without a landing contact counts as falling.
        return mFallTimer > 0.1f;
    }

    bool IsTargetInRange()
    {
        int dynMask = (1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("ProtectPoint"));
        // The ray looks 4–8 units ahead, fixed per enemy at Start, along the facing direction and
        // hits only the player and protect-point layers.
        if (Physics2D.Raycast(transform.position, new Vector2((float)mFlippable.GetFacingX(), 0), mLookAheadAmount, dynMask).collider != null)
        {
            return true;
        }
        return false;
    }

    public void OnHitByBullet(float damage, float dir)
    {
        mAnimator.SetAnimationFillColour(Color.white, true, Unim.ColorOperationType.Overwrite);
        mAnimator.FadeFillColor(Color.white * 0.8f, Color.black, 0.07f, 0);

        // Knockback is queued first and replaced by Death below once health runs out; while health
        // stays at or below zero, every later hit queues Death again.
        mNextState = EnemyState.Knockback;
        if (dir != 0)
        {
            // This turns the enemy to face against dir; a dir of 0 leaves its facing unchanged.
            mFlippable.CheckFlip(-dir);
        }
        mHealth -= damage;
        if (mCamera)
        {
            mCamera.SetShake(0.15f);
        }
        if (mHealth <= 0)
        {
            mNextState = EnemyState.Death;
        }
    }

    public void OnRecycle()
    {
        mLevel.DecrementEnemyCount(false);
        Destroy(gameObject);
    }

    public void OnLand()
    {
        // Only falls longer than one second reverse direction. An enemy flips when the
        // long-landing count has the same parity as its id, so id 0 flips on its 1st, 3rd and
        // later odd long landings, and id 1 on its 2nd, 4th and later even ones.
        if (mFallTimer > 1.0f)
        {
            if (mLandCount % 2 == mId % 2)
            {
                mFlippable.Flip();
            }
            ++mLandCount;
        }

        if (mState == EnemyState.Knockback)
        {
            mNextState = EnemyState.Cooldown;
        }

        mFallTimer = 0.0f;
    }
}
