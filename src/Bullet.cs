/*
 * On any collision, deals 1 damage if the hit collider has a Killable, then destroys the bullet
 * either way.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        var killable = collision.collider.GetComponent<Killable>();
        if (killable)
        {
            killable.TakeDamage(1);
        }

        Destroy(gameObject);
    }
}
