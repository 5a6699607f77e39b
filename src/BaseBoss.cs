/*
 * Base for bosses: defaults co-op kill-from-behind to true, switches the run animation to walk
 * after base setup, and binds the shared boss health bar, which ShowHealthBar enables and resets
 * only while its renderer is off.
 */
using UnityEngine;

[RequireComponent(typeof (AudioSource))]
public class BaseBoss : BaseEnemy
{
    protected BottleHealth healthBar;

    public bool coOpKillFromBehind;

    public Transform deadModelPrefab;

    public bool shouldPlayCutscene;

    public BaseBoss()
    {
        coOpKillFromBehind = true;
    }

    protected void InitHealthBar()
    {
        healthBar = AManager.instance.BossBottleHealth;
        if (!healthBar)
        {
            Debug.LogError("healthBar not set right on Boss");
        }
    }

    protected void ShowHealthBar()
    {
        if (healthBar && !healthBar.renderer.enabled)
        {
            healthBar.renderer.enabled = true;
            healthBar.ResetHealthBar();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        runAnimation = "walk";
    }
}
