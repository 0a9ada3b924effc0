/*
 * Scales a sprite to the main camera's visible area on x, y or both, times resizeFactor. Resize
 * runs on Start unless disabled, and it can be called again later.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ResizerForCamera : MonoBehaviour 
{
	public enum ResizeType {OnlyX, OnlyY, BothXY, SaveAspect};

	SpriteRenderer _spr;

	public ResizeType resizeType;
	public float resizeFactor = 1.1f;
	public bool resizeOnStart = true;

	void Awake () 
	{
		_spr = GetComponent<SpriteRenderer>();
	}


	void Start ()
	{
		if(resizeOnStart)
		{
			Resize();
		}
	}


	public void Resize()
	{
		Vector2 sizeOfSprite = _spr.sprite.bounds.size;
		Camera cam = Camera.main;
		// Gives the world size of an orthographic view: height is twice orthographicSize and width
		// is height times aspect. Size 5 at aspect 1.778 gives 17.78 by 10.
		Vector2 sizeOfCamera = new Vector2(cam.aspect * cam.orthographicSize * 2, cam.orthographicSize * 2);
		if(resizeType == ResizeType.SaveAspect)
		{
			float scale = 1;
			// Taking the larger ratio makes the sprite cover both axes. A 10 by 10 sprite gets
			// ratios 1.778 and 1, so the scale is 1.778 * 1.1 = 1.956.
			if(sizeOfCamera.y / sizeOfSprite.y > sizeOfCamera.x / sizeOfSprite.x)
			{
				scale = (sizeOfCamera.y / sizeOfSprite.y) * resizeFactor;
			}
			else
			{
				scale = (sizeOfCamera.x / sizeOfSprite.x) * resizeFactor;				
			}
			transform.localScale = new Vector3(scale, scale, transform.localScale.z);
		}
		else if(resizeType == ResizeType.BothXY)
		{
			float scaleX = (sizeOfCamera.x / sizeOfSprite.x) * resizeFactor;
			float scaleY = (sizeOfCamera.y / sizeOfSprite.y) * resizeFactor;
			transform.localScale = new Vector3(scaleX, scaleY, transform.localScale.z);
		}
		else if(resizeType == ResizeType.OnlyX)
		{
			float scaleX = (sizeOfCamera.x / sizeOfSprite.x) * resizeFactor;
			transform.localScale = new Vector3(scaleX, transform.localScale.y, transform.localScale.z);
		}
		else if(resizeType == ResizeType.OnlyY)
		{
			float scaleY = (sizeOfCamera.y / sizeOfSprite.y) * resizeFactor;
			transform.localScale = new Vector3(transform.localScale.x, scaleY, transform.localScale.z);
		}
	}
}
