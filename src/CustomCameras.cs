using UnityEngine;

/// <summary>
/// Holds the cameras as its children. While the game camera is on, the rig follows the local hero
/// within the clamps of UserInterface, unless freeCam is set.
/// </summary>
public class CustomCameras : MonoBehaviour
{
	public void SwitchCamera(string cameraName)
	{
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).gameObject.SetActive(transform.GetChild(i).name == cameraName);
	}

	private void Update()
	{
		UserInterface userInterface = CustomRefereces.Access.userInterface;
		if (userInterface.freeCam || userInterface.userCharacter == null || !transform.Find("GameCamera").gameObject.activeSelf) return;

		Vector3 hero = userInterface.userCharacter.transform.position;
		Vector3 target = new Vector3(Mathf.Clamp(hero.x, userInterface.xPosClamp.x, userInterface.xPosClamp.y), transform.position.y,
			Mathf.Clamp(hero.z, userInterface.zPosClamp.x, userInterface.zPosClamp.y));
		transform.position = Vector3.Lerp(transform.position, target, userInterface.moveSpeed * Time.deltaTime);
	}
}
