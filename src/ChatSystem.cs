using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Posts chat lines, to every peer by RPC in a network game, and shows them in ChatText.
/// </summary>
public class ChatSystem : MonoBehaviour
{
	public string username;
	public Text ChatText;
	public Translator ConnectedText;
	public Translator DisconnectedText;
	List<string> lines = new List<string>();

	public void Connected(string name)
	{
		Post(name + " " + ConnectedText.LastText);
	}

	public void Disconect(string name)
	{
		Post(name + " " + DisconnectedText.LastText);
	}

	public void Send(string text)
	{
		Post(username + ": " + text);
	}

	void Post(string line)
	{
		if (Virtual.InNetwork())
		{
			GetComponent<NetworkView>().RPC("AddLine", RPCMode.All, line);
		}
		else
		{
			AddLine(line);
		}
	}

	[RPC]
	void AddLine(string line)
	{
		lines.Add(line);
		ChatText.text = string.Join("\n", lines);
	}
}
