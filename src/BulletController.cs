/*
 * Moves a fired bullet and damages the enemy it hits, then removes it. Launch must run first: it
 * caches the Rigidbody2D that the trigger handler reads and sets the velocity. Any trigger contact
 * freezes the bullet through OnDeath, and Update destroys the object half a second later.
 */
using UnityEngine;

public class BulletController : MonoBehaviour
{
    Rigidbody2D mBody;
    CircleCollider2D mCollider;

    public float Speed = 10.0f;
    public float Damage = 1.0f;
    float mDeadTime;

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        // A negative mDeadTime means the bullet is still flying, so the countdown only runs once
        // OnDeath has reset it to zero.
        if (mDeadTime >= 0.0f)
            mDeadTime += Time.deltaTime;

        if (mDeadTime >= 0.5f)
            Destroy(gameObject);
    }

    public void Launch(int dir)
    {
        mBody = GetComponent<Rigidbody2D>();
        mCollider = GetComponentInChildren<CircleCollider2D>();

        // A random vertical speed between -1 and 1 spreads shots around the straight horizontal
        // path.
        float randY = Random.Range(-1.0f, 1.0f);
        mBody.velocity = new Vector2(Speed * dir, randY);
        mDeadTime = -1.0f;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Zero horizontal velocity counts as facing right (+1).
        float bulletDir = (mBody.velocity.x < 0.0f ? -1.0f : 1.0f);

        if (collision.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            EnemyController enemy = null;
            // The EnemyController sits on the parent of the collider that was hit, so a collider
            // with no parent deals no damage.
            if (collision.transform.parent)
            {
                enemy = collision.transform.parent.GetComponent<EnemyController>();
            }

            if (enemy)
                enemy.OnHitByBullet(Damage, bulletDir);
        }

        // Every trigger contact ends the bullet, whether or not it was an enemy.
        OnDeath();
    }

    void OnDeath()
    {
        // Stopping and disabling the collider keeps the bullet from hitting anything else during
        // its half-second before it is destroyed.
        mBody.velocity = Vector2.zero;
        mBody.isKinematic = true;
        mCollider.enabled = false;

        mDeadTime = 0.0f;
    }
}
