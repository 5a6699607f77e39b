/*
 * Drives one player's HUD: a cigar-shaped health bar whose mesh shortens as health falls, three
 * weapon slots whose icons are copied into a shared GUI atlas texture, per-slot overheat gauges,
 * and power-up and bonus labels. CurrentPlayerNumber and CurrentPlayerController should be set
 * first, because the atlas row and every weapon and voice lookup read them. ShowUIElements calls
 * InitHealthBar, which caches the mesh arrays UpdateHealthBar edits, so it must run before any
 * health update. UpdateWeaponTexture fills the per-slot pixel arrays that UpdateWeaponTextureAtlas
 * later writes, and the HUDText flag keeps bonus labels from replacing a shown label while boosts
 * replace whatever is shown.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayerUI : MonoBehaviour
{
    private int currentPlayerNumber;

    private PlayerController playerController;

    /// <summary>
    /// Full-height scale of an overheat gauge; a gauge's y scale is this times the overheat
    /// fraction.
    /// </summary>
    private float overheatMaxScale;

    public Texture2D GuiAtlas;

    public Texture2D[] WeaponTextures;

    public Transform WeaponSlotA;

    public Transform WeaponSlotB;

    public Transform WeaponSlotC;

    public Transform OverheatSlotA;

    public Transform OverheatSlotB;

    public Transform OverheatSlotC;

    public Transform healthTopBurn;

    public Transform healthCigar;

    public GameObject healthAshes;

    public GameObject playerIcon;

    public Material mainGUIMaterial;

    public Transform bonus500Prefab;

    public Transform bonus1000Prefab;

    public Transform bonus2000Prefab;

    public Transform boostSpeedPrefab;

    public Transform boostDamagePrefab;

    public Transform boostArmorPrefab;

    public TextMesh playerLives;

    /// <summary>
    /// x of the health mesh's vertex 0 and of its UV at full health, read in InitHealthBar;
    /// UpdateHealthBar measures both ends from these.
    /// </summary>
    private float originalTopVertPosition;

    private float originalTopUVPosition;

    private float healthBarHeight;

    private Mesh healthCigarMesh;

    /// <summary>
    /// Working copies of the mesh arrays; UpdateHealthBar edits entries 0 and 1 and assigns the
    /// arrays back to the mesh.
    /// </summary>
    private Vector3[] healthNewVertsPositions;

    private Vector2[] healthNewVertsUVs;

    /// <summary>
    /// Icon pixels per slot, opaque and dimmed; 4096 is one 64 by 64 icon, the block size written
    /// into the atlas.
    /// </summary>
    private Color[] weaponIconColorsA;

    private Color[] weaponIconColorsTranspA;

    private Color[] weaponIconColorsB;

    private Color[] weaponIconColorsTranspB;

    private Color[] weaponIconColorsC;

    private Color[] weaponIconColorsTranspC;

    /// <summary>
    /// Multiplying a colour by this keeps RGB and scales alpha to 0.4, giving the dimmed look of
    /// slots that are not current.
    /// </summary>
    private Color alphaTransparent;

    /// <summary>
    /// True while a label is flagged as shown; bonus labels are skipped until it is false.
    /// </summary>
    private bool HUDText;

    /// <summary>
    /// UV x of the burning end at zero health, and how far vertex x moves left between full and
    /// zero health.
    /// </summary>
    private float healthBottomBurnLimitUV;

    private float healthBottomCigarVert;

    public int CurrentPlayerNumber
    {
        set
        {
            currentPlayerNumber = value;
        }
    }

    public PlayerController CurrentPlayerController
    {
        set
        {
            playerController = value;
        }
    }

    public PlayerUI()
    {
        // Player 1 by default, so the atlas row offset stays 0 until this is set to 2.
        currentPlayerNumber = 1;
        overheatMaxScale = 1f;
        weaponIconColorsA = new Color[4096];
        weaponIconColorsTranspA = new Color[4096];
        weaponIconColorsB = new Color[4096];
        weaponIconColorsTranspB = new Color[4096];
        weaponIconColorsC = new Color[4096];
        weaponIconColorsTranspC = new Color[4096];
        alphaTransparent = new Color(1f, 1f, 1f, 0.4f);
        healthBottomBurnLimitUV = 0.713f;
        healthBottomCigarVert = 1.97f;
    }

    /// <summary>
    /// Coroutine that waits 3 seconds, then lowers health from 1 by 0.01 per frame until it is no
    /// longer above 0, roughly 100 frames.
    /// </summary>
    private IEnumerator DebugDecreaseHealthBar()
    {
        yield return new WaitForSeconds(3f);
        float healthValue = 1f;
        while (healthValue > 0f)
        {
            UpdateHealthBar(healthValue);
            healthValue -= 0.01f;
            yield return null;
        }
    }

    /// <summary>
    /// Each label is hidden, and the shared flag cleared, only while that label is shown.
    /// </summary>
    public void HidePowerUp(PlayerUI.PowerUpType powerUpType)
    {
        switch (powerUpType)
        {
            case PowerUpType.Bonus500:
                {
                    if (bonus500Prefab.gameObject.active)
                    {
                        bonus500Prefab.gameObject.active = false;
                        HUDText = false;
                    }
                    break;
                }
            case PowerUpType.Bonus1000:
                {
                    if (bonus1000Prefab.gameObject.active)
                    {
                        bonus1000Prefab.gameObject.active = false;
                        HUDText = false;
                    }
                    break;
                }
            case PowerUpType.Bonus2000:
                {
                    if (bonus2000Prefab.gameObject.active)
                    {
                        bonus2000Prefab.gameObject.active = false;
                        HUDText = false;
                    }
                    break;
                }
            case PowerUpType.Speed:
                {
                    if (boostSpeedPrefab.gameObject.active)
                    {
                        boostSpeedPrefab.gameObject.active = false;
                        HUDText = false;
                    }
                    break;
                }
            case PowerUpType.Damage:
                {
                    if (boostDamagePrefab.gameObject.active)
                    {
                        boostDamagePrefab.gameObject.active = false;
                        HUDText = false;
                    }
                    break;
                }
            case PowerUpType.Armor:
                {
                    if (boostArmorPrefab.gameObject.active)
                    {
                        boostArmorPrefab.gameObject.active = false;
                        HUDText = false;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// MeshFilter.mesh gives this object its own mesh instance, so vertex edits do not touch the
    /// shared asset; vertex 0's x and UV x are taken as the full-health values.
    /// </summary>
    private void InitHealthBar()
    {
        MeshFilter meshFilter = (MeshFilter)healthCigar.GetComponent(typeof(MeshFilter));
        healthCigarMesh = meshFilter.mesh;
        healthNewVertsPositions = healthCigarMesh.vertices;
        healthNewVertsUVs = healthCigarMesh.uv;
        originalTopVertPosition = healthNewVertsPositions[0].x;
        originalTopUVPosition = healthNewVertsUVs[0].x;
    }

    /// <summary>
    /// Collapses and hides all three overheat gauges, then redraws the atlas for the current weapon
    /// from whatever UpdateWeaponTexture last stored; arrays never filled hold all-zero, fully
    /// transparent colours.
    /// </summary>
    public void InitWeaponSlots()
    {
        OverheatSlotA.localScale = new Vector3(overheatMaxScale, 0f, overheatMaxScale);
        OverheatSlotB.localScale = new Vector3(overheatMaxScale, 0f, overheatMaxScale);
        OverheatSlotC.localScale = new Vector3(overheatMaxScale, 0f, overheatMaxScale);
        OverheatSlotA.gameObject.active = false;
        OverheatSlotB.gameObject.active = false;
        OverheatSlotC.gameObject.active = false;
        UpdateWeaponTextureAtlas();
    }

    public void HideWeaponSlots()
    {
        WeaponSlotA.gameObject.active = false;
        WeaponSlotB.gameObject.active = false;
        WeaponSlotC.gameObject.active = false;
        OverheatSlotA.gameObject.active = false;
        OverheatSlotB.gameObject.active = false;
        OverheatSlotC.gameObject.active = false;
    }

    /// <summary>
    /// Shows only slots whose weapon id is above 0 and resets their gauges to empty height, keeping
    /// x and z scale; other slots are left as they were.
    /// </summary>
    public void ShowWeaponSlots()
    {
        if (playerController.WeaponA > 0)
        {
            WeaponSlotA.gameObject.active = true;
            OverheatSlotA.localScale = new Vector3(OverheatSlotA.localScale.x, 0f, OverheatSlotA.localScale.z);
        }
        if (playerController.WeaponB > 0)
        {
            WeaponSlotB.gameObject.active = true;
            OverheatSlotB.localScale = new Vector3(OverheatSlotB.localScale.x, 0f, OverheatSlotB.localScale.z);
        }
        if (playerController.WeaponC > 0)
        {
            WeaponSlotC.gameObject.active = true;
            OverheatSlotC.localScale = new Vector3(OverheatSlotC.localScale.x, 0f, OverheatSlotC.localScale.z);
        }
    }

    public void ShowPowerUp(PlayerUI.PowerUpType powerUpType)
    {
        switch (powerUpType)
        {
            case PowerUpType.Bonus500:
                {
                    // A bonus label is skipped entirely while any label is flagged as shown, so a
                    // bonus never replaces another label.
                    if (!HUDText)
                    {
                        bonus500Prefab.gameObject.active = true;
                        HUDText = true;
                    }
                    break;
                }
            case PowerUpType.Bonus1000:
                {
                    if (!HUDText)
                    {
                        bonus1000Prefab.gameObject.active = true;
                        HUDText = true;
                    }
                    break;
                }
            case PowerUpType.Bonus2000:
                {
                    if (!HUDText)
                    {
                        bonus2000Prefab.gameObject.active = true;
                        HUDText = true;
                    }
                    break;
                }
            case PowerUpType.Speed:
                {
                    // A boost always shows: if a label is flagged, every other label is hidden
                    // first, then the boost takes the flag.
                    if (HUDText)
                    {
                        boostArmorPrefab.gameObject.active = false;
                        boostDamagePrefab.gameObject.active = false;
                        bonus1000Prefab.gameObject.active = false;
                        bonus2000Prefab.gameObject.active = false;
                        bonus500Prefab.gameObject.active = false;
                    }
                    boostSpeedPrefab.gameObject.active = true;
                    HUDText = true;
                    break;
                }
            case PowerUpType.Damage:
                {
                    if (HUDText)
                    {
                        boostArmorPrefab.gameObject.active = false;
                        boostSpeedPrefab.gameObject.active = false;
                        bonus1000Prefab.gameObject.active = false;
                        bonus2000Prefab.gameObject.active = false;
                        bonus500Prefab.gameObject.active = false;
                    }
                    boostDamagePrefab.gameObject.active = true;
                    HUDText = true;
                    break;
                }
            case PowerUpType.Armor:
                {
                    if (HUDText)
                    {
                        boostSpeedPrefab.gameObject.active = false;
                        boostDamagePrefab.gameObject.active = false;
                        bonus1000Prefab.gameObject.active = false;
                        bonus2000Prefab.gameObject.active = false;
                        bonus500Prefab.gameObject.active = false;
                    }
                    boostArmorPrefab.gameObject.active = true;
                    HUDText = true;
                    break;
                }
        }
    }

    public void UpdatePlayerLives(int lives)
    {
        // Skipped when the lives label is missing, for instance once ShowUIElements has destroyed
        // it, since a destroyed object tests false.
        if (playerLives)
        {
            playerLives.text = lives.ToString();
        }
    }

    public void ShowUIElements(bool survivalMode, bool CoOp)
    {
        gameObject.active = true;
        healthCigar.gameObject.active = true;
        // The lives label is shown only outside survival mode and destroyed in survival or co-op,
        // so it remains only in single-player games outside survival.
        if (!survivalMode && playerLives)
        {
            playerLives.gameObject.active = true;
        }
        if ((survivalMode || CoOp) && playerLives)
        {
            UnityEngine.Object.Destroy(playerLives.gameObject);
        }
        healthTopBurn.gameObject.active = true;
        healthAshes.active = true;
        playerIcon.active = true;
        // Caches the health mesh, so this call must come before any UpdateHealthBar.
        InitHealthBar();
    }

    /// <summary>
    /// Toggles only the renderer of a boost label that is already active, so blinking never reveals
    /// a hidden label; bonus labels ignore blinking.
    /// </summary>
    public void BlinkPowerUp(PlayerUI.PowerUpType powerUpType, bool on)
    {
        switch (powerUpType)
        {
            case PowerUpType.Bonus500:
            case PowerUpType.Bonus1000:
            case PowerUpType.Bonus2000:
                {
                    break;
                }
            case PowerUpType.Speed:
                {
                    if (boostSpeedPrefab.gameObject.active)
                    {
                        if (!on)
                        {
                            boostSpeedPrefab.renderer.enabled = false;
                        }
                        else
                        {
                            boostSpeedPrefab.renderer.enabled = true;
                        }
                    }
                    break;
                }
            case PowerUpType.Damage:
                {
                    if (boostDamagePrefab.gameObject.active)
                    {
                        if (!on)
                        {
                            boostDamagePrefab.renderer.enabled = false;
                        }
                        else
                        {
                            boostDamagePrefab.renderer.enabled = true;
                        }
                    }
                    break;
                }
            case PowerUpType.Armor:
                {
                    if (boostArmorPrefab.gameObject.active)
                    {
                        if (!on)
                        {
                            boostArmorPrefab.renderer.enabled = false;
                        }
                        else
                        {
                            boostArmorPrefab.renderer.enabled = true;
                        }
                    }
                    break;
                }
            default:
                {
                    return;
                }
        }
    }

    public void UpdateHealthBar(float healthPercent)
    {
        // Below 5% health a death line plays with 20% chance per call, between 5% and 20% a hurt
        // line with 10% chance per call, so frequent updates raise how often they play.
        if (healthPercent >= 0.05f)
        {
            if (healthPercent < 0.2f && UnityEngine.Random.value < 0.1f)
            {
                VoiceManager.instance.PlayRandomHurt(playerController.CharacterType);
            }
        }
        else if (UnityEngine.Random.value < 0.2f)
        {
            VoiceManager.instance.PlayRandomDeath(playerController.CharacterType);
        }
        // Both ends move linearly with lost health. Example: at 50% health burnUV lies halfway
        // from the start UV to 0.713 and the vertex x moves left by 0.985; at 0% they reach 0.713
        // and 1.97.
        float burnUV = originalTopUVPosition + (healthBottomBurnLimitUV - originalTopUVPosition) * (1f - healthPercent);
        float cigarVert = originalTopVertPosition - healthBottomCigarVert * (1f - healthPercent);
        // Only vertices 0 and 1 move, keeping their y and z; the change shows only once the arrays
        // are assigned back to the mesh.
        healthNewVertsPositions[0] = new Vector3(cigarVert, healthNewVertsPositions[0].y, healthNewVertsPositions[0].z);
        healthNewVertsPositions[1] = new Vector3(cigarVert, healthNewVertsPositions[1].y, healthNewVertsPositions[1].z);
        healthNewVertsUVs[0] = new Vector2(burnUV, healthNewVertsUVs[0].y);
        healthNewVertsUVs[1] = new Vector2(burnUV, healthNewVertsUVs[1].y);
        healthCigarMesh.vertices = healthNewVertsPositions;
        healthCigarMesh.uv = healthNewVertsUVs;
        // The burning tip follows the moved end along x.
        healthTopBurn.localPosition = new Vector3(healthNewVertsPositions[0].x, 0f, 0f);
    }

    public void UpdateOverheatSlot(int slotNumber, float overheatPercent)
    {
        // Slot numbers other than 1, 2 and 3 change nothing.
        switch (slotNumber)
        {
            case 1:
                {
                    // At or above 100% the slot's material turns dark red, through a per-renderer
                    // copy made by renderer.material; below 100% the shared mainGUIMaterial is put
                    // back, which also removes the tint.
                    if (overheatPercent >= 1f)
                    {
                        WeaponSlotA.renderer.material.color = new Color(0.42f, 0f, 0f);
                    }
                    else
                    {
                        WeaponSlotA.renderer.material = mainGUIMaterial;
                    }
                    // Gauge height is overheatMaxScale times the fraction, so 0.5 gives half
                    // height; below 1.5% the gauge is hidden.
                    OverheatSlotA.localScale = new Vector3(overheatMaxScale, overheatMaxScale * overheatPercent, overheatMaxScale);
                    if (overheatPercent >= 0.015f)
                    {
                        OverheatSlotA.gameObject.active = true;
                    }
                    else
                    {
                        OverheatSlotA.gameObject.active = false;
                    }
                    break;
                }
            case 2:
                {
                    if (overheatPercent >= 1f)
                    {
                        WeaponSlotB.renderer.material.color = new Color(0.42f, 0f, 0f);
                    }
                    else
                    {
                        WeaponSlotB.renderer.material = mainGUIMaterial;
                    }
                    OverheatSlotB.localScale = new Vector3(overheatMaxScale, overheatMaxScale * overheatPercent, overheatMaxScale);
                    if (overheatPercent >= 0.015f)
                    {
                        OverheatSlotB.gameObject.active = true;
                    }
                    else
                    {
                        OverheatSlotB.gameObject.active = false;
                    }
                    break;
                }
            case 3:
                {
                    if (overheatPercent >= 1f)
                    {
                        WeaponSlotC.renderer.material.color = new Color(0.42f, 0f, 0f);
                    }
                    else
                    {
                        WeaponSlotC.renderer.material = mainGUIMaterial;
                    }
                    OverheatSlotC.localScale = new Vector3(overheatMaxScale, overheatMaxScale * overheatPercent, overheatMaxScale);
                    if (overheatPercent >= 0.015f)
                    {
                        OverheatSlotC.gameObject.active = true;
                    }
                    else
                    {
                        OverheatSlotC.gameObject.active = false;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Weapon type 0 or less hides the slot; otherwise WeaponTextures[weaponType - 1] is read, so
    /// type 1 is the first texture. The loops take 4096 pixels, a 64 by 64 texture, and keep both
    /// the full icon and a 40% alpha copy; the atlas itself changes only in
    /// UpdateWeaponTextureAtlas.
    /// </summary>
    public void UpdateWeaponTexture(int slot, int weaponType)
    {
        switch (slot)
        {
            case 1:
                {
                    if (weaponType <= 0)
                    {
                        WeaponSlotA.gameObject.active = false;
                    }
                    else
                    {
                        WeaponSlotA.gameObject.active = true;
                        // GetPixels returns a new array, which replaces the slot's array rather
                        // than filling it.
                        weaponIconColorsA = WeaponTextures[weaponType - 1].GetPixels();
                        for (int i = 0; i < 4096; i++)
                        {
                            weaponIconColorsTranspA[i] = weaponIconColorsA[i] * alphaTransparent;
                        }
                    }
                    break;
                }
            case 2:
                {
                    if (weaponType <= 0)
                    {
                        WeaponSlotB.gameObject.active = false;
                    }
                    else
                    {
                        WeaponSlotB.gameObject.active = true;
                        weaponIconColorsB = WeaponTextures[weaponType - 1].GetPixels();
                        for (int j = 0; j < 4096; j++)
                        {
                            weaponIconColorsTranspB[j] = weaponIconColorsB[j] * alphaTransparent;
                        }
                    }
                    break;
                }
            case 3:
                {
                    if (weaponType <= 0)
                    {
                        WeaponSlotC.gameObject.active = false;
                    }
                    else
                    {
                        WeaponSlotC.gameObject.active = true;
                        weaponIconColorsC = WeaponTextures[weaponType - 1].GetPixels();
                        for (int k = 0; k < 4096; k++)
                        {
                            weaponIconColorsTranspC[k] = weaponIconColorsC[k] * alphaTransparent;
                        }
                    }
                    break;
                }
            default:
                {
                    Debug.LogError("wrong texture slot");
                    break;
                }
        }
    }

    /// <summary>
    /// Writes the three 64 by 64 icons side by side at x 0, 64 and 128 in the player's row, y 64
    /// for player 2 and 0 for any other number: the current weapon's slot at full alpha, the other
    /// two dimmed. Apply uploads the texture to the GPU, and runs even when nothing was written.
    /// </summary>
    public void UpdateWeaponTextureAtlas()
    {
        int atlasOffsetY = 0;
        if (currentPlayerNumber == 2)
        {
            atlasOffsetY = 64;
        }
        // Weapon 0 hides all slots instead of drawing, and any value above 3 leaves the pixels
        // unchanged.
        switch (playerController.CurrentWeapon)
        {
            case 0:
                {
                    HideWeaponSlots();
                    break;
                }
            case 1:
                {
                    GuiAtlas.SetPixels(0, atlasOffsetY, 64, 64, weaponIconColorsA);
                    GuiAtlas.SetPixels(64, atlasOffsetY, 64, 64, weaponIconColorsTranspB);
                    GuiAtlas.SetPixels(128, atlasOffsetY, 64, 64, weaponIconColorsTranspC);
                    break;
                }
            case 2:
                {
                    GuiAtlas.SetPixels(0, atlasOffsetY, 64, 64, weaponIconColorsTranspA);
                    GuiAtlas.SetPixels(64, atlasOffsetY, 64, 64, weaponIconColorsB);
                    GuiAtlas.SetPixels(128, atlasOffsetY, 64, 64, weaponIconColorsTranspC);
                    break;
                }
            case 3:
                {
                    GuiAtlas.SetPixels(0, atlasOffsetY, 64, 64, weaponIconColorsTranspA);
                    GuiAtlas.SetPixels(64, atlasOffsetY, 64, 64, weaponIconColorsTranspB);
                    GuiAtlas.SetPixels(128, atlasOffsetY, 64, 64, weaponIconColorsC);
                    break;
                }
        }
        GuiAtlas.Apply();
    }

    /// <summary>
    /// Bonus types are score labels that ignore blinking and yield to any shown label; Speed,
    /// Damage and Armor are boosts that replace whatever label is shown.
    /// </summary>
    public enum PowerUpType
    {
        Bonus500,
        Bonus1000,
        Bonus2000,
        Speed,
        Damage,
        Armor
    }
}
