/*
 * Moves a companion so it hovers at a randomly chosen distance from the player, but only while its
 * Repairable reports it as functioning. Update re-rolls the wanted distance every two seconds and
 * mirrors the sprite, while FixedUpdate sets the rigidbody velocity. TargetDirection slides around
 * obstacles by trying the straight direction, then its dominant axis, then the other axis.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
    public Repairable repairable;
    public Rigidbody2D rigidBody;
    public SpriteRenderer mainSprite;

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
        if (_targetDistanceAdjustTimer > 2)
        {
            _targetDistanceAdjustTimer = 0;
            AdjustTargetDistance();
        }
        SetSpriteDirection();
    }

    private void FixedUpdate()
    {
        if (!repairable.isFunctioning)
            return;

        Vector3 playerOffs = Game.instance.player.transform.position - transform.position;
        float distance = playerOffs.magnitude;
        float targetOffs = distance - _targetDistance;

        // A dead band of 16 units around the target distance stops jitter; a negative offset,
        // meaning too close, flips the direction so it backs away, always at speed 50.
        if (Mathf.Abs(targetOffs) > 16)
        {
            Vector3 rigidBodyTargetMove = playerOffs.normalized;
            Vector3 targetDirection = TargetDirection(rigidBodyTargetMove) * Mathf.Sign(targetOffs);
            rigidBody.velocity = targetDirection * 50;
            _intendedDirection = targetDirection;
        }
        else
            rigidBody.velocity = Vector2.zero;
    }

    private Vector3 TargetDirection(Vector3 towardPlayer)
    {
        int raycastMask = 1 << LayerMask.NameToLayer("ShowsOnMinimap");
        Vector3 moveCastBegin = transform.position;
        moveCastBegin.y += 16;
        float moveCastDistance = 20;
        // The 10x10 box is cast 20 units from a point 16 units above the pivot, against the
        // ShowsOnMinimap layer only.
        RaycastHit2D raycastHit2D = Physics2D.BoxCast(moveCastBegin, new Vector2(10, 10), 0, towardPlayer, moveCastDistance, raycastMask);
        if (raycastHit2D.collider == null)
        {
            return towardPlayer;
        }
        // Example: if (0.6, 0.8) is blocked, this tries (0, 1) and then (1, 0); if both are
        // blocked it returns the blocked direction unchanged.
        Vector3 horOrVerDir = towardPlayer;
        if (Mathf.Abs(horOrVerDir.x) > Mathf.Abs(horOrVerDir.y))
        {
            horOrVerDir.y = 0;
        }
        else
        {
            horOrVerDir.x = 0;
        }
        raycastHit2D = Physics2D.BoxCast(moveCastBegin, new Vector2(10, 10), 0, horOrVerDir, moveCastDistance, raycastMask);
        if (raycastHit2D.collider == null)
        {
            return horOrVerDir.normalized;
        }
        horOrVerDir = towardPlayer;
        if (Mathf.Abs(horOrVerDir.x) > Mathf.Abs(horOrVerDir.y))
        {
            horOrVerDir.x = 0;
        }
        else
        {
            horOrVerDir.y = 0;
        }
        raycastHit2D = Physics2D.BoxCast(moveCastBegin, new Vector2(10, 10), 0, horOrVerDir, moveCastDistance, raycastMask);
        if (raycastHit2D.collider == null)
        {
            return horOrVerDir.normalized;
        }
        return towardPlayer;
    }
    

    private void AdjustTargetDistance()
    {
        _targetDistance = Random.Range(32f, 80f);
    }

    private void SetSpriteDirection()
    {
        var localScale = mainSprite.transform.localScale;
        _turnCounter++;
        // Flips only when the wanted x direction changes sign, never for zero x, and at most once
        // every three frames; Mathf.Sign(0) is 1, so the first flip comes on a move left.
        if (_turnCounter > 2 && !Mathf.Approximately(_intendedDirection.x, 0) && Mathf.Sign(_intendedDirection.x) != Mathf.Sign(_prevDirection.x))
        {
            localScale.x = Mathf.Abs(localScale.x) * Mathf.Sign(_intendedDirection.x);
            _prevDirection = _intendedDirection;
            _turnCounter = 0;
        }

        mainSprite.transform.localScale = localScale;
    }
}
