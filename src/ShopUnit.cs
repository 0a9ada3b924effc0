/*
 * Drives the look of one shop item cell: its icon, background, selection frame, and a label
 * showing how the item is obtained. Setting Opened, Selected or Current stores the flag and calls
 * UpdateUnit, which rewrites every visual from the current field values. Changes to icon or
 * howToget only show after one of those setters or a direct UpdateUnit call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopUnit : MonoBehaviour
{
    public Sprite icon;
    public int globalIndex = -1;
    public int shopGroup;
    public StatePersister.HowToGet howToget;
    
    [SerializeField]
    private Material _closedMaterial;
    [SerializeField]
    private Color _bgColor;
    
    [Space]
    [SerializeField]
    private Image _frameImage;
    [SerializeField]
    private Image _bgImage;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Color _disabledColor;
    /// <summary>
    /// Optional object; EnableKlichnik and DisableKlichnik do nothing when it is unassigned.
    /// </summary>
    [SerializeField]
    private GameObject _klichnik;

    [Space]
    [SerializeField]
    private Image _labelImage;
    [SerializeField]
    private Sprite _vipSprite;
    [SerializeField]
    private Sprite _freeSprite;
    [SerializeField]
    private Sprite _chestSprite;

    private bool _selected;
    private bool _opened;
    private bool _current;

    public bool Opened
    {
        get => _opened;
        set
        {
            _opened = value;
            UpdateUnit();
        }
    }

    public bool Selected
    {
        get => _selected;
        set
        {
            _selected = value;
            UpdateUnit();
        }
    }

    public bool Current
    {
        get => _current;
        set
        {
            _current = value;
            UpdateUnit();
        }
    }

    public void UpdateUnit()
    {
        // overrideSprite takes precedence over the Image's own sprite, and with no icon the Image
        // is disabled rather than drawn blank.
        _icon.overrideSprite = icon;
        _icon.enabled = icon != null;
        // Locked items draw with _closedMaterial and _disabledColor, while opened ones use the
        // default material and white.
        _icon.material = _opened ? null : _closedMaterial;
        _icon.color = _opened ? Color.white : _disabledColor;
        
        _bgImage.color = _current ? Color.white : _bgColor;
        
        // Unselected frames get fully transparent black, which hides them while the Image stays
        // enabled.
        _frameImage.color = _selected ? Color.white : new Color(0, 0, 0, 0);
        
        // ForCoins hides the label, and each other listed way shows its matching sprite. Any other
        // enum value throws ArgumentOutOfRangeException, so a new HowToGet member needs its own
        // case here.
        switch (howToget)
        {
            case StatePersister.HowToGet.ForCoins:
            {
                _labelImage.gameObject.SetActive(false);
                break;
            }
            case StatePersister.HowToGet.ForVideo:
            {
                _labelImage.gameObject.SetActive(true);
                _labelImage.overrideSprite = _freeSprite;
                break;
            }
            case StatePersister.HowToGet.FromChest:
            {
                _labelImage.gameObject.SetActive(true);
                _labelImage.overrideSprite = _chestSprite;
                break;
            }
            case StatePersister.HowToGet.Subscription:
            {
                _labelImage.gameObject.SetActive(true);
                _labelImage.overrideSprite = _vipSprite;
                break;
            }
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    public void EnableKlichnik()
    {
        if (_klichnik != null)
        {
            _klichnik.SetActive(true);
        }
    }

    public void DisableKlichnik()
    {
        if (_klichnik != null)
        {
            _klichnik.SetActive(false);
        }
    }
}
