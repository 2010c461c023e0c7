/*
 * Plays three intro lines through the Typewriter and waits on each until the player dismisses it.
 * It then hides itself, reveals the minimap and its background, and enables player movement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    public Typewriter _typewriter;

    public GameObject minimapBG;

    public GameObject minimap;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(PlayTutorial());
    }

    private IEnumerator PlayTutorial()
    {
        var firstLine = "Ruh roh, our ship crash landed.";
        var line2 = "Maybe look around for some stuff to repair it? You've got that fancy drill and there are all these rocks.";
        var line3 = "I bet you could repair some of the robots laying around to assist you.";

        _typewriter.ShowText(firstLine);
        // ShowText resets exitTriggered, so this wait only ends when the line just shown is
        // dismissed.
        while (!_typewriter.exitTriggered)
        {
            yield return null;
        }

        _typewriter.ShowText(line2);
        while (!_typewriter.exitTriggered)
        {
            yield return null;
        }

        _typewriter.ShowText(line3);
        while (!_typewriter.exitTriggered)
        {
            yield return null;
        }

        gameObject.SetActive(false);

        minimap.SetActive(true);
        minimapBG.SetActive(true);

        Game.instance.player.GetComponent<PlayerMovement>().enabled = true;
    }

    private void OnActivate()
    {
        // Input received here is forwarded to the typewriter, which advances or dismisses the
        // current line.
        _typewriter.BackupActivate();
    }
}
