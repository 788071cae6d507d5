/*
 * Holds editor references to a name label and a photo image, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class RefreshUserInfo : MonoBehaviour 
{
	public Text userName;
	public RawImage userPhoto;
}
