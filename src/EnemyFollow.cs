/*
 * Moves an enemy toward the player on the physics step. Within 250 units it heads for a target
 * distance from the player at 50 units per second and stops once within 16 units of that distance.
 * When no player collider is within 500 units, it stops. Between the two radii neither method sets
 * velocity, so the body keeps its last velocity. Update flips the sprite to face the direction the
 * movement code last chose.
 */
using UnityEngine;

public class EnemyFollow : MonoBehaviour
{
    [Header("Movement")]
    public Rigidbody2D rigidBody;

    [Header("Graphics")]
    public SpriteRenderer mainSprite;

    // Distance the enemy wants to be at from the player.
    private float _targetDistance;
    private float _targetDistanceAdjustTimer;
    private Vector3 _intendedDirection;
    private Vector3 _prevDirection;
    private int _turnCounter;

    private void Start()
    {
        AdjustTargetDistance();
    }

    private void Update()
    {
        _targetDistanceAdjustTimer += Time.deltaTime;
        // The timer is not reset here, so after 2 seconds this runs every frame; the target stays
        // 0, which makes the player's own position the goal.
        if (_targetDistanceAdjustTimer > 2f)
        {
            AdjustTargetDistance();   
        }

        SetSpriteDirection();
    }

    private void FixedUpdate()
    {
        casterAttack(transform.position, 250f);
        casterLeave(transform.position, 500f);
    }

    private void casterAttack(Vector2 center, float radius)
    {
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(center, radius);
        foreach (var hitCollider in hitColliders)
        {
            if (hitCollider.tag == "Player")
            {
                Vector3 towardPlayer = Game.instance.player.transform.position - transform.position;
                float distance = towardPlayer.magnitude;
                float diffFromTarget = distance - _targetDistance;
                if (Mathf.Abs(diffFromTarget) > 16f)
                {
                    Vector3 intendedDirection = towardPlayer.normalized * Mathf.Sign(diffFromTarget);
                    rigidBody.velocity = intendedDirection * 50f;
                    _intendedDirection = intendedDirection;
                }
                else
                {
                    rigidBody.velocity = Vector3.zero;
                }
            }
        }
    }

    private void casterLeave(Vector2 center, float radius)
    {
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(center, radius);
        var canSeePlayer = false;
        foreach (var hitCollider in hitColliders)
        {
            if (hitCollider.tag == "Player")
            {
                canSeePlayer = true;
            }
        }
        if (!canSeePlayer)
        {
            rigidBody.velocity = Vector3.zero;
        }
    }

    private void AdjustTargetDistance()
    {
        _targetDistance = 0f;
    }
    private void SetSpriteDirection()
    {
        var newScale = mainSprite.transform.localScale;
        _turnCounter++;
        // _turnCounter counts frames since the last flip, so a new flip needs more than 2 frames.
        // Near-zero x is ignored. Mathf.Sign returns 1 for 0, so while _prevDirection is zero a
        // flip happens only when heading left.
        if (_turnCounter > 2 && !Mathf.Approximately(_intendedDirection.x, 0f) && Mathf.Sign(_intendedDirection.x) != Mathf.Sign(_prevDirection.x))
        {
            // Keeps the scale's size and sets only its sign: an x scale of 2 with direction x -0.7
            // becomes -2.
            newScale.x = Mathf.Abs(newScale.x) * Mathf.Sign(_intendedDirection.x);
            _prevDirection = _intendedDirection;
            _turnCounter = 0;
        }
        mainSprite.transform.localScale = newScale;
    }
}
