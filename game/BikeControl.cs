/*
 * Applies player input to a 2D rigidbody. Throttle and brake act only while a listed wheel
 * collider touches the collision mask, tilt torque acts even in the air, and nothing happens until
 * StartLevel sets bStarted. FixedUpdate refreshes the grounded flag that Update and BikeSound
 * read. FinishLevel and Death clear bStarted again.
 */
using UnityEngine;
public  class BikeControl : MonoBehaviour
{
    public bool bStarted = false;

    public bool bGrounded = false;

    public  float maxForwardSpeed = 10;

    public  float maxBackwardSpeed = 3;

    public  float engine = 1000;

    public  float brake = 2000;

    public  float angularForce = 1000;

    public  float stopSpeed = 0.5f;

    public  Vector2 COM = Vector2.zero;

    public  Collider2D[] forcedWheels ;

    public  Transform tr ;

    public  Rigidbody2D rigid ;

    public  LayerMask collisionMask ;

    public virtual void  Awake()
    {
        if (!tr)
            tr = transform;
        if (!rigid)
            rigid = (Rigidbody2D)tr.GetComponent(typeof(Rigidbody2D));
        // The centre of mass is set only here, so later changes to COM have no effect.
        rigid.centerOfMass = COM;
    }

    public virtual void  FixedUpdate()
    {
        bGrounded = IsGrounded();
    }

    public virtual void  Update()
    {
        if (!bStarted)
            return;
        // The push direction averages the bike's facing with world right. A bike pointing straight
        // up gives (0,1) + (1,0), normalized to about (0.71, 0.71).
        Vector2 force = (new Vector2(tr.right.x, tr.right.y) + Vector2.right).normalized;
        if (Input.GetAxis("Vertical") > 0 && bStarted && bGrounded)
        {
            // Pressing forward while rolling backward first brakes velocity toward zero by brake ×
            // deltaTime per frame. Engine force is added only once the bike is not moving
            // backward, and only below maxForwardSpeed.
            if ((rigid.velocity.x < 0))
                rigid.velocity = (Vector3.MoveTowards(rigid.velocity, Vector3.zero, brake * Time.deltaTime));
            else if (rigid.velocity.magnitude < maxForwardSpeed)
                rigid.AddForce(force * engine * Time.deltaTime);
        }
        if (Input.GetAxis("Vertical") < 0 && bStarted && bGrounded)
        {
            if ((rigid.velocity.x > 0))
                rigid.velocity = (Vector3.MoveTowards(rigid.velocity, Vector3.zero, brake * Time.deltaTime));
            else if (rigid.velocity.magnitude < maxBackwardSpeed)
                rigid.AddForce(-force * engine * Time.deltaTime);
        }
        // With no input, a bike slower than stopSpeed loses its horizontal velocity but keeps its
        // vertical velocity, so it can still fall.
        if (Input.GetAxis("Vertical") == 0)
        {
            if (rigid.velocity.magnitude < stopSpeed)
            {
                rigid.velocity = new Vector2(0, rigid.velocity.y);
            }
        }
        
        // Positive horizontal input applies negative torque, which rotates the bike clockwise.
        if (Input.GetAxis("Horizontal") > 0 && bStarted)
            rigid.AddTorque(-angularForce * Time.deltaTime);
        if (Input.GetAxis("Horizontal") < 0 && bStarted)
            rigid.AddTorque(angularForce * Time.deltaTime);
    }

    public virtual bool IsGrounded()
    {
        // Only the listed wheel colliders count; other parts touching the ground do not make the
        // bike grounded.
        foreach (Collider2D c in forcedWheels)
        {
            if (c.IsTouchingLayers(collisionMask))
                return true;
        }
        return false;
    }

    public virtual void  StartLevel()
    {
        bStarted = true;
    }

    public virtual void  FinishLevel()
    {
        bStarted = false;
    }

    public virtual void  Death()
    {
        bStarted = false;
        print("DEATH!!!");
    }
}
