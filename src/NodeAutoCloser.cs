/*
 * Drains the closer image's fill from full to empty over 5 seconds on each enable, then
 * deactivates the object; DOKill first drops any countdown left from an earlier enable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NodeAutoCloser : MonoBehaviour
{
	[SerializeField] private Image closer;

	private void OnEnable()
	{
		closer.DOKill();
		closer.fillAmount = 1f;
		closer.DOFillAmount(0f, 5f).SetEase(Ease.Linear).OnComplete(()=>
		{
			gameObject.SetActive(false);
		});
	}
}
