/*
 * Moves this object along its own y axis after the character while the game runs and canMove is
 * set, at a speed eased by the gap between them: full character speed when far behind, slowing to
 * zero as it closes in. It plays a touch animation on contact with the Player tag and snaps back
 * to its start point on Disappear.
 */
using DG.Tweening;
using UnityEngine;

public class BigRedGuyController : MonoBehaviour
{
	[Space]
	[SerializeField] private Animator _anim;
	[SerializeField] private Transform _char;
	[SerializeField] private Transform _startPosition;

	[Header("Settings")]
	[SerializeField] private float _maxDistance = 10f;
	[SerializeField] private float _minDistance = 6.1f;
	[SerializeField] private Ease _speedEase = Ease.OutSine;

	public bool canMove = false;
	
	private float _maxSpeed;
	private float _minSpeed;
	
	private StatePersister _sp;
	
	void Awake()
    {
		_sp = Toolbox.Instance.statePersister;
	}

	void Start ()
    {
		_maxSpeed = _char.GetComponent<CharController>().moveSpeed;
		_minSpeed = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (canMove && _sp.gameState == Constants.GameState.GameRunning)
		{
			MoveSelf();
		}
	}

	public void Disappear()
	{
		transform.position = _startPosition.position;
	}

	void OnTriggerEnter2D(Collider2D other)
    {
	    if (other.CompareTag("Player"))
	    {
		    _anim.SetTrigger("Touch");
	    }
    }

	float GetCurrentSpeed(float distance)
	{
		// Distance maps to progress 0 at _maxDistance and 1 at _minDistance, e.g. 8 with defaults
		// gives (10 - 8) / 3.9 ≈ 0.51; values outside that range are clamped to it.
		var length = _maxDistance - _minDistance;
		var currLength = _maxDistance - distance;
		var part = Mathf.Clamp01(currLength / length);

		// Part 0 yields _maxSpeed and part 1 yields 0; being above the character makes the gap
		// negative, which clamps to part 1 and stops it.
		var eval = DOVirtual.EasedValue(_maxSpeed, _minSpeed, part, _speedEase);
		return eval;
	}

	private void MoveSelf()
	{
		var distance = _char.position.y - transform.position.y;
		var delta = GetCurrentSpeed(distance) * Time.deltaTime;
		transform.Translate(0, delta, 0);
	}
}
