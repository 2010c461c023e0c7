/*
 * Makes an enemy bite the player while within range. Each frame it checks the distance, switches
 * biting on or off, then advances a timer that deals 5 damage to the player's Killable once per
 * second. While biting, it zeroes the rigidbody and disables any EnemyFollow on the same object so
 * the enemy holds still, and it re-enables EnemyFollow when the player leaves range.
 */
using UnityEngine;

public class BitesPlayer : MonoBehaviour
{
    public float range = 50f;
    public ParticleSystem particleSystem;

    private bool _isBiting;
    private float _biteTimer;
    private float _biteRate = 1f;
    private AudioSource audioSource;

    private void Start()
    {
        particleSystem.enableEmission = false;
        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if (PlayerInRange())
        {
            StartBiting();
        }
        else
        {
            StopBiting();
        }

        UpdateBiting();
    }

    private void UpdateBiting()
    {
        if (!_isBiting)
        {
            return;
        }

        _biteTimer += Time.deltaTime;
        if (_biteTimer >= _biteRate)
        {
            Bite();
            // Resetting to 0 instead of subtracting drops any time past the full second.
            _biteTimer = 0f;
        }
    }

    private void Bite()
    {
        particleSystem.enableEmission = true;

        Game.instance.player.GetComponent<Killable>().TakeDamage(5);

        audioSource.Play();
    }

    private void StartBiting()
    {
        if (_isBiting)
        {
            return;
        }

        _isBiting = true;
        // Starting the timer full lands the first bite on this same frame, because Update calls
        // UpdateBiting right after this.
        _biteTimer = _biteRate;

        var follow = GetComponent<EnemyFollow>();
        if (follow != null)
        {
            GetComponent<Rigidbody2D>().velocity = Vector3.zero;
            follow.enabled = false;
        }

        GetComponentInChildren<Animator>().Play("Bite");

    }

    private void StopBiting()
    {
        _isBiting = false;
        particleSystem.enableEmission = false;
        var follow = GetComponent<EnemyFollow>();
        if (follow != null)
        {
            follow.enabled = true;
        }

        GetComponentInChildren<Animator>().Play("Idle");
    }

    private bool PlayerInRange()
    {
        if (Vector3.Distance(transform.position, Game.instance.player.transform.position) < range)
        {
            return true;
        }

        return false;
    }
}
