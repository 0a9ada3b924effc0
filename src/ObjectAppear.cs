/*
 * Slides this object with iTween from where it stood at Awake to a point given in viewport
 * coordinates, picked for landscape or portrait, and back again on disappear. Axis locks keep the
 * current x or y, and the jump flags snap one axis first so only the other animates. When an
 * appear finishes, an optional inner sprite bounce runs and then every listed script is enabled.
 */
using System.Collections;
using UnityEngine;

public class ObjectAppear : MonoBehaviour 
{
    [Header ("Position options")]
    public Camera cameraToPos;
	public Vector2 normPosInLanscape, normPosInPortrait;
	public bool lockX, lockY;
    public bool easeBackOut = false;
    public bool jumpXBeforeY = false;
    public bool jumpYBeforeX = false;

	[Header ("Inner sprite moving")]
	public GameObject innerSprite;
	public bool easeBackOutInnerSpr = false;
	
	[Header ("Other scripts enable")]
	public MonoBehaviour[] whatToEnable;

    public float timeToMove = 0.5f;

    private Camera _camera;
	private Vector3 _newPos;
	
	private Vector3 _defPos;

	void Awake()
    {
        if (cameraToPos == null)
            _camera = Camera.main;
        else
            _camera = cameraToPos;
		
		_defPos = transform.position;
	}

    public void AnimateAppearNow()
    {
        iTween.Stop(gameObject);

        Vector3 newPos = CalculateNewPos();

        PerformJumpIfNeeded(newPos);

        var hash = new Hashtable();
        hash.Add("position", newPos);
		
        // The inner bounce forces linear easing; otherwise easeBackOut picks easeOutBack, else
        // iTween's default applies.
        if (easeBackOut && !easeBackOutInnerSpr)
            hash.Add("easetype", "easeOutBack");
		
		if (easeBackOutInnerSpr)
			hash.Add("easetype", "linear");
		
        hash.Add("time", timeToMove);
        // iTween calls completion handlers by name, so renaming OnAnimationgComplete or
        // DisableAnimatingFlag breaks the chain.
        hash.Add("oncomplete", "OnAnimationgComplete");
        iTween.MoveTo(gameObject, hash);
		
    }
	
    public void AnimateDisappearNow()
    {
        iTween.Stop(gameObject);

        Vector3 newPos = _defPos;

        // Disappear keeps the current x or y, so the tween returns only the other axis to the
        // Awake position.
        if (jumpXBeforeY)
            newPos.x = transform.position.x;

        if (jumpYBeforeX)
            newPos.y = transform.position.y;

        var hash = new Hashtable();
        hash.Add("position", newPos);
        hash.Add("time", timeToMove);

        iTween.MoveTo(gameObject, hash);
    }

	public void StopAnimatingNow()
	{
		iTween.Stop (gameObject);
		// Snaps to the last target CalculateNewPos stored, so it needs a prior AnimateAppearNow.
		transform.position = _newPos;
		OnAnimationgComplete ();
	}
	
	private void OnAnimationgComplete()
	{
		if (easeBackOutInnerSpr && innerSprite != null)
		{
			// Up 0.2, then after 0.1 s down 0.2, ending where it started; the completion target is
			// this object because the tweens run on innerSprite.
			var t = 0.1f;
			var diff = 0.2f;
			iTween.MoveBy (innerSprite, iTween.Hash("y", diff,  "time", t,   "easetype", "easeOutQuad"));
            iTween.MoveBy (innerSprite, iTween.Hash("y", -diff, "time", t,   "easetype", "easeInQuad", "delay", t, "oncomplete", "DisableAnimatingFlag", "oncompletetarget", gameObject));
		}
		else
			DisableAnimatingFlag ();
	}

    private void DisableAnimatingFlag()
    {
		EnableScripts();
	}
	
	Vector3 CalculateNewPos()
	{
		Vector2 scrSize = new Vector2 (_camera.orthographicSize * 2 * _camera.aspect, _camera.orthographicSize * 2);
		// Landscape when the view is wider than tall, e.g. orthographicSize 5 with aspect 2 gives
		// 20 by 10.
		if (scrSize.x > scrSize.y)
		    _newPos = _camera.ViewportToWorldPoint (normPosInLanscape);
		else
            _newPos = _camera.ViewportToWorldPoint(normPosInPortrait);

        _newPos.z = transform.position.z;

        if (lockX)
            _newPos.x = transform.position.x;

        if (lockY)
            _newPos.y = transform.position.y;

		return _newPos;
	}

    void PerformJumpIfNeeded(Vector3 newPos)
    {
        if (jumpXBeforeY)
            transform.position = new Vector3(newPos.x, transform.position.y, transform.position.z);

        if (jumpYBeforeX)
            transform.position = new Vector3(transform.position.x, newPos.y, transform.position.z);
    }
	
	private void EnableScripts()
	{
		foreach (var elem in whatToEnable)
		{
			elem.enabled = true;
		}
	}
}
