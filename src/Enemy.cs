/*
 * Each frame caches the player object and its position through the Game singleton; its other
 * methods have empty bodies.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    float smooth = 0.5f;
    float moveSpeed = 50f;
    GameObject playerClone;
    Vector3 playerPos;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        playerClone = Game.instance.player;
        playerPos = playerClone.transform.position;
    }


    private void SetSpriteDirection()
    {

    }
}
