/*
 * Each enable snaps the object to openScale and eases it up to unit scale over openSpeed seconds,
 * with OutBack giving a slight overshoot.
 */
using DG.Tweening;
using UnityEngine;

public class NodeScaleOpenScript : MonoBehaviour
{
	[SerializeField] private Vector3 openScale = new Vector3(.9f, .9f, .9f);
	[SerializeField] private float openSpeed = .2f;

	private void Awake()
	{
	}

	private void OnEnable()		
	{
		transform.localScale = openScale;
		transform.DOScale(1f, openSpeed).SetEase(Ease.OutBack);
	}
}
