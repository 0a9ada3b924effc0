/*
 * Spins the object about Z every frame in one of three modes. It can turn at constant speed in a
 * fixed direction, go back and forth reversing every period seconds, or turn at a speed scaled by
 * the sine of game time.
 */
using UnityEngine;

public class RotateInfinit : MonoBehaviour 
{
	[Header("Constant")]
	public bool rotateConterClockwize;
	public float degreesSecond = 360;

	[Header("Variable")]
	public bool changeDirectionOverTime;
	public bool useSinus = true;
	public float period = 1.0f;

	float _dir;
	float _rotatingTime;


	void Awake ()
	{
	}


	void Start()
	{
		_rotatingTime = 0;
		_dir = -1;
	}


	void Update ()
	{
		if(!changeDirectionOverTime)
		{
			_dir = -1;
			if(rotateConterClockwize)
			{
				_dir = 1;
			}
			transform.Rotate(new Vector3(0, 0, degreesSecond * Time.deltaTime * _dir));
		}
		else if(!useSinus)
		{
			if(period < 0)
			{
				period = 0;
			}
			_rotatingTime += Time.deltaTime * _dir;
			// The timer starts at 0 counting down, so the first frame flips the direction. After
			// that it swings between 0 and period.
			if(_rotatingTime > period || _rotatingTime < 0)
			{
				_dir *= -1;
			}
			transform.Rotate(new Vector3(0, 0, degreesSecond * Time.deltaTime * _dir));
		}
		else
		{
			transform.Rotate(new Vector3(0, 0, degreesSecond * Mathf.Sin(Time.time) * Time.deltaTime));
		}
	}
}
