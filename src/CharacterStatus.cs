/*
 * Drives a character's floating status bar from the UserDataStorage found on this object or an
 * ancestor. Awake finds the bar's widgets by child name and, unless the storage's tag contains
 * "HeadMaster", also fills in name, photo, level and experience. UpdateStatus redraws the bars,
 * fires the "ShowHealth" trigger and spawns hit effects; UserDataStorage and UserActions call it
 * after they change the stored values. While the character lives, each frame keeps the bar facing
 * one way, runs the one-time level scaling and the near-death alarm, and ticks passive
 * regeneration, all by writing directly into the shared UserDataStorage.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharacterStatus : MonoBehaviour 
{
	/// <summary>
	/// These four fields are assigned only for characters whose tag lacks "HeadMaster", so every
	/// use of them repeats that tag check.
	/// </summary>
	[HideInInspector] public Text userName;
	[HideInInspector] public RawImage userPhoto;
	[HideInInspector] public Text charLevel;
	[HideInInspector] public Image charHealth;
	[HideInInspector] public Image charExperience;
	private Animator healthAnim;
	private UserDataStorage userDataStorage;
	/// <summary>
	/// Sibling "Effects" under the parent; its position is where hit effects appear.
	/// </summary>
	private Transform effectsHolder;
	/// <summary>
	/// Set once the level scaling has run, so AutoAdjust does not overwrite health and damage on
	/// later frames.
	/// </summary>
	private bool adjusted;
	/// <summary>
	/// Seconds built up toward the next regeneration tick; it goes back to 0 after each tick.
	/// </summary>
	private float frequency;
	
	private void Awake()
	{
		healthAnim = GetComponent<Animator>();
		userDataStorage = transform.GetComponentInParent<UserDataStorage>();
		effectsHolder = transform.parent.Find("Effects");
		charHealth = transform.Find("HealthValue").GetComponent<Image>();

		// Update userinfo if user is not the headmaster.
		if (!userDataStorage.transform.tag.Contains("HeadMaster"))
		{
			userName = transform.Find("NameValue").GetComponentInChildren<Text>();
			userPhoto = transform.Find("PhotoValue").GetComponentInChildren<RawImage>();
			charLevel = transform.Find("LevelValue").GetComponentInChildren<Text>();
			charExperience = transform.Find("ExpValue").GetComponent<Image>();
			// Draws the initial values; with 0 damage it still takes the else branch and spawns
			// the hit effect.
			UpdateStatus(0);
		}
	}
	
	/// <summary>
	/// The caller must already have changed the stored health; damage only decides which effects
	/// appear.
	/// </summary>
	public void UpdateStatus(int damage)
	{
		if (!userDataStorage.transform.tag.Contains("HeadMaster"))
		{
			userName.text = userDataStorage.userName;
			userPhoto.texture = userDataStorage.userPhoto;
			// Concatenating with an empty string turns the int into text, so level 3 shows "3".
			charLevel.text = string.Empty + userDataStorage.level;
			// Both sides are converted to float so the ratio isn't cut off by integer division:
			// 250 of 1000 gives 0.25, not 0.
			charExperience.fillAmount = Convert.ToSingle(userDataStorage.currentExp) / Convert.ToSingle(userDataStorage.maximumExp);
		}
        charHealth.fillAmount = Convert.ToSingle(userDataStorage.currentHealth) / Convert.ToSingle(userDataStorage.maximumHealth);
        healthAnim.SetTrigger("ShowHealth");

		// Display visual effect for indication of receiving damage.
		if (damage > 0)
		{
            Instantiate(userDataStorage.damageEffectPrefab, effectsHolder.position, Quaternion.identity);
            Transform clone = Instantiate(userDataStorage.damageTextPrefab, transform.position, Quaternion.identity);
            // Every Text under the spawned prefab gets the same label, so 35 damage shows "- 35".
            foreach (Text damageText in clone.GetComponentsInChildren<Text>())
            {
                damageText.text = "- " + damage;
            }
		}
		else
		{
            // Zero or negative damage still plays the hit effect, but no number appears.
            Instantiate(userDataStorage.damageEffectPrefab, effectsHolder.position, Quaternion.identity);
		}
	}
	
	/// <summary>
	/// Once isKilled is set, the billboard, the scaling, the alarm and regeneration all stop.
	/// </summary>
	private void Update()
	{
		if (!userDataStorage.isKilled)
		{
			// Sets an absolute rotation toward world -Z every frame, so the bar ignores how the
			// character is turned.
			transform.rotation = Quaternion.LookRotation(-Vector3.forward);
			AutoAdjust();
			Regeneration(true, 0);
		}
	}

	private void AutoAdjust()
	{
		if (userDataStorage.autoAdjust && !adjusted)
		{
            // Scales stats by level, e.g. level 3 gives 3000/3000 health, heal 3 and damage 69 to
            // 147. Because adjusted then stays true, a later level-up does not rescale this
            // instance.
            if (userDataStorage.maximumHealth != 1000 * userDataStorage.level)
            {
                userDataStorage.currentHealth = 1000 * userDataStorage.level;
                userDataStorage.maximumHealth = 1000 * userDataStorage.level;
                userDataStorage.healValue = 1 * userDataStorage.level;
                userDataStorage.minDamage = 23 * userDataStorage.level;
                userDataStorage.maxDamage = 49 * userDataStorage.level;
                adjusted = true;
            }
		}

		// Plays alarm sound when near death.
        if (userDataStorage.userCharacter != null && userDataStorage.userCharacter.isClonePrefab == false)
        {
            // The alarm starts below 24% of maximum (under 240 of 1000) and stops at or above it;
            // the isPlaying checks keep it from restarting every frame.
            if (userDataStorage.currentHealth < (userDataStorage.maximumHealth * 0.24)
                && userDataStorage.soundEffect.Find("Hazard").GetComponent<AudioSource>().isPlaying == false)
            {
                userDataStorage.soundEffect.Find("Hazard").GetComponent<AudioSource>().Play();
            }

            if (userDataStorage.currentHealth >= (userDataStorage.maximumHealth * 0.24)
                && userDataStorage.soundEffect.Find("Hazard").GetComponent<AudioSource>().isPlaying)
            {
                userDataStorage.soundEffect.Find("Hazard").GetComponent<AudioSource>().Stop();
            }
        }
	}

	/// <summary>
	/// With confirm true (the per-frame call), healAmount is ignored and a timed tick runs. With
	/// confirm false, healAmount is added at once, capped at maximum, without the regeneration flag
	/// or the timer.
	/// </summary>
	public void Regeneration (bool confirm, int healAmount)
	{
        if (confirm)
        {
            // The timer runs only while regeneration is on and health is above 0 and below
            // maximum, so a character at 0 health never heals passively.
            if (userDataStorage.regeneration && userDataStorage.currentHealth > 0 && userDataStorage.currentHealth < userDataStorage.maximumHealth)
            {
                // A tick fires once a full second has built up; any time past 1 s is dropped,
                // because frequency resets to 0.
                if (frequency < 1.0f)
                {
                    frequency += Time.deltaTime;
                }
                else
                {
					// Periodic health regeneration.
					if (userDataStorage.currentHealth + userDataStorage.healValue < userDataStorage.maximumHealth)
						userDataStorage.currentHealth += userDataStorage.healValue;
					else
						userDataStorage.currentHealth = userDataStorage.maximumHealth;

                    // Redraws only the health bar, with no "ShowHealth" trigger or effect.
                    charHealth.fillAmount = Convert.ToSingle(userDataStorage.currentHealth) / Convert.ToSingle(userDataStorage.maximumHealth);
                    frequency = 0;
                }
            }
        }
        else
        {
			// Same cap for direct heals: 900 of 1000 plus 150 gives 1000, not 1050.
			if (userDataStorage.currentHealth + healAmount < userDataStorage.maximumHealth)
				 userDataStorage.currentHealth += healAmount;
			else
				userDataStorage.currentHealth = userDataStorage.maximumHealth;
			
            charHealth.fillAmount = Convert.ToSingle(userDataStorage.currentHealth) / Convert.ToSingle(userDataStorage.maximumHealth);
        }
	}
}
