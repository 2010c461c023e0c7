/*
 * Tracks health for an object, flashes its sprite red on damage, and plays a spin-and-shrink
 * death. Negative damage heals, capped at maxHealth. Non-player objects are destroyed after the
 * death animation. For the object tagged Player, it also shakes the camera and loads the GameOver
 * scene 2 seconds later, leaving the player object scaled to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Killable : MonoBehaviour
{
    public int currentHealth { get; set; }
    public int maxHealth;

    public SpriteRenderer flashSprite;
    public bool flashOnHit = true;

    private bool _flashing;
    private bool _dying;
    private bool _isPlayer;

    private void Start()
    {
        currentHealth = maxHealth;
        _isPlayer = gameObject.CompareTag("Player");
    }

    public void TakeDamage(int damage)
    {
        if (!_flashing && flashSprite != null && damage > 0)
        {
            StartCoroutine(Flash());
        }

        currentHealth -= damage;

        // Kill runs before the clamp, and _dying turns repeat calls into no-ops, so later hits
        // only lower health further.
        if (currentHealth <= 0)
        {
            Kill();
        }

        // Heals are capped: with max 10 and health 8, TakeDamage(-5) gives 13, then 10.
        if (currentHealth > maxHealth)
        {
            currentHealth = maxHealth;
        }
    }

    private void Kill()
    {
        if (_dying)
        {
            return;
        }
        _dying = true;

        if (!_isPlayer)
        {
            StartCoroutine(Die());
        }
        else
        {
            KillPlayer();
        }
    }

    private void KillPlayer()
    {
        StartCoroutine(Die());

        // Disable player control
        GetComponent<PlayerMovement>().enabled = false;

        Camera.main.GetComponent<FollowCamera>().Shake(0.5f, 6);

        // Invoke finds GameOver by name, so renaming that method breaks the call.
        Invoke("GameOver", 2.0f);
    }

    private void GameOver()
    {
        Game.instance.sceneTransitioner.Transition("GameOver");
    }

    private IEnumerator Flash()
    {
        _flashing = true;
        int numCycles = 3;
        for (int i = 0; i < numCycles; i++)
        {
            float percent = 0f;
            // Each cycle fades green and blue from 1 to 0 and back in about 0.2 s, tinting the
            // sprite red; three cycles take about 0.6 s.
            float cycleSpeed = 10f;
            while (percent < 1f)
            {
                percent += Time.deltaTime * cycleSpeed;
                float combo = Mathf.Lerp(1f, 0f, percent);
                flashSprite.color = new Color(1f, combo, combo);
                yield return null;
            }
            while (percent > 0f)
            {
                percent -= Time.deltaTime * cycleSpeed;
                float combo = Mathf.Lerp(1f, 0f, percent);
                flashSprite.color = new Color(1f, combo, combo);
                yield return null;
            }
            flashSprite.color =  new Color(1f, 1f, 1f);
        }

        _flashing = false;
    }

    private IEnumerator Die()
    {
        // This Killable is a MonoBehaviour and is disabled too, but a disabled behaviour keeps
        // running its coroutines. Renderers, colliders and rigidbodies are not MonoBehaviours and
        // stay on.
        var all = GetComponentsInChildren<Component>();
        foreach (var child in all)
        {
            if (child == flashSprite || child is Transform)
            {
                continue;
            }
            if (child is MonoBehaviour)
            {
                (child as MonoBehaviour).enabled = false;
            }
        }
        // Play death animation
        float percent = 0f;
        var baseScale = transform.localScale;
        while (percent < 1f)
        {
            // Over about 0.5 s the object spins at 1440 degrees per second, about two turns, while
            // shrinking to zero.
            percent += Time.deltaTime * 2f;
            transform.Rotate(new Vector3(0f, 0f, 360f * Time.deltaTime * 4f));
            transform.localScale = Vector3.Lerp(baseScale, Vector3.zero, percent);
            yield return null;
        }

        if (!_isPlayer)
        {
            Destroy(gameObject);
        }

    }
}
