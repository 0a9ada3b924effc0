/*
 * Gives a UI element press feedback. On pointer down, the listed transforms tween to their
 * starting x scale times _scaleOffset. On pointer up or exit, they spring back with an elastic
 * ease. Start records the starting scales and wires pointer events through an EventTrigger, so it
 * must run before any press. An optional looping pulse on a separate transform plays while idle,
 * stops on press, and resumes once the release tweens finish.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BtnScaleScript : MonoBehaviour
{
	/// <summary>
	/// Each entry is paired with the scale recorded in _objectsDefScale at the same index, and null
	/// entries are not skipped by the loops.
	/// </summary>
	[SerializeField] private Transform[] _objectsToScale;
	[SerializeField] private float _scaleOffset;
	[SerializeField] private Button _refBtn;
	[SerializeField] private bool _ignoreBtn;
	
	[SerializeField] private float _maxScale = 1.1f;
	[SerializeField] private float _minScale = .95f;
	[SerializeField] private float _normalScale = 1f;
	[SerializeField] private float _pauseTime = 1f;
	
	[Header("Pulse")]
	
	[SerializeField] private bool _animatePulse;
	[SerializeField] private Transform _objectToAnimate;

	/// <summary>
	/// Only the x component of each starting scale is kept, and DOScale with a float applies it to
	/// all three axes.
	/// </summary>
	private float[] _objectsDefScale;
	private EventTrigger _trigger;
	private Button _btn;
	/// <summary>
	/// Read by OnPointerEnter and OnPointerExit to re-press or release when the pointer returns to
	/// or leaves the element mid-press.
	/// </summary>
	private bool _pressed;
	private Sequence _pulseSequence;

	private void Start()
	{
		if (_objectsToScale != null && _objectsToScale.Length > 0)
		{
			_objectsDefScale = new float[_objectsToScale.Length];
			
			for (var i = 0; i < _objectsDefScale.Length; i++)
			{
				_objectsDefScale[i] = _objectsToScale[i].localScale.x;
			}
		}

		// An explicit _refBtn wins over a Button on this object; PressObjects reads
		// _btn.interactable, so one of the two must be present.
		if (_refBtn != null) _btn = _refBtn;
		else if (GetComponent<Button>() != null) _btn = GetComponent<Button>();

		// Make button work
		if (GetComponent<EventTrigger>() == null)
		{
			var buttonEvent = gameObject.AddComponent<EventTrigger>();
			// PointerExit is routed to OnPointerUp as well, so dragging off the element releases
			// it and clears _pressed.
			AddEventTriggerListener(buttonEvent, EventTriggerType.PointerDown, 
				data => OnPointerDown());
			AddEventTriggerListener(buttonEvent, EventTriggerType.PointerUp, 
				data => OnPointerUp());
			AddEventTriggerListener(buttonEvent, EventTriggerType.PointerExit, 
				data => OnPointerUp());
		}
		else
		{
			// An existing EventTrigger gets the same three entries appended, and its own entries
			// stay in place.
			var trigger = gameObject.GetComponent<EventTrigger>();
			AddEventTriggerListener(trigger, EventTriggerType.PointerDown, 
				data => OnPointerDown());
			AddEventTriggerListener(trigger, EventTriggerType.PointerUp, 
				data => OnPointerUp());
			AddEventTriggerListener(trigger, EventTriggerType.PointerExit, 
				data => OnPointerUp());
		}

		if (_animatePulse)
		{
			StartAnimatingPulse();
		}
	}

	private void OnDisable()
	{
		if (_pulseSequence != null)
		{
			_pulseSequence.Kill();
			// Returns the pulse target to the normal scale so it does not stay mid-beat; the
			// two-argument Vector3 sets z to 0.
			_objectToAnimate.localScale = new Vector3(_normalScale, _normalScale);
		}
	}


	/// <summary>
	/// Builds a fresh Entry on each call, so registering the same event type twice makes both
	/// callbacks fire.
	/// </summary>
	public static void AddEventTriggerListener(EventTrigger trigger, EventTriggerType eventType, Action<BaseEventData> callback)
	{
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = eventType;
		entry.callback = new EventTrigger.TriggerEvent();
		entry.callback.AddListener(callback.Invoke);
		trigger.triggers.Add(entry);
	}

	public void OnPointerDown()
	{
		StopAnimatingPulse();
	
		_pressed = true;
		PressObjects();
	}

	public void OnPointerUp()
	{
		_pressed = false;
		ReleaseObjects();
	}

	public void OnPointerEnter()
	{
		StopAnimatingPulse();
		
		if (_pressed)
		{
			PressObjects();
		}
	}
	
	public void OnPointerExit()
	{
		if (_pressed)
		{
			ReleaseObjects();
		}
	}

	private void PressObjects()
	{
		// A non-interactable button gets no press animation at all.
		if (!_btn.interactable)
		{
			return;
		}

		for (int i = 0; i < _objectsToScale.Length; i++)
		{
			_objectsToScale[i].DOKill();
			// DOKill cancels any running release tween first so the two don't fight. For example,
			// a starting scale of 1 with _scaleOffset 0.9 shrinks to 0.9 over 0.1 s.
			_objectsToScale[i].DOScale(_objectsDefScale[i] * _scaleOffset, .1f);
		}

		if (!_btn.interactable && !_ignoreBtn)
		{
			StartCoroutine(Wait());
		}
	}

	/// <summary>
	/// Waits 0.05 s, then springs the objects back with a softer elastic than ReleaseObjects and
	/// without restarting the pulse.
	/// </summary>
	private IEnumerator Wait()
	{
		yield return new WaitForSeconds(.05f);
		ReleaseObjectsUn();
	}

	private void ReleaseObjectsUn()
	{
		for (int i = 0; i < _objectsToScale.Length; i++)
		{
			_objectsToScale[i].DOScale(_objectsDefScale[i], .5f)
				.SetEase(Ease.OutElastic, 1f);
		}
	}

	private void ReleaseObjects()
	{
		for (var i = 0; i < _objectsToScale.Length; i++)
		{
			// Every object's completion restarts the pulse, so with several objects
			// StartAnimatingPulse runs once per object. Each run kills the previous sequence, so
			// only one sequence loops.
			_objectsToScale[i].DOScale(_objectsDefScale[i], .4f)
				.SetEase(Ease.OutElastic, 2)
				.OnComplete(() =>
				{
					// The enabled check stops a tween that finishes after OnDisable from
					// restarting the pulse.
					if (_animatePulse && enabled)
					{
						StartAnimatingPulse();
					}
				});
		}
	}

	private void StartAnimatingPulse()
	{
		if (_objectToAnimate == null)
		{
			return;
		}
		
		// Killing the old sequence first keeps a single looping sequence on the target.
		if (_pulseSequence != null)
		{
			_pulseSequence.Kill();
		}
	
		_objectToAnimate.localScale = new Vector3(_normalScale, _normalScale);

		_pulseSequence = DOTween.Sequence();
		// One loop is two beats of min, max, normal at 0.05 + 0.15 + 0.15 s each, so 0.7 s in
		// total, then _pauseTime; SetLoops(-1) repeats it forever.
		_pulseSequence
			.Append(_objectToAnimate.DOScale(_minScale, 0.05f))
			.Append(_objectToAnimate.DOScale(_maxScale, 0.15f))
			.Append(_objectToAnimate.DOScale(_normalScale, 0.15f))
			.Append(_objectToAnimate.DOScale(_minScale, 0.05f))
			.Append(_objectToAnimate.DOScale(_maxScale, 0.15f))
			.Append(_objectToAnimate.DOScale(_normalScale, 0.15f))
			.AppendInterval(_pauseTime)
			.SetLoops(-1);
	}

	private void StopAnimatingPulse()
	{
		if (_objectToAnimate == null)
		{
			return;
		}
		
		if (_pulseSequence != null)
		{
			_pulseSequence.Kill();
		}
	
		// Snaps the target back so a pulse interrupted mid-beat doesn't leave it at min or max
		// scale.
		_objectToAnimate.localScale = new Vector3(_normalScale, _normalScale);
	}
}
