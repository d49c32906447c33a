/*
 * Tracks left or right facing and shows it through the sign of localScale.x, keeping the scale's
 * magnitude. CheckFlip and FaceTowards flip only when the requested direction differs from the
 * current one, while Flip always toggles.
 */
using UnityEngine;

public class Flippable : MonoBehaviour
{
    /// <summary>
    /// The field is false until Start runs, so GetFacingX returns -1 before then; Start sets it
    /// without touching the scale.
    /// </summary>
    private bool facingRight;

	// Use this for initialization
	void Start ()
    {
        facingRight = true;
    }

    public void FaceTowards(GameObject _entity)
    {
        if (_entity != null)
        {
            // Equal x positions count as left.
            CheckFlip((transform.position.x < _entity.transform.position.x) ? 1f : -1f);
        }
    }

    public void CheckFlip(float dir)
    {
        // A direction of exactly 0 changes nothing.
        if (dir > 0f && !facingRight)
        {
            Flip();
        }
        else if (dir < 0f && facingRight)
        {
            Flip();
        }
    }

    public void CheckFlip(Facing _facing)
    {
        if (_facing == Facing.Left)
        {
            CheckFlip(-1f);
        }
        else if (_facing == Facing.Right)
        {
            CheckFlip(1f);
        }
    }

    public void Flip()
    {
        facingRight = !facingRight;

        int dir = -1;
        if (facingRight)
        {
            dir = 1;
        }

        transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * dir, transform.localScale.y, transform.localScale.z);
    }

    public int GetFacingX()
    {
        if (facingRight)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
}
