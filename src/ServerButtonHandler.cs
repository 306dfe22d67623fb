/*
 * Backs one server list button. SetInfo fills the label from a master server host entry and
 * scrolls labels longer than 40 characters back and forth. JoinServer starts a connection only
 * when the host's version equals the local MultiplayerVersion; otherwise it reports which side is
 * older.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ServerButtonHandler : MonoBehaviour
{
    private NetworkManager nm;
    public int serverVersion;
    public Translator password;
    public NetworkManager NM;
    public Translator PlayersOnServer;

    #region To Net Text

    private string MainText;
    private int Num = 0, Length, maxWait;
    private bool Plus;

    #endregion To Net Text

    public int serverNumber = -1;
    private Text myTxt;
    int del;

    void Awake()
    {
        // The manager is looked up by tag, while NM is a separate serialized reference used for
        // the Version label.
        nm = GameObject.FindWithTag("GameManager").GetComponent<NetworkManager>();
        myTxt = GetComponentInChildren<Text>();
    }

    public void JoinServer()
    {
        if (nm.MultiplayerVersion == serverVersion)
        {
            nm.JoinServer(serverNumber);
        }
        else if (nm.MultiplayerVersion > serverVersion)
        {
            // A local version higher than the host's means the server is outdated; a lower one
            // means this client is.
            nm.errorText.text = nm.WrongServerVersion.LastText;
        }
        else if (nm.MultiplayerVersion < serverVersion)
        {
            nm.errorText.text = nm.WrongYouVersion.LastText;
        }
    }

    public void SetInfo(HostData host, int num)
    {
        var text = string.Empty;
        var theName = host.gameName;
        theName = theName.Replace("[Password]", string.Empty);
        text += theName;
        text += " ";
        text += host.connectedPlayers + "/" + host.playerLimit;
        text = text + " " + PlayersOnServer.LastText;
        if (host.passwordProtected)
        {
            text += " " + password.LastText;
        }

        // A host with an empty comment counts as version 8; any other comment must parse as an
        // integer or int.Parse throws.
        if (host.comment == string.Empty)
        {
            serverVersion = 8;
            text += " " + NM.Version.LastText + serverVersion;
        }
        else
        {
            serverVersion = int.Parse(host.comment);
            text += " " + NM.Version.LastText + serverVersion;
        }

        Length = text.Length;
        serverNumber = num;

        // Longer labels scroll: for a 55-character text maxWait becomes 15 and the label drops 0
        // up to 15 leading characters, then counts back, bouncing between the two; Length is also
        // reduced to 15 here.
        if (Length > 40)
        {
            MainText = text;
            maxWait = Length -= 40;
            Plus = true;

            StartCoroutine("InDo");
        }
        else
        {
            myTxt.text = text;
        }
    }

    IEnumerator InDo()
    {
        while (true)
        {
            if (Num >= maxWait)
            {
                Plus = false;
            }
            else if (Num == 0)
                Plus = true;

            myTxt.text = MainText.Remove(0, Num);
            if (Plus)
            {
                Num++;
            }
            else
            {
                Num--;
            }
            // One step every ten fixed time steps, which is 0.2 seconds at the default 0.02.
            yield return new WaitForSeconds(Time.fixedDeltaTime * 10);
        }
    }
}
