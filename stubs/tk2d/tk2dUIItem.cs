// Stand-in for 2D Toolkit's tk2dUIItem (a touchable button): Click() sends its message, with the item, to its target.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	public void Click()
	{
		if (sendMessageTarget != null && SendMessageOnClickMethodName != "")
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this);
	}
}
