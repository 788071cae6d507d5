/*
 * Gives a fighter its weapon: with exactly one entry in weaponList it spawns that weapon as a
 * child with its damage capsule off, then registers itself or the weapon's WeaponCallback on the
 * root character.
 */
using UnityEngine;

public class WeaponScript : MonoBehaviour {
	
	public Transform[] weaponList;

	[HideInInspector] public Transform currentWeapon;

	void Awake(){
		if(weaponList.Length == 1){
			SetUpWeapon(0);
		}
		if(transform.root.GetComponent<AICharacter>() != null){
			transform.root.GetComponent<AICharacter>().currentWeapon = GetComponentInChildren<WeaponCallback>();
		}
		if(transform.root.GetComponent<UserCharacter>() != null){
			transform.root.GetComponent<UserCharacter>().currentWeapon = this;
		}
	}

	public void SetUpWeapon(int index){
		// Spawns only when no child exists, so calling it again never adds a second weapon.
		if(transform.childCount == 0){
			currentWeapon = Instantiate(weaponList[index], transform.position, transform.rotation);
			currentWeapon.parent = transform;
			currentWeapon.name = "CurrentWeapon";
			currentWeapon.GetComponentInChildren<CapsuleCollider>().enabled = false;
		}
	}
}
