/*
 * Flashes the image from white to red and back, one second each way, restarting from white on
 * every enable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NotifAlert : MonoBehaviour
{
	[SerializeField] private Image img;

	private void Start()
	{
	}

	private void OnEnable()
	{
		img.DOKill();

		img.color = Color.white;
		Colorize();
	}

	private void Colorize()
	{
		img.DOColor(Color.red, 1f);
		// The 1 s delay starts this tween as the red one ends, and its completion calls Colorize
		// again, so the flash loops with no end.
		img.DOColor(Color.white, 1f).SetDelay(1f).OnComplete(() =>
		{
			Colorize();
		});
	}
}
