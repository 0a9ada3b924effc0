/*
 * Gives a UI element one pulse. It tweens to scaleMultiplier times the scale captured in Awake
 * over half of scaleTime, and the oncomplete message runs ScaleDownNow for the other half.
 */
using UnityEngine;

public class OneTimeScaler : MonoBehaviour 
{
	const string kScaleActionName = "ScaleAction";

	public float scaleTime = 0.3f;
	public float scaleMultiplier = 1.1f;

	Vector3 _defScale;



	void Awake()
	{
		_defScale = GetComponent<RectTransform>().localScale;
	}


	public void ScaleUpNow()
	{
		// Stopping the named tween first lets a repeated call restart the pulse.
		iTween.StopByName(gameObject, kScaleActionName);
		iTween.ScaleTo(gameObject, iTween.Hash("time", scaleTime / 2, "name", kScaleActionName,
												"scale", new Vector3(_defScale.x * scaleMultiplier,
																		_defScale.y * scaleMultiplier,
																		_defScale.z * scaleMultiplier),
												"oncomplete", "ScaleDownNow",
												"oncompletetarget", gameObject));
	}


	private void ScaleDownNow()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("time", scaleTime / 2, "name", kScaleActionName,
												"scale", _defScale));
	}
}
