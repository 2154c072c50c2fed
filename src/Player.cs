/*
 * Drives the player: arrow input sets a facing direction and slides it sideways, and space casts a
 * 2D ray whose hit Target returns a health change for the HealthBar. After each hit the SpawnPool
 * reports an ending id; a nonzero one freezes the bar and shows that text. An empty bar triggers
 * Death, which blocks all further input.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public SpawnPool m_spawnPool;
    public ParticleSystem m_ps;
    public HealthBar m_health;
    public GameObject m_bar;
    public TextManager m_textMngr;

    private Vector3 m_direction;
    private float m_speed;
    private bool m_dead;

    void Start()
    {
        m_speed = 4.5f;
        m_dead = false;
    }

    private Vector3 GetDirection()
    {
        var direction = m_direction;

        // Priority is up, left, down, then right; with no axis input the previous facing is kept.
        if (Input.GetAxis("Vertical") > 0)
            direction = Vector3.up;
        else if (Input.GetAxis("Horizontal") < 0)
            direction = Vector3.left;
        else if (Input.GetAxis("Vertical") < 0)
            direction = Vector3.down;
        else if (Input.GetAxis("Horizontal") > 0)
            direction = Vector3.right;

        return direction;
    }

    private void Death()
    {
        m_textMngr.changeText(1);

        gameObject.GetComponent<Renderer>().material.color = Color.black;
        m_bar.SetActive(false);

        // Set last so that Update returns early from the next frame on.
        m_dead = true;
    }

    void Update()
    {
        if (m_dead)
        {
            return;
        }

        m_direction = GetDirection();

        if (Input.GetKeyDown("space"))
        {
            // The ray reaches 10 units along the facing; every collider it can hit needs a Target
            // component.
            RaycastHit2D ray = Physics2D.Raycast(transform.position, m_direction, 10);

            if (ray.collider != null)
            {
                var healthChange = ray.transform.GetComponent<Target>().onRayHit();

                m_health.addToHealth(healthChange);

                var endId = m_spawnPool.allHealed();
                if(endId != 0)
                {
                    m_health.stopHealth();
                    m_textMngr.changeText(endId);
                }
            }

            if (m_health.isDead())
            {
                Death();
            } else
            {
                m_ps.Play();
            }
        }
        else if (Input.GetAxis("Horizontal") != 0)
        {
            var axis = Input.GetAxis("Horizontal");
            // Only the horizontal axis moves the player, and not on a frame where space is
            // pressed; a full axis gives 4.5 units per second.
            Vector3 translation = Vector3.right * Time.deltaTime * this.m_speed * axis;
            transform.Translate(translation, Space.Self);
        }

        if (m_health.isDead())
        {
            Death();
        }
    }
}
