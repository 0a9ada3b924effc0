/*
 * Plays the left or right bounce particle system on request, one method each.
 */
using UnityEngine;

public class BumperController : MonoBehaviour
{

	[SerializeField]
	ParticleSystem _bounceLeft;

	[SerializeField]
	ParticleSystem _bounceRight;
	
	public void PlayLeftBounce()
	{
		_bounceLeft.Play();
	}
	
	public void PlayRightBounce()
	{
		_bounceRight.Play();
	}
}
