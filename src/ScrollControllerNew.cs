/*
 * Runs a horizontal, wrapping carousel of UI elements chosen by dragging. Drag events move every
 * element by the pointer delta. A fast release starts a decaying spin driven from Update, while a
 * slow release or the end of a spin snaps the nearest element to the center. _objects keeps the
 * fixed order whose indices are reported, and _objectsPositionList is reordered left to right as
 * elements wrap. When a different element becomes nearest the center, a slider sound plays and
 * onElementChangedInScroll gets its index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ScrollControllerNew : MonoBehaviour
{
	private enum ScrollState
	{
		Drugging,
		Spinnig,
		Stabilizing,
		Nothing
	}

	public enum ScrollType
	{
		Cyclic,
		Regular
	}

	public event Action<int> onElementChangedInScroll;

	[Space]
	[SerializeField]
	private RectTransform[] _objects;
	
	[Header("Scroll settings")]
	[SerializeField]
	private float _speedToStartSpin = 5f;
	[SerializeField]
	private float _speedToStopSpin = 1f;
	[SerializeField]
	private float _decelerationFactor = 0.95f;
	[SerializeField]
	private float _spacing = 16f;

	[Space]
	[SerializeField]
	private float _centerObjectScale = 2;
	[SerializeField]
	private float _procentWidthToStartScale = 0.25f;


	ScrollState _scrollState = ScrollState.Nothing;
	int _currentShopCharIndex = 0;
	
	SoundManager _sm;
	StatePersister _sp;

	float _elementWidth;
	float _selfWidth;
	float _allObjectsWidth;

	float _spiningSpeed;
	List<RectTransform> _objectsPositionList;
	float _leftBorder;
	float _rightBorder;
	float _dragFactor;


	void Awake()
	{
		_sm = Toolbox.Instance.soundManager;
		_sp = Toolbox.Instance.statePersister;

		// The first element's width is used for all of them.
		_elementWidth = _objects[0].GetComponent<RectTransform>().sizeDelta.x;
		_selfWidth = GetComponent<RectTransform>().root.GetComponent<RectTransform>().sizeDelta.x;
		// For example, ten elements 200 wide with spacing 16 span 2000 + 9 * 16 = 2144.
		_allObjectsWidth =  _elementWidth * _objects.Length + _spacing * (_objects.Length - 1);
	}


	void Start ()
	{
		_objectsPositionList = _objects.ToList();
		// These reduce to 1.5 * _selfWidth - _allObjectsWidth and _allObjectsWidth - _elementWidth
		// / 2. With a 1080 view and a 2144 span they are -524 and 2044.
		_leftBorder = 0 - (_allObjectsWidth - _selfWidth) + _selfWidth / 2;
		_rightBorder = _selfWidth + (_allObjectsWidth - _selfWidth) - _elementWidth / 2;
		// Converts screen pixels to canvas units. A 2160 pixel screen with a 1080 reference gives
		// 2, so a 10 pixel drag moves elements 5 units.
		_dragFactor = Screen.width / GetComponent<RectTransform>().root.GetComponent<CanvasScaler>().referenceResolution.x;
		MyDebug.LogGreen("SCN: drag factor = " + _dragFactor);
		// _currentShopCharIndex is still 0 here, so a saved index other than 0 plays the slider
		// sound and raises the event once.
		MoveToObject(_sp.CurrentCharIndex);
		_currentShopCharIndex = _sp.CurrentCharIndex;
	}


	void Update()
	{
		if(_scrollState == ScrollState.Drugging || _scrollState == ScrollState.Spinnig)
		{
			CheckAndTransferElementOnMove();
		}

		if(_scrollState == ScrollState.Spinnig)
		{
			Spin();
		}
	}


	public void OnBeginDrag(BaseEventData data)
	{
		// Grabbing a spinning carousel stops the spin and resumes dragging.
		if(_scrollState != ScrollState.Nothing && _scrollState != ScrollState.Spinnig)
		{
			return;
		}

		_scrollState = ScrollState.Drugging;
	}


	public void OnDrag(BaseEventData data)
	{
		if(_scrollState != ScrollState.Drugging)
		{
			return;
		}

		var pointerData = data as PointerEventData;

		if(pointerData != null)
		{
			float offset = pointerData.delta.x;
			MoveObjects(offset / _dragFactor);
		}
	}


	public void OnEndDrug(BaseEventData data)
	{
		if(_scrollState != ScrollState.Drugging)
		{
			return;
		}

		_scrollState = ScrollState.Nothing;
		
		var pointerData = data as PointerEventData;

		if(pointerData != null)
		{
			float offset = pointerData.delta.x;
			// The release speed is the last frame's delta in raw screen pixels, not divided by
			// _dragFactor. It is capped at 4% of Screen.width, which is 43.2 on a 1080 pixel
			// screen.
			if(Mathf.Abs(offset) > _speedToStartSpin)
			{
				if(Mathf.Abs(offset) > Screen.width * 0.04f)
				{
					if(offset < 0)
					{
						offset = Screen.width * -0.04f;
					}
					else
					{
						offset = Screen.width * 0.04f;
					}
				}
				_spiningSpeed = offset;
				_scrollState = ScrollState.Spinnig;
			}
			else
			{
				StabilizeOnNearest();
			}
		}
	}


	private void Spin()
	{
		MoveObjects(_spiningSpeed);
		// At 0.95 per frame, a speed of 43.2 falls below 1 after about 74 frames.
		_spiningSpeed *= _decelerationFactor;

		if(Mathf.Abs(_spiningSpeed) < _speedToStopSpin)
		{
			_scrollState = ScrollState.Nothing;
			StabilizeOnNearest();
		}
	}


	private void CheckAndTransferElementOnMove()
	{
		// Stops at the first element inside the border, and the loop bound caps passes at the
		// element count. An element past the left border moves one slot beyond the last and goes
		// to the end of the list, which keeps the list ordered by x.
		for(int i = 0; i < _objectsPositionList.Count; i++)
		{
			RectTransform firstElement = _objectsPositionList[0];
			RectTransform lastElement = _objectsPositionList[_objectsPositionList.Count - 1];
			
			if(firstElement.anchoredPosition.x < _leftBorder)
			{
				float lastElementPosX = lastElement.anchoredPosition.x;
				Vector2 positionAfterTransfer = firstElement.anchoredPosition;
				positionAfterTransfer.x = lastElementPosX + _elementWidth + _spacing;
				firstElement.anchoredPosition = positionAfterTransfer;
				_objectsPositionList.Remove(firstElement);
				_objectsPositionList.Add(firstElement);
			}
			else
			{
				break;
			}
		}

		for(int i = _objectsPositionList.Count - 1; i >= 0; i--)
		{
			RectTransform firstElement = _objectsPositionList[0];
			RectTransform lastElement = _objectsPositionList[_objectsPositionList.Count - 1];
			
			if(lastElement.anchoredPosition.x > _rightBorder)
			{
				float firstElementPosX = firstElement.anchoredPosition.x;
				Vector2 positionAfterTransfer = lastElement.anchoredPosition;
				positionAfterTransfer.x = firstElementPosX - _elementWidth - _spacing;
				lastElement.anchoredPosition = positionAfterTransfer;
				_objectsPositionList.Remove(lastElement);
				_objectsPositionList.Insert(0, lastElement);
			}
			else
			{
				break;
			}
		}
	}


	private void MoveObjects(float offset)
	{
		for(int i = 0; i < _objects.Length; i++)
		{
			RectTransform obj = _objects[i];
			Vector2 objPosition = obj.anchoredPosition;
			objPosition.x += offset;
			obj.anchoredPosition = objPosition;
		}
		ScaleElements();
		int nearestCharIndex = GetNearestToCenterCharIndex();
		if(_currentShopCharIndex != nearestCharIndex)
		{
			_sm.PlaySliderSound();
			_currentShopCharIndex = nearestCharIndex;
			onElementChangedInScroll?.Invoke(_currentShopCharIndex);
		}
	}


	private void ScaleElements()
	{
		float center = _selfWidth / 2;
		float procWorthToChange = _selfWidth * _procentWidthToStartScale;
		for(int i = 0; i < _objectsPositionList.Count; i++)
		{
			float delta = Mathf.Abs(center - _objectsPositionList[i].anchoredPosition.x);
			if(delta < procWorthToChange)
			{
				// Scale falls linearly from _centerObjectScale at the center to 1 at
				// _procentWidthToStartScale of the width. In a 1080 view that range is 270, and an
				// element 135 away gets (1 - 0.5) * (2 - 1) + 1 = 1.5.
				float scale = (1 - delta / procWorthToChange) * (_centerObjectScale - 1) + 1;
				_objectsPositionList[i].transform.localScale = new Vector3(scale, scale, 1);
			}
			else
			{
				_objectsPositionList[i].transform.localScale = Vector3.one;
			}
		}
	}


	private void StabilizeOnNearest()
	{
		int nearestIndex = GetNearestToCenterCharIndex();
		MoveToObject(nearestIndex);
	}


	private void MoveToObject(int objectIndex)
	{
		// The snap is instant. The wrap check is called directly because Update runs it only while
		// dragging or spinning.
		_scrollState = ScrollState.Stabilizing;
		float offset = _selfWidth / 2 - _objects[objectIndex].anchoredPosition.x;
		MoveObjects(offset);
		CheckAndTransferElementOnMove();
		_scrollState = ScrollState.Nothing;
	}


	private int GetNearestToCenterCharIndex()
	{
		float nearestDelta = float.MaxValue;
		int nearestIndex = 0;
		for(int i = 0; i < _objects.Length; i++)
		{
			float delta = _selfWidth / 2 - _objects[i].anchoredPosition.x;
			float absDelta = Mathf.Abs(delta);
			float absNearestDelta = Mathf.Abs(nearestDelta);
			// The strict comparison keeps the lower index on ties.
			if(absDelta < absNearestDelta)
			{
				nearestIndex = i;
				nearestDelta = delta;
			}
		}
		return nearestIndex;
	}
}
