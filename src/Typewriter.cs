/*
 * Reveals a line one character at a time and reports when the player dismisses it. During the
 * reveal, the first OnActivate skips to the full text; the next one sets exitTriggered, which
 * callers poll.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Typewriter : MonoBehaviour
{
    public bool exitTriggered
    {
        get { return _exitTriggered; }
    }

    public TextMeshProUGUI label;

    private string _textToDisplay;

    private int _currentPosition;

    private bool _exitTriggered;

    public void ShowText(string text)
    {
        _textToDisplay = text;
        _currentPosition = 0;
        _exitTriggered = false;
        // Stops a reveal still running for a previous line, so two coroutines never write the
        // label at once.
        StopAllCoroutines();
        StartCoroutine(ShowTextCoroutine());
    }

    private IEnumerator ShowTextCoroutine()
    {
        while (_currentPosition < _textToDisplay.Length)
        {
            _currentPosition++;
            int visibleCharacters = Mathf.Min(_currentPosition, _textToDisplay.Length);

            label.SetText(_textToDisplay.Substring(0, visibleCharacters));

            // At 0.02 s per character, a 31-character line takes about 0.62 s.
            yield return new WaitForSeconds(0.02f);
        }

        label.SetText(_textToDisplay);

        while (!_exitTriggered)
        {
            yield return null;
        }
    }

    void Update()
    {

    }

    private void OnActivate()
    {
        if (_currentPosition < _textToDisplay.Length)
        {
            // Jumping to the end stops the reveal loop at its next check, and the coroutine then
            // prints the whole line.
            _currentPosition = _textToDisplay.Length;
        }
        else
        {
            _exitTriggered = true;
        }
    }

    public void BackupActivate()
    {
        OnActivate();
    }

}
