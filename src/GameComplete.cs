/*
 * Three seconds after loading, returns to the main menu with a white transition.
 */
using UnityEngine;

public class GameComplete : MonoBehaviour
{
    void Start()
    {
        Invoke("ReturnToMenu", 3.0f);
    }

    void ReturnToMenu()
    {
        Game.instance.sceneTransitioner.Transition("MainMenu", false, Color.white);
    }
}
