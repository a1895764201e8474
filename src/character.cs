/*
 * Moves a CharacterController from axis input each frame, with sprint, jump and gravity. It also
 * turns fast landings into damage to playerHP, and sets isDead once HP drops below 1.
 */
using UnityEngine;

public class character : MonoBehaviour
{
    public bool isDead;
    public int playerHP = 100;
    public bool jumpAllow = true;

    public GameObject player;
    public CharacterController uCharControler;
    public float fallDamage = 0.1f;

    public Vector3 velocity;
    public float yVelocity;
    public float damage;

    private Vector3 moveDirection = Vector3.zero;
    private float speed = 6.0f;
    public float speedStep = 6.0f;
	public float speedShift = 9.0f;
    public float gravity = 20f;
    public float jumpSpeed = 8.0F;

    private void changeHP(int hp)
    {
        playerHP = playerHP + hp;
    }

    void Update()
    {
        velocity = uCharControler.velocity;
        yVelocity = velocity.y;

        // Only falls faster than 10 units per second count. For example, a vertical speed of -15
        // gives damage -1.5, which the int cast truncates to -1 HP, and it is applied only on a
        // frame the controller reports as grounded.
        if (yVelocity < -10f){
            damage = yVelocity * fallDamage;
            if (uCharControler.isGrounded){
                changeHP((int)damage);
                damage = 0;
            }
        }

        if (playerHP < 1){
            playerHP = 0;
            isDead = true;
        }

        if (uCharControler.isGrounded)
        {
            // While grounded, the direction is rebuilt with y at zero. In the air, the last
            // grounded horizontal motion and any jump speed carry over while gravity builds up.
            moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
            moveDirection = transform.TransformDirection(moveDirection);
            moveDirection *= speed;
            if (Input.GetKey(KeyCode.LeftShift)){
                speed = speedShift;
            }
            else{
                speed = speedStep;
            }
            if (jumpAllow)
            {
                if (Input.GetKeyDown(KeyCode.Space))
                    moveDirection.y = jumpSpeed;
            }
        }
        moveDirection.y -= gravity * Time.deltaTime;
        uCharControler.Move(moveDirection * Time.deltaTime);
    }
}
