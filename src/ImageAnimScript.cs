/*
 * Cycles a sprite array on either a SpriteRenderer or a UI Image, one frame every animSpeed
 * seconds, then rests on the first sprite for animDelay before looping. PlayAnim caches the
 * renderer for the chosen type and starts the coroutine, and OnEnable calls it when autoPlay is
 * set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ImageAnimScript : MonoBehaviour
{
	[SerializeField] private Type type;
	
	[SerializeField] private Sprite[] animSprites;

	[SerializeField] private float animSpeed = .02f;
	[SerializeField] private float animDelay = 1f;

	[SerializeField] private bool autoPlay = true;
	[SerializeField] private bool randomSpr = true;
	
	
	private SpriteRenderer mainSpr;
	private Image mainImg;
	private int spritesCount;
	private int spriteIndex = 0;
	/// <summary>
	/// Built once in Start and reused every frame, so no new wait objects are created while the
	/// animation runs.
	/// </summary>
	private WaitForSeconds animSpeedWait;
	private WaitForSeconds animDelayWait;

	
	// Use this for initialization
	void Start ()
	{
		animSpeedWait = new WaitForSeconds(animSpeed);
		animDelayWait = new WaitForSeconds(animDelay);
	}
	

	private void OnEnable()
	{
		if (autoPlay)
		{
			PlayAnim();
		}
	}

	public void PlayAnim()
	{
		if (type == Type.Sprite && mainSpr == null)
		{
			mainSpr = GetComponent<SpriteRenderer>();
		}

		if (type == Type.Image && mainImg == null)
		{
			mainImg = GetComponent<Image>();
		}

		spritesCount = animSprites.Length;

		if (randomSpr)
		{
			// The integer Range excludes its max, so with 6 sprites the start index is 0 to 3.
			// AnimRoutine increments before showing, so the first frame shown is 1 to 4.
			spriteIndex = Random.Range(0, spritesCount - 2);
		}
		
		StartCoroutine(AnimRoutine());
	}
	
	private void SetSpr()
	{
		if (type == Type.Sprite)
		{
			mainSpr.sprite = animSprites[spriteIndex];
		}
		else if (type == Type.Image)
		{
			mainImg.sprite = animSprites[spriteIndex];
		}
	}

	private IEnumerator AnimRoutine()
	{
		while (true)
		{
			// The index is advanced before display. With 4 sprites starting at 0, it shows 1, 2,
			// 3. After the wait at 3 it resets to 0, shows sprite 0 and waits animDelay, then
			// continues from 1.
			spriteIndex++;
			SetSpr();
            
			yield return animSpeedWait;
           
			if (spriteIndex >= spritesCount - 1)
			{
				spriteIndex = 0;
				SetSpr();
                
				yield return animDelayWait;
			}
		}
	}

	private enum Type
	{
		Sprite,
		Image
	}
}
