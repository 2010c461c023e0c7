/*
 * Makes an object start broken, greyed and pinned in place, and lets the player restore it by
 * paying iron, silver and gold. Each frame, a broken one within 32 units points the shared
 * RepairUI at itself. OnActivate checks that prompt and the supplies before charging, and
 * SetFunctioningState applies the look and physics for either state.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class Repairable : MonoBehaviour
{
    public bool isFunctioning { get; set; }

    public bool disableRepair { get; set; }

    public int ironRequirement;

    public int silverRequirement;

    public int goldRequirement;

    public bool changesColor = true;

    public RepairUI repairUI;

    // Start is called before the first frame update
    private void Start()
    {
        // Every repairable starts out non-functioning, and the prompt stays hidden until one comes
        // into range.
        SetFunctioningState(false);
        repairUI.Hide();
    }

    private void OnActivate()
    {
        // A repair only goes through while the prompt is showing for this one, and UpdateRepairUI
        // shows it only within 32 units.
        if (CanRepair() && repairUI.gameObject.activeSelf && repairUI.repairable == this)
        {
            SetFunctioningState(true);
            // Supplies are deducted only after CanRepair has passed, so with non-negative
            // requirements no supply drops below zero.
            Game.instance.playerData.iron -= ironRequirement;
            Game.instance.playerData.silver -= silverRequirement;
            Game.instance.playerData.gold -= goldRequirement;
            repairUI.Hide();
        }
    }

    public void Deactivate()
    {
        SetFunctioningState(false);
    }

    public bool CanRepair()
    {
        // A disabled repairable reports false whatever the supplies are, which keeps the prompt on
        // its insufficient panel.
        if (disableRepair)
        {
            return false;
        }
        int ironSupply = Game.instance.playerData.iron;
        int silverSupply = Game.instance.playerData.silver;
        int goldSupply = Game.instance.playerData.gold;

        // All three metals must be covered; for example, 5 iron, 0 silver and 2 gold against
        // requirements of 3, 1 and 0 fails on silver.
        return ironSupply >= ironRequirement
            && silverSupply >= silverRequirement
            && goldSupply >= goldRequirement;
    }

    private void SetFunctioningState(bool functioning)
    {
        isFunctioning = functioning;

        SpriteRenderer spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        Rigidbody2D rigidbody = GetComponentInChildren<Rigidbody2D>();
        Animator animator = GetComponentInChildren<Animator>();

        if (isFunctioning)
        {
            if (changesColor)
            {
                spriteRenderer.color = new Color(1, 1, 1);
            }
            rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;

            if (animator != null)
            {
                animator.speed = 1;
            }
        }
        else
        {
            if (changesColor)
            {
                spriteRenderer.color = new Color(0.5f, 0.5f, 0.5f);
            }
            // A broken body can neither move on either axis nor rotate, while a working one only
            // has its rotation locked.
            rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY;

            if (animator != null)
            {
                animator.speed = 0;
            }
        }
    }

    void Update()
    {
        UpdateRepairUI();
    }

    private void UpdateRepairUI()
    {
        if (isFunctioning)
        {
            return;
        }

        float distance = Vector3.Distance(Game.instance.player.transform.position, transform.position);

        if (distance < 32f && !disableRepair)
        {
            // Show is called every frame while the player is in range, so when several broken
            // repairables are near, the last one to update in a frame owns the prompt.
            repairUI.Show(this);
        }
        else if (repairUI.repairable == this)
        {
            // A prompt shared with another repairable is left to the one it shows.
            repairUI.Hide();
        }
    }
}
