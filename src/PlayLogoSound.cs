/*
 * Plays the logo sound through the shared sound manager on request.
 */
using UnityEngine;

public class PlayLogoSound : MonoBehaviour 
{
	public void PlaySoundNow()
	{
		Toolbox.Instance.soundManager.PlayLogoSound();
	}
}
