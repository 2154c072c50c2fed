/*
 * Holds a target's health as an unclamped float starting at 0.2, mirrors it into a UI image, and
 * supplies the 0.65 goal that Target compares against.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetHealthBar : MonoBehaviour
{
    public Image health;
    private readonly float healGoal = 0.65f;
    private float currentHealth = 0.2f;

	public void addHealth(float amount)
    {
        currentHealth += amount;
        health.fillAmount = currentHealth;
    }

    public float getHealth()
    {
        return currentHealth;
    }

    public float getHealLimit()
    {
        return healGoal;
    }

    void Start()
    {
        health.fillAmount = currentHealth;
    }

    void Update()
    {
        
    }
}
