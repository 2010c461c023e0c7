/*
 * Reads raw axis input each frame to turn the drill and the player sprite, then moves the
 * rigidbody in FixedUpdate at twice moveSpeed.
 */
using System;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public float moveSpeed;
    private Rigidbody2D myRB;
    private Vector3 moveInput;
    private DrillController myDC;
    [SerializeField] private SpriteRenderer mainSprite;

    private void Start()
    {
        myRB = GetComponent<Rigidbody2D>();
        myDC = GetComponent<DrillController>();
    }

    // Update is called once per frame
    private void Update()
    {
        float horMove = Input.GetAxisRaw("Horizontal");
        float verMove = Input.GetAxisRaw("Vertical");

        // Vertical input wins, so diagonals face the drill North or South and leave the sprite
        // scale untouched.
        if (verMove > 0)
        {
            this.myDC.UpdateDrillFacing("North");
        } else if (verMove < 0)
        {
            this.myDC.UpdateDrillFacing("South");
        } else if (horMove > 0)
        {
            this.myDC.UpdateDrillFacing("East");
            Vector3 scale = mainSprite.transform.localScale;
            // Sets scale x to exactly -1 for East, while West uses 1.
            scale.x = -1f;
            mainSprite.transform.localScale = scale;
        } else if (horMove < 0)
        {
            this.myDC.UpdateDrillFacing("West");
            Vector3 scale = mainSprite.transform.localScale;
            scale.x = 1f;
            mainSprite.transform.localScale = scale;
        }

        moveInput = new Vector3(horMove, verMove, 0f);
        // Normalizing keeps diagonal speed equal to straight speed.
        moveInput.Normalize();
    }

    private void FixedUpdate()
    {
        if (moveInput != Vector3.zero)
        {
            
            
            myRB.velocity = moveInput * moveSpeed * 2;
        }
        else
            myRB.velocity = new Vector3(0, 0, 0);
    }
}
