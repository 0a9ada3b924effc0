/*
 * Plays a coin's appear, hide and catch animations and reports each catch once per showing.
 * _activeAndVisible gates all of it: Show sets it, and Hide and Catched clear it, so a second
 * trigger or a catch on a hidden coin does nothing. Contact with an object tagged Player or
 * ReplayPlayer catches the coin and raises OnCoinCatched with that collider's tag.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(BoxCollider2D))]
public class CoinController : MonoBehaviour
{
    private Animator _anim;
    public bool doubleCoin;
    private bool _activeAndVisible;


    public event Action<CoinController, string> OnCoinCatched;

    private void Awake()
    {
        _anim = GetComponent<Animator>();
    }

    public void Show()
    {
        // Clears leftover Down or Catch triggers from an earlier cycle so they cannot fire right
        // after Up.
        _anim.ResetTrigger("Down");
        _anim.ResetTrigger("Catch");

        _anim.SetBool("Double", doubleCoin);
        _anim.SetTrigger("Up");

        _activeAndVisible = true;
    }

    public void Hide()
    {
        _anim.SetTrigger("Down");

        _activeAndVisible = false;
    }

    public void Catched()
    {
        if (!_activeAndVisible)
            return;

        _anim.SetTrigger("Catch");
        _activeAndVisible = false;

        Toolbox.Instance.soundManager.PlayCoinSound(1f);
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (_activeAndVisible)
        {
            if (coll.CompareTag("Player") || coll.CompareTag("ReplayPlayer"))
            {
                Catched();

                // Raised after Catched, so listeners already see the coin as not visible.
                OnCoinCatched?.Invoke(this, coll.tag);
            }
        }
    }
}
