/*
 * A thrown grenade. Launch sets its velocity, radius and power, and it explodes when its
 * two-second fuse of scaled time runs out or when it hits an enemy. Exploding spawns a
 * GrenadeExplosionController that applies the damage, destroys the grenade and starts the camera's
 * ripple effect at the grenade's screen position.
 */
using UnityEngine;

public class GrenadeController : MonoBehaviour
{
    public Vector2 LaunchVelocity;
    public GameObject ExplosionPrefab;

    private Rigidbody2D mBody;
    private float mTimer;
    private bool mOnGround;
    private float mRadius;
    private float mPower;
    private bool mExploded;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        float FUSE_TIME = 2.0f;

        // The fuse counts TimeScaleManager time, so a slowed time scale lengthens it in real
        // seconds; after it expires Update keeps calling Explode, and the guard there makes the
        // extra calls do nothing.
        mTimer += TimeScaleManager.getInstance().GetDeltaTime();
        if (mTimer >= FUSE_TIME)
        {
            Explode();
        }
    }

    public void Launch(int dir, float radius, float power)
    {
        mBody = GetComponent<Rigidbody2D>();
        Vector2 launch = LaunchVelocity;
        // LaunchVelocity.x gives the speed and dir gives the side: with x = 3 and dir -1 the
        // grenade leaves at -3, while y is used as configured.
        launch.x = Mathf.Abs(LaunchVelocity.x) * dir;
        mBody.velocity = launch;
        mTimer = 0.0f;
        mRadius = radius;
        mPower = power;
    }

    private void Explode()
    {
        // Destroy is deferred, so a second contact or the fuse in the same frame must not explode
        // again.
        if (mExploded)
        {
            return;
        }
        mExploded = true;

        GameObject explosion = GameObject.Instantiate(ExplosionPrefab);
        explosion.transform.position = transform.position;
        explosion.GetComponent<GrenadeExplosionController>().Explode(mRadius, mPower);

        // Destroy is deferred, so the transform is still valid for the ripple position below.
        Destroy(gameObject);

        // start screen ripple effect
        Vector3 position = transform.position;

        Vector3 ScreenPos;
        ScreenPos = Camera.main.WorldToScreenPoint(position);
        // The screen position is normalised to fractions of the viewport; for example, pixel
        // (480,270) on a 960×540 camera gives (0.5,0.5).
        ScreenPos.x = ScreenPos.x / Camera.main.pixelWidth;
        ScreenPos.y = ScreenPos.y / Camera.main.pixelHeight;
        RippleEffect effect = Camera.main.GetComponent<RippleEffect>();
        effect.Emit();

        effect.SetPosition(ScreenPos);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            // Only an upward-facing ground contact marks the grenade as resting on the ground.
            if (collision.contacts[0].normal.y > 0.5f)
            {
                mOnGround = true;
            }
        }
        else if (collision.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            Explode();
        }
    }
}
