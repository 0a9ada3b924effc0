/*
 * Plays the scores sound through the shared sound manager on request.
 */
using UnityEngine;

public class PlayScoresSound : MonoBehaviour 
{
	public void PlaySoundNow()
	{
		Toolbox.Instance.soundManager.PlayScoresSound();
	}
}
