/*
 * A trigger zone that removes enemies entering it through OnRecycle, which tells the level the
 * enemy left without being killed.
 */
using UnityEngine;

public class EnemyRecycler : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            EnemyController enemy = null;
            // Enemy colliders sit on child objects; a collider with no parent is ignored.
            if (collision.transform.parent)
            {
                enemy = collision.transform.parent.GetComponent<EnemyController>();
            }
            if (enemy)
            {
                enemy.OnRecycle();
            }
        }
    }
}
