/*
 * Shows or hides a gate through the animator's Visible bool and plays a touch animation, "TouchUp"
 * or "TouchDown" depending on gatesSide, when an object tagged Player enters its trigger.
 */
using UnityEngine;

public class GatesController : MonoBehaviour
{
    public enum GatesSide
    {
        Up,
        Down
    }

    public GatesSide gatesSide;
    private Animator _anim;

    private void Awake()
    {
        _anim = GetComponent<Animator>();
    }

    private void Start()
    {
        
    }

    public void Disappear()
    {
        _anim.SetBool("Visible", false);
    }

    public void Appear()
    {
        _anim.SetBool("Visible", true);
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Only the Player tag triggers the animation; other tags, ReplayPlayer included, pass
        // without effect.
        if (coll.CompareTag("Player"))
        {
            if (gatesSide == GatesSide.Up)
            {
                _anim.SetTrigger("TouchUp");
            }
            else if (gatesSide == GatesSide.Down)
            {
                _anim.SetTrigger("TouchDown");
            }
        }
    }
}
