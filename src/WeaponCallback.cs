/*
 * Deals damage when the weapon touches a solid collider of another team's fighter. The damage is
 * the owner's curDamage plus a roll in weaponDmg. It then disables its own capsule so one swing
 * hits once until re-armed.
 */
using UnityEngine;

public class WeaponCallback : MonoBehaviour {
	public Vector2 weaponDmg = new Vector2(23, 49);
	
	void OnTriggerEnter(Collider hitCollider){
		UserDataStorage rootData = transform.root.GetComponent<UserDataStorage>();
		UserDataStorage userData = hitCollider.GetComponent<UserDataStorage>();
		// A target counts as friendly when the owner's team name contains the target's team name.
		if(!hitCollider.isTrigger && userData!=null && !rootData.teamName.Contains(userData.teamName)){
			// For a player-owned weapon, only the owning instance deals damage.
			if(transform.root.GetComponent<UserCharacter>()!=null && !transform.root.GetComponent<UserCharacter>().isClonePrefab){
				if(hitCollider.tag.Contains("HeadMaster")){
					// E.g. curDamage 10 and a roll of 30.5 give 10 + 30 = 40, since ToInt32 rounds
					// halves to even.
					int totalDmg = rootData.curDamage + System.Convert.ToInt32(Random.Range(weaponDmg.x, weaponDmg.y));
					userData.ReceiveDamage(true, rootData.name, userData.name, totalDmg);
					GetComponent<CapsuleCollider>().enabled = false;
				}else{
					// Off the HeadMaster tag, a player's weapon damages only network-copy players
					// and AI fighters.
					if(hitCollider.GetComponent<UserCharacter>()!=null && hitCollider.GetComponent<UserCharacter>().isClonePrefab){
						int totalDmg = rootData.curDamage + System.Convert.ToInt32(Random.Range(weaponDmg.x, weaponDmg.y));
						userData.ReceiveDamage(true, rootData.name, userData.name, totalDmg);
						GetComponent<CapsuleCollider>().enabled = false;
					}
					if(hitCollider.GetComponent<AICharacter>()!=null){
						int totalDmg = rootData.curDamage + System.Convert.ToInt32(Random.Range(weaponDmg.x, weaponDmg.y));
						userData.ReceiveDamage(true, rootData.name, userData.name, totalDmg);
						GetComponent<CapsuleCollider>().enabled = false;
					}
				}
			}
			// An AI-owned weapon damages any enemy hit, tagged or not.
			if(transform.root.GetComponent<AICharacter>()!=null){
				if(hitCollider.tag.Contains("HeadMaster")){
					int totalDmg = rootData.curDamage + System.Convert.ToInt32(Random.Range(weaponDmg.x, weaponDmg.y));
					userData.ReceiveDamage(true, rootData.name, userData.name, totalDmg);
					GetComponent<CapsuleCollider>().enabled = false;
				}else{
					int totalDmg = rootData.curDamage + System.Convert.ToInt32(Random.Range(weaponDmg.x, weaponDmg.y));
					userData.ReceiveDamage(true, rootData.name, userData.name, totalDmg);
					GetComponent<CapsuleCollider>().enabled = false;
				}
			}
		}
	}
}
