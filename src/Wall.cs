/*
 * Loses hit points once per second while a collider tagged Drill overlaps it, with damage one more
 * than the drill's level.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    public int hp;
    private float drillTimer;
    private bool beingDrilled;
    private DrillController dc;

    // Start is called before the first frame update
    void Start()
    {
        dc = FindObjectOfType<DrillController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (beingDrilled)
        {
            drillTimer += Time.deltaTime;
            if (drillTimer > 1f)
            {
                TakeDamage(dc.drillLevel + 1);
                // Partial time is kept when the drill leaves, so brief contacts add up; with
                // drillLevel 2, each tick removes 3 hp.
                drillTimer = 0f;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Drill"))
        {
            beingDrilled = true;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Drill"))
        {
            beingDrilled = false;
        }
    }

    void TakeDamage(int damage)
    {
        hp -= damage;
    }
}
