/*
 * Pauses play by zeroing Time.timeScale while this object is active; resume and return-to-title
 * both deactivate it, so OnDisable restores scale 1 first.
 */
using UnityEngine;

public class PauseScreen : MonoBehaviour
{
    private void OnEnable()
    {
        Time.timeScale = 0;
    }

    private void OnDisable()
    {
        Time.timeScale = 1;
    }
    
    private void Update()
    {
        
    }

    public void OnResume()
    {
        gameObject.SetActive(false);
    }

    public void OnReturnToTitle()
    {
        gameObject.SetActive(false);
        Game.instance.sceneTransitioner.Transition("MainMenu");
    }

    public void OnQuit()
    {
        Application.Quit();
    }
}
