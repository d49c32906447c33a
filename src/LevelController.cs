/*
 * Runs one level as a three-state machine: Intro until StartGame is called, Game while enemies
 * spawn and protect points are watched, then GameOver once their averaged health reaches zero.
 * Protect points and spawners are registered through AddProtectPoint and AddEnemySpawner, and
 * whichever of those or Start runs first creates the lists. Each frame, Update advances the play
 * timer, handles the R restart and Space pause keys, steps the state machine and rewrites the HUD
 * text on the circuit board console. Enemy counts change only through IncrementEnemyCount and
 * DecrementEnemyCount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelController : MonoBehaviour
{
    public enum LevelState
    {
        Intro,
        Game,
        GameOver
    }



    // Use this for initialization
    void Start()
    {
        // Create the list only if an Add call has not already done so, so that points registered
        // earlier are kept.
        if(mProtectPoints==null)
        {
            mProtectPoints = new List<ProtectPointController>();
        }

        if (mEnemySpawners == null)
        {
            mEnemySpawners = new List<EnemySpawnerController>();
        }


        // Requires a scene object named Mech; Find returns null otherwise and the chained
        // GetComponent call fails.
        mPlayer = GameObject.Find("Mech").GetComponent<MechController>();

        // Start unpaused
        mCircuitBoard.m_console.Unpause();
        numActiveEnemies = 0;
        numKilledEnemies = 0;

        playTime = 0.0f;
        // Start resets the mode to solo, so a SetPlayerMode call made before Start is overwritten.
        playerMode = PlayerMode.SOLO;

        mState = LevelState.Intro;
    }


    public void SetPlayerMode( PlayerMode _mode )
    {
        playerMode = _mode;
    }

    public PlayerMode GetPlayerMode()
    {
        return playerMode;
    }


    /// <summary>
    /// Leaves Intro for Game. The mode should be set before this call because the banner reports it
    /// and the Space pause rule reads it.
    /// </summary>
    public void StartGame()
    {
        TimeScaleManager.getInstance().UnPause();
        mCircuitBoard.SetEnabled( true );

        mCircuitBoard.m_console.Clear();
        mCircuitBoard.m_console.SubmitMessage("Boot sequence.... ok!");
        mCircuitBoard.m_console.SubmitMessage( string.Empty );
        if ( playerMode == PlayerMode.SOLO )
        {
            mCircuitBoard.m_console.SubmitMessage("Mech running in [SOLO PILOT] mode");
        }
        if (playerMode == PlayerMode.COOP )
        {
            mCircuitBoard.m_console.SubmitMessage("Mech running in [CO-OP PILOT] mode");
        }
        mCircuitBoard.m_console.SubmitMessage( string.Empty );
        mCircuitBoard.m_console.SubmitMessage("All systems nominal");
        mCircuitBoard.m_console.SubmitMessage( string.Empty );

        mState = LevelState.Game;
    }

        // Update is called once per frame
    void Update()
    {
        bool isPaused = TimeScaleManager.getInstance().GetIsPaused();

        // The timer uses Time.deltaTime and stops once no engine core is alive. Spawning below
        // uses the TimeScaleManager delta instead.
        if (!isPaused && (GetNumEnginesAlive() > 0) )
        {
            playTime += Time.deltaTime;
        }

        // Restart
        if (Input.GetKeyDown(KeyCode.R))
        {
            // Reloading the active scene resets everything, and this works in any state, Intro
            // included.
            SceneManager.LoadScene( SceneManager.GetActiveScene().name );
        }

        switch (mState)
        {
            case LevelState.Intro:
                {
                    // do nothing here
                    break;
                }
            case LevelState.Game:
                {
                    if (!isPaused)
                    {
                        timeSinceSpawn += TimeScaleManager.getInstance().GetDeltaTime();

                        float deltaSpawn = GetEnemySpawnFrequency();
                        if( timeSinceSpawn > deltaSpawn )
                        {
                            SpawnEnemyRandom();
                            // Subtracting the period keeps the leftover time: with a period of 2
                            // and 2.3 accumulated, 0.3 carries over. At most one spawn happens per
                            // frame, and an attempt refused at the enemy cap still uses up the
                            // period.
                            timeSinceSpawn -= GetEnemySpawnFrequency();
                        }
                    }

                    // Exact equality needs every point at zero health. With no protect points the
                    // sum stays 0, so the game ends on the first Game frame.
                    if (GetCumulativeHealth() == 0.0f)
                    {
                        if( mPlayer )
                        {
                            mPlayer.OnDeath();
                        }

                        mCircuitBoard.m_console.Clear();

                        mCircuitBoard.m_console.SubmitMessage( string.Empty );
                        mCircuitBoard.m_console.SubmitMessage("CRITICAL: All Engine Cores destroyed!");
                        mCircuitBoard.m_console.SubmitMessage( string.Empty );
                        mCircuitBoard.m_console.SubmitMessage("GAME OVER");
                        mCircuitBoard.m_console.SubmitMessage( string.Empty );
                        mCircuitBoard.m_console.SetCurrentMessage("Press R to try again");

                        mState = LevelState.GameOver;
                    }
                    
                    break;
                }
            case LevelState.GameOver:
                {
                    // wait for a game restart, handled above
                    break;
                }
        }

        UpdateHUD();

        // Pausing is toggled only in solo mode and in any state; in co-op, Space does nothing
        // here.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if ( playerMode == PlayerMode.SOLO )
            {
                if( !TimeScaleManager.getInstance().GetIsPaused() )
                {
                    TimeScaleManager.getInstance().Pause();
                }
                else
                {
                    TimeScaleManager.getInstance().UnPause();
                }
            }
        }
    }

    public void AddProtectPoint( ProtectPointController point )
    {
        if( mProtectPoints==null )
        {
            mProtectPoints = new List<ProtectPointController>();
        }
        mProtectPoints.Add( point );
    }

    public void AddEnemySpawner(EnemySpawnerController spawner)
    {
        if (mEnemySpawners == null)
        {
            mEnemySpawners = new List<EnemySpawnerController>();
        }
        mEnemySpawners.Add( spawner );
    }

    public void IncrementEnemyCount()
    {
        numActiveEnemies++;
    }

    /// <summary>
    /// The count is clamped at zero. Pass false for enemies that leave without being killed so the
    /// kill tally is unchanged.
    /// </summary>
    public void DecrementEnemyCount( bool _wasKilled=true)
    {
        numActiveEnemies--;
        if( numActiveEnemies < 0 )
        {
            numActiveEnemies = 0;
        }
        if(_wasKilled)
        {
            numKilledEnemies++;
        }
    }

    private float GetCumulativeHealth()
    {
        float val = 0.0f;
        for( int i=0; i < mProtectPoints.Count; i++ )
        {
            // Dividing each share by the count yields the mean: points at 1.0 and 0.5 give 0.75.
            val += (mProtectPoints[i].GetHealthPerc() / (float)mProtectPoints.Count);
        }
        return val;
    }

    private int GetNumEnginesAlive()
    {
        int val = 0;
        for( int i=0; i < mProtectPoints.Count; i++ )
        {
            if( mProtectPoints[i].IsAlive() )
            {
                val++;
            }
        }
        return val;
    }

    private void SpawnEnemyRandom()
    {
        // max number of enemies
        if( numActiveEnemies >= Tuning.MAX_ENEMIES )
        {
            return;
        }

        // choose a random spawner, and permit an enemy to be spawned
        if( mEnemySpawners.Count > 0 )
        {
            // The upper bound is exclusive for ints, so the index is always valid.
            int index = Random.Range(0, mEnemySpawners.Count);
            EnemyController newEnemy = mEnemySpawners[index].SpawnEnemy();
            // IDs run sequentially from 0 across all spawners. The active count is not changed
            // here.
            newEnemy.SetID( totalSpawns );
            totalSpawns++;
        }
    }
    private float GetEnemySpawnFrequency()
    {
        return Tuning.ENEMY_SPAWN_PERIOD;
    }

    void UpdateHUD()
    {
        // For a playTime of 125.7, mins is 2, secs is 5, ov2 is 0 and fl2 is 5, so the clock shows
        // 2:05.
        int mins = (int)(playTime / 60.0f);
        int secs = (int)(playTime % 60.0f);

        int ov2 = (secs / 10);
        int fl2 = (secs % 10);

        // Shows surviving cores over the registered total, the kill tally and the clock.
        string str = "Engine Cores " + GetNumEnginesAlive() + "/" + mProtectPoints.Count + "\n";
        str += "Intruders killed " + numKilledEnemies + "\n";
        str += string.Empty + mins + ":" + ov2 + "" + fl2 + "\n";

        mCircuitBoard.m_console.SetHUDText(str);
    }

    /// <summary>
    /// Must be assigned before Start, which uses its console at once.
    /// </summary>
    public CircuitController mCircuitBoard;

    private List<ProtectPointController> mProtectPoints;
    private List<EnemySpawnerController> mEnemySpawners;
    private MechController               mPlayer;
    
    /// <summary>
    /// Holds the time carried toward the next spawn in the Game state.
    /// </summary>
    private float                        timeSinceSpawn;
    private int                          totalSpawns;
    private int                          numActiveEnemies;
    private int                          numKilledEnemies;
    private float                        playTime;
    private PlayerMode                   playerMode;

    private LevelState mState;
}
