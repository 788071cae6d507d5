/*
 * Keeps a running chat log in one Text. Outgoing messages go to the UserInterface on the root
 * object and are added as "Me: …"; incoming ones are added under the sender's name. Incoming
 * messages turn the Show and Hide buttons red and replay "Pressed", and sending turns them grey
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomChatbox : MonoBehaviour 
{
	public Text chatContent;
	public InputField inputField;
	
	public void SendHumanMessage()
	{
		// Empty input is ignored. The text is forwarded and logged before the field is cleared.
		if (inputField.text.Length > 0)
		{
			transform.root.GetComponent<UserInterface>().SendHumanMessage(inputField.text);
			chatContent.text = chatContent.text + "\nMe: " + inputField.text;
			PendingNotification(false);
			inputField.text = string.Empty;
		}
	}
	
	public void ReceiveHumanMessage(string sender, string content)
	{
		PendingNotification(true);
		chatContent.text = chatContent.text + "\n" + sender + ": " + content;
	}
	
	public void PendingNotification(bool available)
	{
		if (available)
		{
			transform.Find("Show").GetComponent<Image>().color = Color.red;
			transform.Find("Show").GetComponent<Animator>().Play("Pressed");
			transform.Find("Hide").GetComponent<Image>().color = Color.red;
			transform.Find("Hide").GetComponent<Animator>().Play("Pressed");
		}
		else
		{
			transform.Find("Show").GetComponent<Image>().color = Color.grey;
			transform.Find("Hide").GetComponent<Image>().color = Color.grey;
		}
	}
}
