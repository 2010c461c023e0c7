/*
 * Moves an enemy from the physics step once a Player-tagged collider is within 600 units. When the
 * gap from its target distance is between 200 and 600, it walks toward or away from the player at
 * 50 units per second. When the gap is between 16 and 200, it starts a windup coroutine that
 * charges at 300 after 3 seconds. The _windingUp flag, shared by the scan and the coroutine, keeps
 * a second windup from starting while one runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BigRockBoy : MonoBehaviour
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
    private bool _windingUp;

    private void Start()
    {

    }

    private void Update()
    {


    }

    private void FixedUpdate()
    {
        print(rigidBody.velocity);
        casterAttack(transform.position, 600f);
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
                if (Mathf.Abs(diffFromTarget) < 600f && Mathf.Abs(diffFromTarget) > 200f)
                {
                    print(towardPlayer.normalized);
                    // The sign picks the direction: positive (approach) when farther than the
                    // target distance, negative (retreat) when closer. With _targetDistance at 0
                    // and the player 300 away, the diff is 300 and the enemy moves toward the
                    // player at 50.
                    Vector3 intendedDirection = towardPlayer.normalized * Mathf.Sign(diffFromTarget);
                    rigidBody.velocity = intendedDirection * 50f;
                    _intendedDirection = intendedDirection;
                }
                else if (Mathf.Abs(diffFromTarget) < 200f && Mathf.Abs(diffFromTarget) > 16f)
                {
                    // One windup at a time; a new one starts only after the last charge.
                    if (!_windingUp)
                    {
                        // This branch never sets velocity, so during a windup the body keeps the
                        // velocity it already had, including an earlier 300 charge.
                        StartCoroutine(Windup());
                    }
                }
                else
                {
                    // Reached when the gap is 16 or less, exactly 200, or 600 or more.
                    rigidBody.velocity = Vector3.zero;
                }
            }
        }
    }


    private IEnumerator Windup(){
        print("Windup");
        _windingUp = true;
        // The direction is taken before the 3-second wait, so the charge aims at where the player
        // was when the windup began.
        Vector3 towardPlayer = Game.instance.player.transform.position - transform.position;
        float distance = towardPlayer.magnitude;
        float diffFromTarget = distance - _targetDistance;
        yield return new WaitForSeconds(3f);
        print("gooo");
        Vector3 intendedDirection = towardPlayer.normalized * Mathf.Sign(diffFromTarget);
        rigidBody.velocity = intendedDirection * 300f;
        _intendedDirection = intendedDirection;
        _windingUp = false;
    }
}
