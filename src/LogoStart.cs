/*
 * Fades a logo image in at Koefitsent alpha per second, holds it WaitTimer seconds once fully
 * opaque, then fades it out and loads the Menu scene at alpha 0.
 */
using UnityEngine;
using UnityEngine.UI;
using Prototype.NetworkLobby;

public class LogoStart : MonoBehaviour
{
    public float Timer;
    public Color MaxColor, MinColor;
    public Image Image;
	public float WaitTimer = 5f;
	float waitTimer;
	public float Koefitsent = 1f;
	bool start = true;

	void Start ()
	{
	}

	void Update()
	{
		if(Image.color.a >= 1f && start)
		{
			start = false;
			waitTimer = Time.timeSinceLevelLoad + WaitTimer;
		}
		else if (Time.timeSinceLevelLoad < waitTimer)
		{
			// Frames during the hold are skipped.
			return;
		}


		if (start)
		{
			Color color = Image.color;
			color.a += Time.deltaTime * Koefitsent;
			Image.color = color;
		}
		else
		{
			Color color = Image.color;
			color.a -= Time.deltaTime * Koefitsent;
			Image.color = color;
		}

		if (!start)
		{
			if (Image.color.a <= 0f)
			{
				Application.LoadLevel("Menu");
			}
		}
	}
}
