/*
 * Plays the serialized sound node through the shared sound manager.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour 
{
	[SerializeField]
	private InAudioNode _soundNode;

	public void PlayNow()
	{
		Toolbox.Instance.soundManager.PlaySoundNode(_soundNode);
	}
}
