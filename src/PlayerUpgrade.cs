/*
 * Applies one upgrade, chosen by statToRepair, whenever its Repairable reports functioning, then
 * raises the next repair cost and calls Deactivate. The player's drill, movement and Killable are
 * looked up half a second after Start. The Ship case steps through images and, on reaching the
 * last sprite, runs a win sequence that pulls the player into the ship, shakes the camera, flies
 * the ship upward and loads the GameComplete scene.
 */
using System.Collections;
using UnityEngine;

public class PlayerUpgrade : MonoBehaviour
{
    public DrillController playerDrill;
    public PlayerMovement playerMove;
    public Repairable repairable;
    public Killable playerKillable;
    public string statToRepair;
    private int level = 0;
    public SpriteRenderer mySR;
    public Sprite[] images;

    bool _winning = false;

    AudioSource audioSource;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(FindPlayer());
        audioSource = GetComponent<AudioSource>();
    }

    private IEnumerator FindPlayer()
    {
        yield return new WaitForSeconds(0.5f);
        playerDrill = Game.instance.player.GetComponent<DrillController>();
        playerMove = Game.instance.player.GetComponent<PlayerMovement>();
        playerKillable = Game.instance.player.GetComponent<Killable>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!repairable.isFunctioning)
            return;
        switch (statToRepair)
        {
            case "Drill":
                playerDrill.drillLevel += 1;
                // Costs are multiplied and truncated to int, so an iron cost of 10 becomes 15,
                // then 22.
                repairable.ironRequirement = (int)(repairable.ironRequirement * 1.5f);
                repairable.silverRequirement = (int)(repairable.silverRequirement * 1.2f);
                repairable.goldRequirement = (int)(repairable.goldRequirement * 1.1f);
                repairable.Deactivate();
                break;
            case "MoveSpeed":
                playerMove.moveSpeed += 16;
                repairable.ironRequirement = (int)(repairable.ironRequirement * 1.5f);
                repairable.silverRequirement = (int)(repairable.silverRequirement * 1.2f);
                repairable.goldRequirement = (int)(repairable.goldRequirement * 1.1f);
                repairable.Deactivate();
                break;
            case "HP":
                // Passing negative damage heals the player by 10.
                playerKillable.TakeDamage(-10);
                repairable.Deactivate();
                break;
            case "Ship":
                repairable.ironRequirement = (int)(repairable.ironRequirement * 1.5f);
                repairable.silverRequirement = (int)(repairable.silverRequirement * 1.5f);
                repairable.goldRequirement = (int)(repairable.goldRequirement * 1.5f);
                level += 1;
                // images[0] is the starting sprite; level 1 shows images[1], and the win fires
                // when level reaches images.Length - 1.
                mySR.sprite = images[level];
                if (level == images.Length - 1)
                    Win();
                repairable.Deactivate();
                break;
            default:
                repairable.Deactivate();
                break;
        }
        audioSource.Play();
    }

    private void Win()
    {
        // Guards against starting the win sequence twice.
        if (_winning)
            return;
        _winning = true;
        Game.instance.player.GetComponent<PlayerMovement>().enabled = false;
        StartCoroutine(WinAnimationCoroutine());
    }
    
    private IEnumerator WinAnimationCoroutine()
    {
        repairable.disableRepair = true;
        yield return new WaitForSeconds(0.5f);
        Vector3 startPos = Game.instance.player.transform.position;
        Vector3 endPos = transform.position + Vector3.up * 16;
        float t = 0;
        // t grows three per second, so the player shrinks away while moving to 16 units above the
        // ship in about a third of a second.
        while (t < 1)
        {
            t += Time.deltaTime * 3;
            Game.instance.player.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);
            Game.instance.player.transform.position = Vector3.Lerp(startPos, endPos, t);
            yield return null;
        }

        yield return new WaitForSeconds(1);
        Camera.main.GetComponent<FollowCamera>().Shake(0.5f, 50);
        yield return new WaitForSeconds(3);
        t = 0;
        while (t < 1)
        {
            // Runs about 0.2 seconds, moving the ship up 1000 units per second.
            t += Time.deltaTime * 5;
            transform.Translate(Vector3.up * Time.deltaTime * 1000);
            yield return null;
        }

        Game.instance.sceneTransitioner.Transition("GameComplete", false, Color.white);
    }
}
