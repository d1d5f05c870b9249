/*
 * Takes damage and a push force, and when health runs out turns the object into a free physics
 * body flung by that force.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Breakeable : MonoBehaviour
{

    public float mass = 100f, breakForceMultiplier = 1f, health = 1f;

    private int meshIndex;

    private Rigidbody rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// While health is above zero each call subtracts damage, and the call that takes it to zero or
    /// below adds a Rigidbody if none exists, frees its constraints and schedules destruction after
    /// 60 seconds. Later calls only reset the velocity, using the body set up on that earlier call.
    /// </summary>
    public void Break(Vector3 force, float damage)
    {
        if (health > 0f)
        {
            health -= damage;

            if (health <= 0f)
            {
                if (rb == null)
                {
                    rb = gameObject.AddComponent<Rigidbody>();
                    rb.mass = mass;
                }

                rb.constraints = RigidbodyConstraints.None;
                // Velocity is force times breakForceMultiplier over mass, for example a force of
                // (200,0,0) with multiplier 1 and mass 100 gives (2,0,0).
                rb.velocity = (force * breakForceMultiplier) / mass;
                Destroy(gameObject, 60f);
            }
        }
        else
        {
            rb.velocity = (force * breakForceMultiplier) / mass;
        }
    }
}
