/*
 * Runs a pickup through three stages: a spawn hop in which the sprite grows and arcs up and back
 * down while the object drifts sideways, a homing flight to the player at 200 units per second,
 * and a shrink that ends by adding one to the matching iron, silver or gold count. _canCollect is
 * set only when the spawn coroutine ends, which holds back the flight until then.
 * _isBeingCollected stops the collection coroutine from starting twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Collectible : MonoBehaviour
{
    public enum CollectibleType
    {
        Iron,
        Silver,
        Gold,
    }

    public CollectibleType collectibleType;

    [SerializeField] private GameObject sprite;

    private bool _canCollect;
    private bool _isBeingCollected;

    private void Start()
    {
        StartCoroutine(PlaySpawnAnimation());
    }

    private void Update()
    {
        if (!_canCollect)
        {
            return;
        }

        var towardPlayer = Game.instance.player.transform.position - transform.position;
        var distance = towardPlayer.magnitude;
        var towardDirection = towardPlayer.normalized;
        float flySpeed = 200f;
        // Snaps to the player when this frame's step would overshoot; at 60 fps a step is about
        // 3.3 units. The flight keeps running during the shrink, so the pickup stays on a moving
        // player.
        if (flySpeed * Time.deltaTime >  distance)
        {
            transform.position = Game.instance.player.transform.position;
        }
        else
        {
            transform.position += towardDirection * flySpeed * Time.deltaTime;
        }

        if (distance < 5f && !_isBeingCollected)
        {
            _isBeingCollected = true;
            StartCoroutine(PlayCollectionAnimation());
        }
    }

    private IEnumerator PlayCollectionAnimation()
    {
        float time = 1f;
        while (time > 0f)
        {
            time -= Time.deltaTime * 3f;
            sprite.transform.localScale = Vector3.one * time;
            yield return null;
        }

        Collect();
    }

    private void Collect()
    {
        // Destroy takes effect at the end of the frame, so the count below still increments.
        Destroy(gameObject);

        if (collectibleType == CollectibleType.Iron)
        {
            Game.instance.playerData.iron++;
        }
        else if (collectibleType == CollectibleType.Silver)
        {
            Game.instance.playerData.silver++;
        }
        else if (collectibleType == CollectibleType.Gold)
        {
            Game.instance.playerData.gold++;
        }
    }
    
    private IEnumerator PlaySpawnAnimation()
    {
        sprite.transform.localScale = Vector3.zero;
        float time = 0f;
        float jump = Random.Range(20f, 35f);
        // The integer Range excludes its upper bound, giving 0 or 1, so left or right with equal
        // odds.
        float xDirection = Random.Range(0, 2) == 0 ? -1 : 1;
        float xDistance = Random.Range(15f, 30f);
        while (time < 1f)
        {
            // At 3 per second each half of the hop lasts about a third of a second, so over the
            // whole spawn the object drifts roughly 10 to 20 units.
            time += Time.deltaTime * 3f;
            float height = time * time;
            sprite.transform.localScale = Vector3.one * Mathf.Min(1f, time);
            sprite.transform.localPosition = new Vector3(0f, height * jump, 0f);
            transform.Translate(Vector3.right * xDirection * Time.deltaTime * xDistance);
            yield return null;
        }

        while (time > 0f)
        {
            time -= Time.deltaTime * 3f;
            float height = time * time;
            sprite.transform.localPosition = new Vector3(0f, height * jump, 0f);
            transform.Translate(Vector3.right * xDirection * Time.deltaTime * xDistance);
            yield return null;
        }

        _canCollect = true;
    }
}
