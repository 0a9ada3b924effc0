/*
 * Each time it is enabled, shows the image as opaque white, fades it out over 0.6 s after a 0.1 s
 * delay and then deactivates itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FlasherController : MonoBehaviour
{
    [SerializeField] private Image _image;

    private void OnEnable()
    {
        _image.color = Color.white;

        // Kills a fade still running from an earlier enable so two tweens do not fight over the
        // colour.
        _image.DOKill();
        _image.DOFade(0f, 0.6f)
            .SetDelay(0.1f)
            .OnComplete(() => { gameObject.SetActive(false); });
    }
}
