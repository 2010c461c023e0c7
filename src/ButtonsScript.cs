/*
 * UI button handlers that quit the application or transition to the play scene.
 */
using UnityEngine;

public class ButtonsScript : MonoBehaviour
{
    public void OnQuitGameButton()
    {
        Application.Quit();
    }

    public void OnPlayGameButton()
    {
        Game.instance.sceneTransitioner.Transition("SampleScene");
    }
}
