/*
 * Keeps the player's health as the fill of a UI image that drains every frame, flashes a colour
 * for one frame on gain or loss, and reports death once the fill reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    public Image health;
    public Color hpFlashColor, damageFlashColor;
    public float flashSpeed;

    private bool stopHP, healed, damaged, dead;
    private Color defaultColor;

	public void stopHealth()
	{
        stopHP = true;
    }

    public bool isDead()
    {
        return dead;
    }

    public void addToHealth(float amount)
    {
        if(amount < 0)
            damaged = true;
        else
            healed = true;

        dead = false;
        health.fillAmount += amount;
    }

    void Start()
    {
        stopHP = false;
        defaultColor = health.color;
    }

    void Update()
    {
        if(stopHP)
        {
            return;
        }
        
        // Drains 1/50 of the bar per second, so a full bar empties in 50 seconds without hits.
        health.fillAmount -= Time.deltaTime/50;

        if (health.fillAmount <= 0)
        {
            dead = true;
        } else if (healed)
        {
            health.color = hpFlashColor;
        } else if (damaged)
        {
            health.color = damageFlashColor;
        } else
        {
            health.color = Color.Lerp(health.color, defaultColor, flashSpeed * Time.deltaTime);
        }

        // Both flags are cleared every frame, so a flash colour is set once and then lerped back
        // toward the default.
        healed = false;
        damaged = false;
    }
}
