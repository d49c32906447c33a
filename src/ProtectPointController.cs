/*
 * Tracks the health of a defended point, shows it as one of seven looping animations and reports
 * damage and repair milestones to the circuit board console. Start registers the point with the
 * level, fills health to 20 and looks up the HitBox and Sprite children. Each attack removes one
 * point, so a threshold is crossed at every fifth hit.
 */
using UnityEngine;

public class ProtectPointController : MonoBehaviour
{
    /// <summary>
    /// This label is shown inside angle brackets in every console message.
    /// </summary>
    public string name;
    public CircuitController circuitBoard;
    
    float mHealth;
    float mMaxHealth = 20;
    Collider2D mHitbox;

    UnimPlayer mAnimator;
    // Start is called before the first frame update
    void Start()
    {
        GameObject.Find("Level").GetComponent<LevelController>().AddProtectPoint(this);
        mHealth = mMaxHealth;
        mHitbox = transform.Find("HitBox").GetComponent<Collider2D>();
        mAnimator = transform.Find("Sprite").GetComponent<UnimPlayer>();
        // Animation "6" is the full-health state, which matches the mapping in Update when health
        // is 20 of 20.
        mAnimator.PlayAnimation("6", UnimPlayer.PlayType.Loop);
    }

    // Update is called once per frame
    void Update()
    {
        float _perc = mHealth/mMaxHealth;
        
        // Health is scaled to 0..6: 20/20 gives 7, which is capped to 6; 19/20 gives 6.65, which
        // becomes 6; 2/20 gives 0.7, which becomes 0 and is raised to 1 below, so "0" appears only
        // at zero health.
        int _anim = Mathf.Min(6, (int)(7*_perc));
        
        if(_anim == 0 && _perc > 0) {
            _anim = 1;
        }

        string _animStr = _anim.ToString();
        if(mAnimator.CurrentAnimation != null && mAnimator.CurrentAnimation.Name != _animStr) {
            mAnimator.PlayAnimation(_animStr, UnimPlayer.PlayType.Loop);
        }
    }

    public float GetHealthPerc() {
        return mHealth/mMaxHealth; 
    }

    public bool IsAlive() {
        return mHealth > 0; 
    }

    public void OnHitByAttack() {
        // The danger warning is sent only for the first hit taken at full health.
        bool _warned = mHealth >= mMaxHealth;
        if(_warned && circuitBoard) {
            circuitBoard.m_console.SubmitMessage("DANGER: <"+name+"> is under attack!");
        }
        float _oldHealthRatio = 100f * mHealth/mMaxHealth;
        mHealth--;
        float _newHealthRatio = 100f * mHealth/mMaxHealth;  

        // Disabling the hitbox at zero health stops further hits, and the old ratio check sends
        // the destroyed message only on the hit that brings health to zero.
        if(mHealth <= 0) {
            mHealth = 0;
            mHitbox.enabled = false;
            if(_oldHealthRatio > 0 && circuitBoard) {
                circuitBoard.m_console.SubmitMessage("<"+name+"> has been destroyed!");
            }
        } else if(circuitBoard) {
            // Only one message is sent per hit. From 16 to 15, for example, the ratio drops from
            // 80 to 75, which crosses the 75 threshold.
            if(_oldHealthRatio > 75 && _newHealthRatio <= 75) {
                circuitBoard.m_console.SubmitMessage("DANGER: <"+name+"> now at 75% integrity!");
            } else if(_oldHealthRatio > 50 && _newHealthRatio <= 50) {
                circuitBoard.m_console.SubmitMessage("DANGER: <"+name+"> now at 50% integrity!");
            } else if(_oldHealthRatio > 25 && _newHealthRatio <= 25) {
                circuitBoard.m_console.SubmitMessage("DANGER: <"+name+"> now at 25% integrity!");
            }
        }
    }

    public void OnRepaired(float amount) {
        float _oldHealthRatio = 100f * mHealth/mMaxHealth;
        mHealth += amount;
        // Health is capped at the maximum, so the ratio never goes above 100.
        mHealth = Mathf.Min(mHealth, mMaxHealth);
        float _newHealthRatio = 100f * mHealth/mMaxHealth;  

        if(!circuitBoard) {
            return;
        }
        // A repair that crosses several thresholds reports only the highest one, because the
        // checks run from the top down.
        if(_oldHealthRatio < 100 && _newHealthRatio >= 100) {
            circuitBoard.m_console.SubmitMessage("<"+name+"> fully repairing!");
        } else if(_oldHealthRatio < 75 && _newHealthRatio >= 75) {
            circuitBoard.m_console.SubmitMessage("Repairing <"+name+"> at 75%");
        } else if(_oldHealthRatio < 50 && _newHealthRatio >= 50) {
            circuitBoard.m_console.SubmitMessage("Repairing <"+name+"> at 50%");
        } else if(_oldHealthRatio < 25 && _newHealthRatio >= 25) {
            circuitBoard.m_console.SubmitMessage("Repairing <"+name+"> at 25%");
        }
    }
}
