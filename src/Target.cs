/*
 * Reacts to the player's ray: each hit raises the target's own health bar and decides whether it
 * is healed, killed or only recoloured, and returns the player's health change. Healed targets
 * then float upward and hide, and when the pool re-enables one, its bar is reset.
 */
using System;
using UnityEngine;

public class Target : MonoBehaviour
{
    public ParticleSystem m_ps;
    public TargetHealthBar m_healthBar;
    public GameObject m_bar;

    private Color m_color;
    private bool m_healed, m_dead;

    public void playTrueEnd()
    {
        m_ps.loop = true;
        m_ps.Play();
    }

    public bool isHealed()
    {
        return m_healed;
    }

    public bool isDead()
    {
        return m_dead;
    }

    private float getRange(float currentColor)
    {
        var maxRandom = 1f - currentColor;
        var result = (currentColor != 1f) ? maxRandom : 1f;

        return result;
    }

    private float getRandom(float currentColor)
    {
        // The upper bound is the room left up to 1, or 1 for a full channel; e.g. a channel at 0.4
        // draws from -0.25 to 0.6, leaving it between -0.2 and 0.65.
        var maxRandom = (currentColor != 1.0) ? 1f - currentColor : 1f;
        var result = UnityEngine.Random.Range(-0.25f, maxRandom);

        return result;
    }

    public float onRayHit()
    {
        float result = 0.00f;
        m_healthBar.addHealth(UnityEngine.Random.Range(0.2f, 0.3f));
        var currentHealth = m_healthBar.getHealth();
        var healLimit = m_healthBar.getHealLimit();

        // Checked before the heal goal, so overhealing kills: a bar at 0.7 hit for 0.25 reaches
        // 0.95, turns the target black and costs the player 0.25.
        if (currentHealth >= 0.93f)
        {
            m_color = Color.black;
            result = -0.25f;

            m_healed = false;
            m_dead = true;

            m_bar.SetActive(false);
        } else if (currentHealth > healLimit)
        {
            result = 0.15f;
            m_healed = true;

            m_ps.Play();
        } else
        {
            // Below the 0.65 goal the target only changes colour, and the player's health is
            // unchanged.
            m_color.r -= getRandom(m_color.r);
            m_color.g -= getRandom(m_color.g);
            m_color.b -= getRandom(m_color.b);
        }
        
        gameObject.GetComponent<Renderer>().material.color = m_color;
        return result;
    }

    // Use this for initialization
    void Start()
    {
        // m_color is the working colour that each hit modifies and writes back to the material.
        m_color = gameObject.GetComponent<Renderer>().material.color;
        m_healed = false;
    }

    /// <summary>
    /// A healed target that the pool shows again comes back as a new one, its bar at the start.
    /// </summary>
    void OnEnable()
    {
        if(m_healed)
        {
            m_healed = false;
            // addHealth only adds, so adding 0.2 minus the current value sets the bar back to 0.2;
            // e.g. a bar at 0.7 adds -0.5.
            m_healthBar.addHealth(0.2f - m_healthBar.getHealth());
        }
    }

    /// <summary>
    /// A healed target rises 8.5 units per second and hides once above y = 9, still counted as
    /// healed, with its colour reset to white.
    /// </summary>
    void FixedUpdate()
    {
        if(m_healed)
        {
            Vector3 translation = Vector3.up * Time.deltaTime * 8.5f;
            transform.Translate(translation, Space.Self);
            if(transform.position.y > 9.0f)
            {
                gameObject.SetActive(false);
                gameObject.GetComponent<Renderer>().material.color = Color.white;
            }
        }
    }
}
