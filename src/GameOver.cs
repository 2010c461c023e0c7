/*
 * Three seconds after loading, transitions back to the main menu scene.
 */
using UnityEngine;

public class GameOver : MonoBehaviour
{
    private void Start()
    {
        Invoke("ReturnToTitle", 3.0f);
    }

    void ReturnToTitle()
    {
        Game.instance.sceneTransitioner.Transition("MainMenu");
    }
}
