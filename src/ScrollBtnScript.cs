/*
 * Gives press feedback for a button in a scroll view through pointer down and up handlers.
 * Pressing scales the listed transforms to scaleOffset, and releasing springs them back to 1,
 * using absolute scales rather than each object's starting scale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollBtnScript : MonoBehaviour , IPointerDownHandler , IPointerUpHandler
{
    [SerializeField] private Transform[] objectsToScale;
    [SerializeField] private float scaleOffset;
    private Button btn;

	private void Start () {
        btn = GetComponent<Button>();
	}

    public void OnPointerDown(PointerEventData evd)
    {
        PressObjects();
    }

    public void OnPointerUp(PointerEventData evd)
    {
        ReleaseObjects();
    }

    public void Click()
    {
        MyDebug.LogGreen("! CLICK !");
    }

    private void PressObjects()
    {
        // Needs a Button on this object, found in Start. Non-interactable buttons skip the press
        // animation, but release still runs.
        if (!btn.interactable)
        {
            return;
        }

        for (int i = 0; i < objectsToScale.Length; i++)
        {
            objectsToScale[i].DOKill();
            objectsToScale[i].DOScale(scaleOffset, .1f);
        }
    }

    public void ReleaseObjects()
    {
        for (int i = 0; i < objectsToScale.Length; i++)
        {
            objectsToScale[i].DOScale(1f, .4f).SetEase(Ease.OutElastic, 2f);
        }
    }
}
