/*
 * Counts down sonarPeriodTime, showing the remaining fraction as sonarImage's fill, and invokes
 * OnNeedToSonar at zero. Enabling the object restarts the countdown from full.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SonarController : MonoBehaviour 
{
	public Image sonarImage;
	public UnityEvent OnNeedToSonar;
	public float sonarPeriodTime = 5.0f;

	float _timeToSonar;


	void OnEnable()
	{
		_timeToSonar = sonarPeriodTime;
		sonarImage.fillAmount = 1.0f;
	}


	void OnDisable()
	{
	}


	void Update()
	{
		_timeToSonar -= Time.deltaTime;
		sonarImage.fillAmount = _timeToSonar / sonarPeriodTime;
		if(_timeToSonar <= 0.0f)
		{
			NotifyNeedToSonar();
			// Resets to a full period, so the last frame's overshoot is dropped.
			_timeToSonar = sonarPeriodTime;
		}
	}


	private void NotifyNeedToSonar()
	{
		if(OnNeedToSonar != null)
		{
			OnNeedToSonar.Invoke();
		}
	}
}
