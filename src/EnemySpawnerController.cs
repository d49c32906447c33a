/*
 * Registers itself with the level controller on the "Level" object at Start, and on request
 * instantiates the enemy prefab at its own position and returns that enemy's controller.
 */
using UnityEngine;

public class EnemySpawnerController : MonoBehaviour
{
    public GameObject EnemyPrefab;

    // Use this for initialization
    void Start ()
    {
        GameObject.Find("Level").GetComponent<LevelController>().AddEnemySpawner(this);
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public EnemyController SpawnEnemy()
    {
        GameObject enemy = GameObject.Instantiate(EnemyPrefab);
        enemy.transform.position = transform.position;
        return enemy.GetComponent<EnemyController>();
    }
}
