/*
 * A short-lived explosion area. Explode scales it uniformly to the given radius and stores the
 * damage, and every enemy entering its trigger takes that damage with a direction pointing away
 * from the centre. It destroys itself after half a second of scaled time.
 */
using UnityEngine;

public class GrenadeExplosionController : MonoBehaviour
{
    private CircleCollider2D mCollider;
    private float mDuration = 0.5f;
    private float mPower;
    private float mTimer;

    // Use this for initialization
    void Start ()
    {

    }

    // Update is called once per frame
    void Update()
    {
        mTimer += TimeScaleManager.getInstance().GetDeltaTime();
        if (mTimer > mDuration)
        {
            Destroy(gameObject);
        }
    }

    public void Explode(float radius, float power)
    {
        mCollider = transform.Find("Collider").GetComponent<CircleCollider2D>();
        // The radius is applied as a uniform scale, so the child collider's size grows with it.
        transform.localScale = new Vector3(radius, radius, radius);
        mPower = power;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            EnemyController enemy = collision.transform.parent.GetComponent<EnemyController>();
            if (enemy)
            {
                // dir points from the explosion toward the enemy: an explosion at x 3 and an enemy
                // at x 1 give -1, and OnHitByBullet then turns the enemy to face the blast.
                float dir = transform.position.x > enemy.transform.position.x ? -1 : 1;
                enemy.OnHitByBullet(mPower, dir);
            }
        }
    }
}
