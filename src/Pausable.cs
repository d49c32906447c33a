/*
 * Freezes and later restores a whole object tree whenever the game-wide pause flag changes. Awake
 * collects every Rigidbody2D, Collider2D, ParticleSystem, TrailRenderer and UnimPlayer under this
 * object once, and gives each kind a parallel array of saved state with the same index. Update
 * compares the local flag with TimeScaleManager each frame and calls Pause or Unpause only when
 * they differ. Pause records each component's state and then freezes it, and Unpause writes that
 * saved state back; the optional script is disabled and re-enabled the same way.
 */
using UnityEngine;

public class Pausable : MonoBehaviour
{
    /// <summary>
    /// Optional extra behaviour to switch off while paused; its earlier enabled state is kept in
    /// m_wasScriptEnabled.
    /// </summary>
    public MonoBehaviour m_scriptToPause;
    bool m_wasScriptEnabled;

    Rigidbody2D[] m_bodies;
    Vector2[] m_positions;
    Vector2[] m_velocities;
    float[] m_angularVelocities; 
    bool[] m_wasKinematic;

    Collider2D[] m_colliders;
    bool[] m_colliderEnabled;

    ParticleSystem[] m_particles;
    bool[] m_wasParticlePaused;

    TrailRenderer[] m_trails;
    float[] m_trailTimes;

    UnimPlayer[] m_unimPlayers;
    bool[] m_unimWasPlaying;

    bool m_isPaused = false;

    bool inited = false;
    /// <summary>
    /// The inited flag keeps Init to a single run, so the component list is fixed at Awake and
    /// children added later are not frozen.
    /// </summary>
    private void Awake() {
        if(!inited) {
            Init();
        }
    }

    void Init() {
        // collecting gameobject children of this object
        this.m_bodies = GetComponentsInChildren<Rigidbody2D>();
        this.m_positions = new Vector2[m_bodies.Length];
        this.m_velocities = new Vector2[m_bodies.Length];
        this.m_angularVelocities = new float[m_bodies.Length];
        this.m_wasKinematic = new bool[m_bodies.Length];

        this.m_colliders = GetComponentsInChildren<Collider2D>();
        this.m_colliderEnabled = new bool[m_colliders.Length];
        
        this.m_particles = GetComponentsInChildren<ParticleSystem>();
        this.m_wasParticlePaused = new bool[m_particles.Length];

        this.m_trails = GetComponentsInChildren<TrailRenderer>();
        this.m_trailTimes = new float[m_trails.Length];

        this.m_unimPlayers = GetComponentsInChildren<UnimPlayer>() ;
        this.m_unimWasPlaying = new bool[m_unimPlayers.Length];

        this.m_isPaused = false;

        inited = true;
    }

    public bool IsPaused() {
        return this.m_isPaused;
    }

    public void Pause() {
        // The guard stops a second Pause from overwriting the saved state with the already frozen
        // values.
        if(m_isPaused) {
            return;
        }
        
        // rigidbodies writearound
        for(int _i = 0; _i < m_bodies.Length; _i++) {
            m_positions[_i] = m_bodies[_i].position;
            m_velocities[_i] = m_bodies[_i].velocity;
            m_angularVelocities[_i] = m_bodies[_i].angularVelocity;
            m_wasKinematic[_i] = m_bodies[_i].isKinematic;

            // The body is zeroed and made kinematic so physics cannot move it; position is saved
            // too and written back on resume.
            m_bodies[_i].velocity = Vector2.zero;
            m_bodies[_i].angularVelocity = 0;
            m_bodies[_i].isKinematic = true;
        }

        // colliders writearound
        for(int _i = 0; _i < m_colliders.Length; _i++) {
            // The earlier enabled state is saved so colliders that were already off stay off after
            // Unpause.
            m_colliderEnabled[_i] = m_colliders[_i].enabled;
            m_colliders[_i].enabled = false;
        }

        // particles writearound
        for(int _i = 0; _i < m_particles.Length; _i++) {
            // A system that was not playing (paused, stopped or finished) is not started on resume.
            m_wasParticlePaused[_i] = !m_particles[_i].isPlaying;
            m_particles[_i].Pause();
        }

        // trails writearound
        for(int _i = 0; _i < m_trails.Length; _i++) {
            m_trailTimes[_i] = m_trails[_i].time;
            // A very long trail lifetime keeps the existing trail points from fading while the
            // object stands still; the saved time is restored in Unpause.
            m_trails[_i].time = 9999;
        }

        // unimplayers writearound
        for(int _i = 0; _i < m_unimPlayers.Length; _i++) {
            m_unimWasPlaying[_i] = m_unimPlayers[_i].GetIsPlaying();
            m_unimPlayers[_i].Stop();
        }

        
        // backup script
       if(m_scriptToPause) {
            m_wasScriptEnabled = m_scriptToPause.enabled;
            m_scriptToPause.enabled = false;
        }

        m_isPaused = true;
    }

    public void Unpause() {
        // Without an earlier Pause the saved arrays hold no state, so the guard keeps them from
        // being applied.
        if(!m_isPaused) {
            return;
        }

        for(int _i = 0; _i < m_bodies.Length; _i++) {
            m_bodies[_i].position = m_positions[_i];
            m_bodies[_i].velocity = m_velocities[_i];
            m_bodies[_i].angularVelocity = m_angularVelocities[_i];
            m_bodies[_i].isKinematic = m_wasKinematic[_i];
        }

        for(int _i = 0; _i < m_colliders.Length; _i++) {
            m_colliders[_i].enabled = m_colliderEnabled[_i];
        }

        for(int _i = 0; _i < m_particles.Length; _i++) {
            if(!m_wasParticlePaused[_i]) {
                m_particles[_i].Play();
            }
        }

        for(int _i = 0; _i < m_trails.Length; _i++) {
            m_trails[_i].time = m_trailTimes[_i];
        }

        for(int _i = 0; _i < m_unimPlayers.Length; _i++) {
            if(m_unimWasPlaying[_i]) {
                m_unimPlayers[_i].Play();
            }
        }

        if(m_scriptToPause) {
            m_scriptToPause.enabled = m_wasScriptEnabled;
        }

        m_isPaused = false;
    }

    void Update() {
        // Only a mismatch between the local and global pause flags causes a change, so each
        // transition runs once.
        if(!IsPaused() && TimeScaleManager.getInstance().GetIsPaused()) {
            this.Pause();
        } else if(IsPaused() && !TimeScaleManager.getInstance().GetIsPaused()) {
            this.Unpause();
        }
    }
}
