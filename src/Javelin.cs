/*
 * Flies a projectile leftward at 20 units per second along a falling arc, with upward speed
 * starting at 2 and dropping by 1 each second, tilting as it goes. It freezes below y = -2 and
 * destroys itself on touching a Player.
 */
using UnityEngine;

public class Javelin : MonoBehaviour
{
    float xspeed = 20.0f;
    float yaddspeed = 1f;
    float yspeed = 2.0f;
    // Use this for initialization
    void Start()
    {
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, -20));
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.position.y < -2)
        {
            return;
        }
        yspeed -= Time.deltaTime * yaddspeed;
        transform.Translate(
            new Vector3(-xspeed * Time.deltaTime,
            yspeed * Time.deltaTime,
            0)
            );
        if (transform.rotation.z < 0.34)
        {
            transform.Rotate(new Vector3(0, 0, Time.deltaTime * 100));
        }
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            Object.Destroy(gameObject);
        }
    }
}
