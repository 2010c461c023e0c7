using UnityEngine;
using UnityEngine.SceneManagement;

public class StartScene : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // skipFadeOut starts the overlay opaque, so the main menu loads at once and only the
        // fade-in is seen.
        Game.instance.sceneTransitioner.Transition("MainMenu", skipFadeOut: true);
    }
}
