using System;
using UnityEngine;
using UnityEngine.Events;
using TMPro;


/*
 *  Functionality provided by this script is now provided by TextMesh Pro via the TMP_TextEventHandler component.
 *  The logic provided by this method is now internalized and replaced by the Unity Event in TMP_TextEventHandler.
 * 
 */


[RequireComponent(typeof(TMP_Text))]
public class TMP_TextLinkHandle : MonoBehaviour
{
    [System.Serializable]
    public class LinkClickEvent : UnityEvent<string, string, int> { }

    [SerializeField]
    private LinkClickEvent _mOnLinkClick = new LinkClickEvent();
    public LinkClickEvent onLinkClick { get { return _mOnLinkClick; } set { _mOnLinkClick = value; } }



    private TMP_Text m_TextComponent;
    private Camera m_Camera;
    private Canvas m_Canvas;



    void Awake()
    {
        m_TextComponent = gameObject.GetComponent<TMP_Text>();

        // A UGUI text under an overlay canvas must hit-test with a null camera; other canvas modes
        // use the canvas camera, and a world-space TMP text uses the main camera.
        if (m_TextComponent.GetType() == typeof(TextMeshProUGUI))
        {
            m_Canvas = gameObject.GetComponentInParent<Canvas>();
            if (m_Canvas != null)
            {
                if (m_Canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                    m_Camera = null;
                else
                    m_Camera = m_Canvas.worldCamera;
            }
        }
        else
        {
            m_Camera = Camera.main;
        }
    }


    /// <summary>
    /// Polls the mouse button, which on touch devices also fires for the first touch; checking the
    /// rect first avoids the per-character link search on misses.
    /// </summary>
    void LateUpdate()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (TMP_TextUtilities.IsIntersectingRectTransform(m_TextComponent.rectTransform, Input.mousePosition, m_Camera))
            {
                // Check if Mouse intersects any link.
                int linkIndex = TMP_TextUtilities.FindIntersectingLink(m_TextComponent, Input.mousePosition, m_Camera);
                if (linkIndex != -1) // was a link clicked?
                {
                    // Get information about the link.
                    TMP_LinkInfo linkInfo = m_TextComponent.textInfo.linkInfo[linkIndex];

                    // Send the event to any listeners.
                    SendOnLinkSelection(linkInfo.GetLinkID(), linkInfo.GetLinkText(), linkIndex);
                }
            }
        }
    }

    private void SendOnLinkSelection(string linkID, string linkText, int linkIndex)
    {
        if (onLinkClick != null)
            onLinkClick.Invoke(linkID, linkText, linkIndex);
    }
}
