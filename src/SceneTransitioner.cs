/*
 * Fades a full-screen overlay in to a colour, loads a scene, then fades the overlay back out. A
 * flag ignores new requests until the current transition ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneTransitioner : MonoBehaviour
{
    public Image _overlay;
    private bool _isTransitioning;

    public void Transition(string newScene, bool skipFadeOut = false, Color? fadeColor = null)
    {
        if (_isTransitioning)
        {
            return;
        }
        fadeColor ??= Color.black;
        StartCoroutine(TransitionCoroutine(newScene, skipFadeOut, fadeColor.Value));
    }

    private IEnumerator TransitionCoroutine(string newScene, bool skipFadeOut, Color fadeColor)
    {
        _isTransitioning = true;
        _overlay.gameObject.SetActive(true);

        var currentAlpha = 0f;
        // Starting at full alpha skips the fade-in loop, so the scene loads on the first step and
        // only the fade-out plays.
        if (skipFadeOut)
        {
            currentAlpha = 1f;
        }

        while (currentAlpha < 1)
        {
            // Alpha rises by frame time, so each fade lasts about one second whatever the frame
            // rate.
            currentAlpha += Time.deltaTime;
            _overlay.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, currentAlpha);
            yield return null;
        }
        SceneManager.LoadScene(newScene);

        while (currentAlpha > 0)
        {
            currentAlpha -= Time.deltaTime;
            _overlay.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, currentAlpha);
            yield return null;
        }
        _overlay.gameObject.SetActive(false);

        _isTransitioning = false;
    }
}
