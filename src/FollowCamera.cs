/*
 * Keeps the camera on the target's x and y at its starting z, plus a shake offset animated by a
 * coroutine. A shake request is ignored while another is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    public GameObject followTarget;
    private float _zOffset;
    private bool _isShaking;
    private Vector3 _shakeOffset;

    private void Start()
    {
        _zOffset = transform.position.z;
    }

    /// <summary>
    /// LateUpdate runs after every Update, so this uses the target's position for the current
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        if (followTarget == null)
        {
            return;
        }

        var targetPos = new Vector3(followTarget.transform.position.x, followTarget.transform.position.y, _zOffset);
        transform.position = targetPos + _shakeOffset;
    }


    public void Shake(float intensity, int numCycles = 2)
    {
        if (_isShaking)
        {
            return;
        }

        StartCoroutine(ShakeCoroutine(intensity, numCycles));
    }

    private IEnumerator ShakeCoroutine(float intensity, int numCycles)
    {
        _isShaking = true;
        for (int i = 0; i < numCycles; i++)
        {
            // Each cycle picks a random peak of up to 32 units per axis times intensity; the
            // player-death shake at 0.5 reaches up to 16.
            var x = Random.Range(-32f, 32f);
            var y = Random.Range(-32f, 32f);
            var target = new Vector3(x, y, 0f) * intensity;
            float percent = 0f;
            float speed = 10f;
            while (percent < 1f)
            {
                // At speed 10 each leg takes about 0.1 s, so a cycle lasts about 0.2 s; squaring
                // percent eases the motion in.
                percent += Time.deltaTime * speed;
                float force = percent * percent;
                _shakeOffset = Vector3.Lerp(Vector3.zero, target, force);
                yield return null;
            }
            while (percent > 0f)
            {
                percent -= Time.deltaTime * speed;
                float force = percent * percent;
                _shakeOffset = Vector3.Lerp(Vector3.zero, target, force);
                yield return null;
            }
            _shakeOffset = Vector3.zero;
        }

        _isShaking = false;
    }
}
