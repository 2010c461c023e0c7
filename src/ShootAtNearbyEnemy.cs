/*
 * Each frame, while the repairable is functioning, this picks the first tracked enemy that is
 * within range and in clear sight, then either locks onto it or releases the current target.
 * Locking halts and disables any FollowPlayer, plays the shoot animation, and lets a timer fire a
 * bullet at the target every fireRate seconds. Releasing re-enables following and plays the idle
 * animation.
 */
using UnityEngine;

public class ShootAtNearbyEnemy:MonoBehaviour
{
    public float range = 100f;
    public float projectileSpeed = 100f;
    /// <summary>
    /// Seconds between shots, not shots per second: with 1.5 a bullet fires once the timer reaches
    /// 1.5 seconds.
    /// </summary>
    public float fireRate = 1.5f;
    public Repairable repairable;
    bool _isShooting = false;
    float _fireTimer = 0f;
    public GameObject bulletPrefab;
    public GameObject firePosition;
    Enemy _target;
    AudioSource audioSource;
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }
    void Update()
    {
        // Returning here skips StopShooting, so the flag, target and animation keep their last
        // values while not functioning.
        if (repairable.isFunctioning == false)
        {
            return;
        }
        var target = EnemyInRange();
        if (target != null)
        {
            // Start or stop runs every frame, not only when the target changes, so the animation
            // Play and FollowPlayer toggling repeat each frame.
            StartShooting(target);
        }
        else
        {
            StopShooting();
        }
        UpdateShooting();
    }

    void UpdateShooting()
    {
        if (_isShooting == false)
        {
            return;
        }
        if (_target == null)
        {
            return;
        }
        // The timer is not reset on stop or on a target change, so the first shot at a new target
        // can come early.
        _fireTimer += Time.deltaTime;
        if (_fireTimer >= fireRate)
        {
            Fire();
            _fireTimer = 0f;
        }
    }

    void Fire()
    {
        var vectorToTarget = _target.transform.position - firePosition.transform.position;
        GameObject b = Instantiate(bulletPrefab);
        b.transform.position = firePosition.transform.position;
        // The direction is normalized, so bullet speed is always projectileSpeed whatever the
        // distance.
        b.GetComponent<Rigidbody2D>().velocity = vectorToTarget.normalized * projectileSpeed;
        audioSource.Play();
    }

    void StartShooting(Enemy target)
    {
        _isShooting = true;
        _target = target;
        var follower = GetComponent<FollowPlayer>();
        if (follower != null)
        {
            GetComponent<Rigidbody2D>().velocity = Vector3.zero;
            follower.enabled = false;
        }
        //Get the sub-gameObject Sprite, because on all other gameObjects it's Shooty's head
        GetComponentInChildren<Animator>().Play("ShootyBotShoot");
    }

    void StopShooting()
    {
        _isShooting = false;
        var follower = GetComponent<FollowPlayer>();
        if (follower != null)
        {
            follower.enabled = true;
        }
        //Get the sub-gameObject Sprite, because on all other gameObjects it's Shooty's head
        GetComponentInChildren<Animator>().Play("ShootyBotIdle");
    }

    Enemy EnemyInRange()
    {
        // The first match in tracker order wins, not the nearest; range is measured from this
        // transform, sight from firePosition.
        foreach (Enemy enemy in Game.instance.enemyTracker.allEnemies)
        {
            if (Vector3.Distance(transform.position, enemy.transform.position) < this.range
                && LineOfSight(firePosition.transform.position, enemy.transform.position))
            {
                return enemy;
            }
        }
        return null;
    }
    bool LineOfSight(Vector3 start, Vector3 enemyPos)
    {
        // Mask of every layer except FlyingBot and Bot, so the ray passes through bots.
        int alltypes = ~((1 << LayerMask.NameToLayer("FlyingBot")) | 1 << LayerMask.NameToLayer("Bot"));

        RaycastHit2D visionCheck = Physics2D.Raycast(start,
                                                    (enemyPos - start).normalized,
                                                    (enemyPos - start).magnitude,
                                                    alltypes);

        // True when the first collider hit has an Enemy, which need not be the enemy being tested.
        if (visionCheck.collider != null && visionCheck.collider.GetComponent<Enemy>() != null)
        {
            return true;
        }
        return false;
    }
}
