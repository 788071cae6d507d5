/*
 * Holds one editable string, empty by default, and has no behaviour.
 */
using UnityEngine;

public class RefereceIdentity : MonoBehaviour 
{
	public string identityName = string.Empty;
}
