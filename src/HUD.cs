/*
 * Each frame copies the player's resource counts into the labels and sizes the health bar from the
 * player's Killable.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour
{
    public TextMeshProUGUI ironLabel;
    public TextMeshProUGUI silverLabel;
    public TextMeshProUGUI goldLabel;
    public Image playerHPBar;

    public GameObject pauseScreen;

    private void Start()
    {
    }

    private void Update()
    {
        ironLabel.SetText(Game.instance.playerData.iron.ToString());
        silverLabel.SetText(Game.instance.playerData.silver.ToString());
        goldLabel.SetText(Game.instance.playerData.gold.ToString());
        var killable = Game.instance.player.GetComponent<Killable>();
        // The cast avoids integer division, which would give 0 at anything below full health.
        var percent = (float)killable.currentHealth / killable.maxHealth;
        // Only anchorMax.x changes, so the bar's right edge sits at the health fraction: 3 of 10
        // health puts it at 0.3.
        playerHPBar.rectTransform.anchorMax = new Vector2(percent, 1);
        
        UpdateCheat();
    }

    private void OnPause()
    {
        if(!pauseScreen.activeSelf)
        {
            pauseScreen.SetActive(true);
        }
    }

    private void UpdateCheat()
    {
        // Adds 500 of each on every frame while all three keys are held, not once per press;
        // pressing P also triggers Game's screenshot key.
        if (Input.GetKey(KeyCode.Q) && Input.GetKey(KeyCode.P) && Input.GetKey(KeyCode.B))
        {
            Game.instance.playerData.iron += 500;
            Game.instance.playerData.silver += 500;
            Game.instance.playerData.gold += 500;
        }
    }
}
