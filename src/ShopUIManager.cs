/*
 * Handles the settings buttons. One toggles the settings panel, and the sound and music buttons
 * flip the persisted flags on StatePersister and then swap their icons to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopUIManager : MonoBehaviour 
{
	public GameObject settingsCanvas;
	public Image soundSettingsIcon;
	public Image musicSettingsIcon;
	public Image recSettingsIcon;

	[HeaderAttribute("Pics")]
	public Sprite soundEnabledIcon;
	public Sprite soundDisabledIcon;
	public Sprite musicEnabledIcon;
	public Sprite musicDisabledIcon;
	public Sprite recEnabledIcon;
	public Sprite recDisabledIcon;

	public Animator uiAnimator;


	void Start()
	{

	}

	#region input handling

	// --------- INPUT HANDLING METHODS -----------

	public void SettingsButtonPressed()
	{
		if(settingsCanvas.activeSelf)
		{
			settingsCanvas.SetActive(false);
		}
		else
		{
			settingsCanvas.SetActive(true);
		}
	}


	public void SoundButtonPressed()
	{
		Toolbox.Instance.statePersister.SoundEnabled = !Toolbox.Instance.statePersister.SoundEnabled;
		// Icons change only through these handlers, since Start sets none.
		UpdateSettingsButtonsSprites();
	}


	public void MusicButtonPressed()
	{
		Toolbox.Instance.statePersister.MusicEnabled = !Toolbox.Instance.statePersister.MusicEnabled;
		UpdateSettingsButtonsSprites();
	}


	public void BackButtonPressed()
	{
	}

	#endregion


	#region animations

	// --------- ANIMATION METHODS -----------

	private void UpdateSettingsButtonsSprites()
	{
		// Each icon shows the enabled or disabled sprite for the current flag value.
		if(Toolbox.Instance.statePersister.SoundEnabled)
		{
			soundSettingsIcon.sprite = soundEnabledIcon;
		}
		else
		{
			soundSettingsIcon.sprite = soundDisabledIcon;
		}
		if(Toolbox.Instance.statePersister.MusicEnabled)
		{
			musicSettingsIcon.sprite = musicEnabledIcon;
		}
		else
		{
			musicSettingsIcon.sprite = musicDisabledIcon;
		}
	}

	#endregion
}
