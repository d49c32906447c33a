/*
 * A projectile fired by an enemy. Launch sends it sideways in the given direction with an upward
 * kick; Update then holds its horizontal speed constant and caps its upward speed until it expires
 * after Duration seconds. Trigger contacts deliver the hit to the player or the protected point
 * and destroy the projectile.
 */
using UnityEngine;

public class EnemyProjectileController : MonoBehaviour
{
    public float Speed = 5.0f;
    public float Duration = 3.0f;

    private int mDir;
    private Rigidbody2D mBody;
    private float mTimer;

    // Use this for initialization
    void Start ()
    {
        mBody = GetComponent<Rigidbody2D>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // This timer uses Unity's Time.deltaTime rather than the TimeScaleManager delta used by
        // the other controllers here.
        mTimer += Time.deltaTime;

        // The direction comes from the current velocity, with zero counting as right.
        int dir = mBody.velocity.x < 0 ? -1 : 1;
        Vector2 vel = mBody.velocity;
        vel.x = dir * Speed;
        // Capping upward speed at the launch value of 4 stops bounces from throwing the projectile
        // higher than it was fired.
        if (vel.y > 4.0f)
        {
            vel.y = 4.0f;
        }
        mBody.velocity = vel;

        if (mTimer >= Duration)
        {
            Destroy(gameObject);
        }
    }

    public void Launch(int dir)
    {
        // Launch fetches the body itself because it is called straight after Instantiate, before
        // Start runs.
        mBody = GetComponent<Rigidbody2D>();
        mDir = dir;
        mBody.velocity = new Vector2(mDir * Speed, 4.0f);
        mBody.drag = 0.0f;
        mTimer = 0.0f;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        float dir = mBody.velocity.x < 0 ? -1 : 1;

        if (collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
        }
        else if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            // The hit collider is a child object, so the controller is looked up on its parent.
            collision.transform.parent.GetComponent<MechController>().OnHitByAttack(transform.position, dir);
            Destroy(gameObject);
        }
        else if (collision.gameObject.layer == LayerMask.NameToLayer("ProtectPoint"))
        {
            collision.transform.parent.GetComponent<ProtectPointController>().OnHitByAttack();
            Destroy(gameObject);
        }
    }
}
