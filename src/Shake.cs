/*
 * Produces a decaying jitter offset from a shake intensity. addShake and setShake raise the
 * intensity, and Update advances a timer (scaled or unscaled) and lowers the intensity by a fixed
 * step each frame. The offset is a sum of four sine waves of the timer, each weighted by a quarter
 * of the intensity, so each axis stays within plus or minus that intensity. When a SpriteAnimator
 * is attached, Update pushes the 2D offset to it and calls EndShake once the intensity reaches
 * zero.
 */
using UnityEngine;

public class Shake : MonoBehaviour
{
    float m_shakeAmount;
    float m_shakeDecay;
    public bool ignoreTimeScale;
    float m_timer;

    SpriteAnimator m_sprite;//!< optiional, other option is to call getshake in some update and set position

    // Start is called before the first frame update
    void Start()
    {
        reset();
        m_timer = 0.0f;
        m_shakeDecay = 0.01f;
    }

    // Update is called once per frame
    void Update()
    {
        if(ignoreTimeScale) {
            this.m_timer += TimeScaleManager.getInstance().GetUnscaledDeltaTime();
        } else {
            this.m_timer += TimeScaleManager.getInstance().GetDeltaTime();
        }
        if(m_sprite && m_shakeAmount > 0.0f) {
            this.m_sprite.ApplyShake(getShake2());
        }
        if(m_shakeAmount > 0.0f) {
            // The decay is per frame, not per second, so an intensity of 1.0 lasts 100 frames.
            m_shakeAmount -= m_shakeDecay;
            if(m_shakeAmount <= 0.0f) {
                m_shakeAmount = 0.0f;
                if(this.m_sprite) {
                    this.m_sprite.EndShake();
                }
            }
        }
    }

    public void addShake(float _amount) {
        this.m_shakeAmount += _amount;
    }

    public void setShake(float _amount) {
        // setShake can only raise the current intensity and never lowers it.
        if(m_shakeAmount < _amount) {
            this.m_shakeAmount = _amount;
        }
    }

    public void reset() {
        this.m_shakeAmount = 0.0f;
    }

    float shakeComponent(float _offset, float _intensity) {
        if(_intensity <= 0.0f) {
            return 0.0f;
        }
        float _retVal = 0.0f;

        // base sin funciton of time
        _retVal += Mathf.Sin(_offset+m_timer*1.3f*30.0f) * 0.25f * _intensity;
        _retVal += Mathf.Sin(_offset+m_timer*0.9f*30.0f) * 0.25f * _intensity;
        _retVal += Mathf.Sin(_offset+m_timer*0.7f*30.0f) * 0.25f * _intensity;
        _retVal += Mathf.Sin(_offset+m_timer*2.4f*30.0f) * 0.25f * _intensity;
        return _retVal;
    }

    public float getShake() {
        return shakeComponent(0.0f, m_shakeAmount);
    }

    public Vector2 getShake2() {
        // The phase offset of 1.0 on the y axis keeps it from moving in step with the x axis.
        return new Vector2(shakeComponent(0.0f, m_shakeAmount), shakeComponent(1.0f, m_shakeAmount));
    }

    public Vector3 getShake3() {
        return new Vector3(shakeComponent(0.0f, m_shakeAmount), shakeComponent(1.0f, m_shakeAmount), 0.0f);
    }

    public void AttachToSprite(SpriteAnimator _sprite) {
        this.m_sprite = _sprite;
    }
}
