/*
 * Runs five action slots for the user's character: slot 0 is Attack and slots 1–4 are
 * SkillA–SkillD, fired by UI buttons or keypad keys 5, 4, 8, 6 and 2. Firing a ready slot rolls
 * damage, disables the slot's button, starts its cooldown from UserInterface.skillTime and sends a
 * [name, damage, seconds] record through SendActiontData. Update counts cooldowns down, drains
 * each slot's fill image and re-enables the button when the count reaches zero; while the
 * character is dead it clears every cooldown instead. All character state is reached through
 * CustomRefereces.Access.userInterface.userCharacter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserActions : MonoBehaviour 
{
	/// <summary>
	/// The slot fired most recently; each action method sets it before calling GetDamage, which
	/// reads it as the multiplier.
	/// </summary>
	private int currentIndex;
	/// <summary>
	/// Filled from child Buttons in Awake; each slot's entry is replaced when it fires.
	/// </summary>
	private Button[] currentButton;
    /// <summary>
    /// Cooldown seconds left per slot; a slot is ready only when this is exactly 0.
    /// </summary>
    private float[] currentTime = new float[5];
	/// <summary>
	/// Full cooldown per slot, kept so the fill can show the remaining share.
	/// </summary>
	private float[] totalTime = new float[5];
	/// <summary>
	/// One fill image per slot; the image's parent holds that slot's Button.
	/// </summary>
	public Image[] attackList;
	
	private void Awake()
	{
		currentButton = GetComponentsInChildren<Button>();
	}
	
	private void Update()
	{
		if (!CustomRefereces.Access.userInterface.userCharacter.userDataStorage.isKilled)
		{
			// Operates the action button when UI button is pressed.
			for (int i = 0; i < currentButton.Length; i ++)
			{
				// With a 4 s cooldown and 1 s gone, the fill is 3/4 = 0.75. The last step usually
				// goes below zero; the next frame's else branch sets it back to exactly 0, which
				// the readiness test needs.
				if (currentTime[i] > 0)
				{
					currentTime[i] -= Time.deltaTime;
					attackList[i].fillAmount = currentTime[i] / totalTime[i];
				}
				else if (currentButton[i] != null && !currentButton[i].interactable)
				{
					currentTime[i] = 0;
					currentButton[i].interactable = true;
				}
			}
			
			// Operates the action button when keyboard is pressed.
            if (Input.GetKeyDown(KeyCode.Keypad5))
                Attack();
            
			if (Input.GetKeyDown(KeyCode.Keypad4))
                SkillA();

            if (Input.GetKeyDown(KeyCode.Keypad8))
                SkillB();

            if (Input.GetKeyDown(KeyCode.Keypad6))
                SkillC();
            
			if (Input.GetKeyDown(KeyCode.Keypad2))
                SkillD();
		}
		else
		{
			// Stop all action button cooldown if the character is killed.
			for (int i = 0; i < currentButton.Length; i ++)
			{
				// Cooldowns reset to 0 and fills to full, but buttons stay disabled. After revival
				// the else-if branch above enables them again.
				if (currentTime[i] != 0)
				{
					currentTime[i] = 0; attackList[i].fillAmount = 1;
				}
			}
		}
	}
	
	/// <summary>
	/// Refreshes the status bar with 0 damage, and only for a living character.
	/// </summary>
	public void ShowPlayerStats()
	{
		if (CustomRefereces.Access.userInterface.userCharacter != null)
		{
			if (!CustomRefereces.Access.userInterface.userCharacter.userDataStorage.isKilled)
				CustomRefereces.Access.userInterface.userCharacter.userDataStorage.characterStatus.UpdateStatus(0);
		}
	}

	/// <summary>
	/// Works only while dead. The second element is "0" for a team name containing "Team0" and "1"
	/// otherwise; ReceivedRevivedData uses this element as the teamSpawns index.
	/// </summary>
	public void Revived ()
	{
		if (CustomRefereces.Access.userInterface.userCharacter.userDataStorage.isKilled)
		{
			// Sents the revival data of user controlled character.
			if (CustomRefereces.Access.userInterface.userCharacter.GetComponent<UserDataStorage>().teamName.Contains("Team0"))
			{
				string[] data = new string [] {"Revived", "0", string.Empty};
				CustomRefereces.Access.userInterface.SendRevivedData(data);
			}
			else
			{
				string[] data = new string [] {"Revived", "1", string.Empty};
				CustomRefereces.Access.userInterface.SendRevivedData(data);
			}
		}
	}
	
	/// <summary>
	/// Damage is the random base times the slot index, Attack at slot 0 taking the base once.
	/// Random.Range on ints excludes its maximum: 23 to 48 times 2 gives 46 to 96.
	/// </summary>
	public string GetDamage ()
	{
		// SkillD at slot 4 with base 23 to 49 rolls 23 to 48, then multiplies by 4 to give 92 to
		// 192.
		int currentDamage = UnityEngine.Random.Range (CustomRefereces.Access.userInterface.userCharacter.userDataStorage.minDamage, 
								CustomRefereces.Access.userInterface.userCharacter.userDataStorage.maxDamage) * Math.Max(1, currentIndex);
		
		return Convert.ToString(currentDamage);
	}
	
	/// <summary>
	/// The five action methods differ only in slot index, action name and the seconds value in the
	/// third element.
	/// </summary>
	public void Attack()
	{
		currentIndex = 0;
        // Testing for exactly 0 means the slot must first be reset by Update, not merely counted
        // down.
        if (!CustomRefereces.Access.userInterface.userCharacter.userDataStorage.isKilled && currentTime[currentIndex] == 0)
        {
			currentTime[currentIndex] = CustomRefereces.Access.userInterface.skillTime[currentIndex];
			// The full length is copied so Update can compute remaining / total.
			totalTime[currentIndex] = currentTime[currentIndex];
			// The button is looked up again from the fill image's parent, replacing the entry from
			// Awake.
			currentButton[currentIndex] = attackList[currentIndex].transform.parent.GetComponent<Button>();
            currentButton[currentIndex].interactable = false;

			// UserCharacter.ReceivedActionData uses the name as an animator trigger, the damage as
			// curDamage and the seconds as how long the weapon collider stays on.
			string[] data = new string [] { "Attack", GetDamage(), Convert.ToString(1.46f) };
            CustomRefereces.Access.userInterface.SendActiontData(data);
        }
	}

	/// <summary>
	/// Slot 1, with a 1.76 s collider window; SkillB uses the same window.
	/// </summary>
	public void SkillA()
	{
		currentIndex = 1;
        if (!CustomRefereces.Access.userInterface.userCharacter.userDataStorage.isKilled && currentTime[currentIndex] == 0)
        {
			currentTime[currentIndex] = CustomRefereces.Access.userInterface.skillTime[currentIndex];
			totalTime[currentIndex] = currentTime[currentIndex];
			currentButton[currentIndex] = attackList[currentIndex].transform.parent.GetComponent<Button>();
            currentButton[currentIndex].interactable = false;
			
			string[] data = new string [] { "SkillA", GetDamage(), Convert.ToString(1.76f) };
            CustomRefereces.Access.userInterface.SendActiontData(data);
        }
	}

	public void SkillB()
	{
		currentIndex = 2;
        if (!CustomRefereces.Access.userInterface.userCharacter.userDataStorage.isKilled && currentTime[currentIndex] == 0)
        {
			currentTime[currentIndex] = CustomRefereces.Access.userInterface.skillTime[currentIndex];
			totalTime[currentIndex] = currentTime[currentIndex];
			currentButton[currentIndex] = attackList[currentIndex].transform.parent.GetComponent<Button>();
            currentButton[currentIndex].interactable = false;
			
			string[] data = new string [] { "SkillB", GetDamage(), Convert.ToString(1.76f) };
            CustomRefereces.Access.userInterface.SendActiontData(data);
        }
	}

	/// <summary>
	/// Slot 3, with a 2.24 s window; SkillD below uses 2.40 s.
	/// </summary>
	public void SkillC()
	{
		currentIndex = 3;
        if (!CustomRefereces.Access.userInterface.userCharacter.userDataStorage.isKilled && currentTime[currentIndex] == 0)
        {
			currentTime[currentIndex] = CustomRefereces.Access.userInterface.skillTime[currentIndex];
			totalTime[currentIndex] = currentTime[currentIndex];
			currentButton[currentIndex] = attackList[currentIndex].transform.parent.GetComponent<Button>();
            currentButton[currentIndex].interactable = false;
			
			string[] data = new string [] { "SkillC", GetDamage(), Convert.ToString(2.24f) };
            CustomRefereces.Access.userInterface.SendActiontData(data);
        }
	}

	public void SkillD()
	{
		currentIndex = 4;
        if (!CustomRefereces.Access.userInterface.userCharacter.userDataStorage.isKilled && currentTime[currentIndex] == 0)
        {
			currentTime[currentIndex] = CustomRefereces.Access.userInterface.skillTime[currentIndex];
			totalTime[currentIndex] = currentTime[currentIndex];
			currentButton[currentIndex] = attackList[currentIndex].transform.parent.GetComponent<Button>();
            currentButton[currentIndex].interactable = false;
			
			string[] data = new string [] { "SkillD", GetDamage(), Convert.ToString(2.40f) };
            CustomRefereces.Access.userInterface.SendActiontData(data);
        }
	}
}
