/*
 * Shows an integer score on a bitmap text and gives it a short scale pulse when it rises.
 * Appearing and disappearing are handed to the ObjectAppear component.
 */
using UnityEngine;

[RequireComponent(typeof(BitmapText))]
[RequireComponent(typeof(ObjectAppear))]
public class ScoreController : MonoBehaviour 
{
	const string kScaleActionName = "ScaleUp";

	ObjectAppear _objAppScript;
	BitmapText _bitmapTextScript;

	int _score;
	/// <summary>
	/// Captured in Start, so pulses are relative to the scale at that moment and return to it.
	/// </summary>
	Vector3 _defScale;

	public bool scaleWhileInc = true;
	public float scaleTime = 0.06f;
	public float scaleAmount = 1.1f;

	public int Score
	{
		get { return _score; }
		set 
		{
			int oldScore = _score;
			_score = value; 
			// Setting the same or a lower value redraws the text without a pulse, which lets
			// ResetScore refresh the display.
			if(oldScore >= _score)
			{
				UpdateScore();
			}
			else if(oldScore < _score)
			{
				UpdateScore(scaleWhileInc);				
			}
		}
	}

	void Awake () 
	{
		_objAppScript = GetComponent<ObjectAppear>();
		_bitmapTextScript = GetComponent<BitmapText>();
	}


	void Start () 
	{
		_defScale = transform.localScale;
	}


	public void Appear()
	{
		_objAppScript.AnimateAppearNow();
	}


	public void Disappear()
	{
		_objAppScript.AnimateDisappearNow();
	}


	public void ResetScore()
	{
		Score = 0;
	}


	private void UpdateScore(bool withScale = false)
	{
		_bitmapTextScript.Text = _score.ToString();
		if(withScale)
		{
			ScaleUp();
		}
	}


	private void ScaleUp()
	{
		// Stopping the named tween first lets quick increments restart the pulse from the current
		// size.
		iTween.StopByName(gameObject, kScaleActionName);
		// Only x and y are scaled. On completion the ScaleDown message returns the object to its
		// default size over a fixed 0.1 s.
		iTween.ScaleTo(gameObject, iTween.Hash("name", kScaleActionName, "x", _defScale.x * scaleAmount, "y", _defScale.y * scaleAmount, 
									"time", scaleTime, "oncomplete", "ScaleDown"));
	}


	private void ScaleDown()
	{
		float scaleDownTime = 0.1f;
		iTween.StopByName(gameObject, kScaleActionName);
		iTween.ScaleTo(gameObject, iTween.Hash("name", kScaleActionName, "x", _defScale.x, "y", _defScale.y, "time", scaleDownTime));
	}
}
