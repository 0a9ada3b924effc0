/*
 * Drives a water shader's colors and vertical offset through this sprite's material. ChangeColor
 * picks a random palette entry and tweens the back, wave and linear mask colors to it. The hide
 * and unhide methods tween to a fixed serialized palette and back to the last picked one, saving
 * and restoring the radial mask color, so unhide belongs after a hide. While StartUpdateYSpeed is
 * active, Update feeds the object's height into the shader offset.
 */
using DG.Tweening;
using UnityEngine;

public class BGController : MonoBehaviour 
{
	[SerializeField] private SpriteRenderer _waterSprite;
	[SerializeField] private Color _startBackColor;
	[SerializeField] private Color _startWaveColor;
	
	[Space]
	[SerializeField] private Color _hidedWaveColor;
	[SerializeField] private Color _hidedBackColor;

	[SerializeField] private float _yChangeFactor;
	[SerializeField] private float _timeToChange = 1f;

	private Material _waterMaterial;

	private Vector3 _lastPos;
	private bool _updatePosition = false;
	
	private Color _waveColor;
	private Color _backColor;
	private Color _oldMaskRadColor;


	void Awake () 
	{
		// Renderer.material gives this renderer its own material copy, so the color and offset
		// changes here affect only this sprite.
		_waterMaterial = _waterSprite.material;
	}

	void Start()
	{
		_waterMaterial.SetColor("_WhiteColor", _startBackColor);
		_waterMaterial.SetColor("_BlackColor", _startWaveColor);
		
		_waterMaterial.SetColor("_MaskLiniarColor", _startWaveColor);
	}

	void Update () 
	{
		// The offset scales with height, e.g. y 4 with factor 0.5 gives 2; StopUpdateYSpeed puts
		// it back to 0.
		if (_updatePosition)
			_waterMaterial.SetFloat ("_YOffset", transform.position.y * _yChangeFactor);
	}

	public void StartUpdateYSpeed()
	{
		_updatePosition = true;
	}

	public void StopUpdateYSpeed()
	{
		_updatePosition = false;
		_waterMaterial.SetFloat ("_YOffset", 0f);
	}

	public int ChangeColor(bool instant = false)
	{
		// The index range comes from waterColors and the same index reads waveColors, so
		// waveColors needs at least as many entries; the index is returned so callers can reuse
		// the chosen palette.
		int randomNum = Random.Range(0, Toolbox.Instance.statePersister.waterColors.Length);
		var time = instant ? 0 : _timeToChange;
		
		_waveColor = Toolbox.Instance.statePersister.waveColors[randomNum];
		_backColor = Toolbox.Instance.statePersister.waterColors[randomNum];
        
        _waterMaterial.DOColor(_backColor, "_WhiteColor", time);
		_waterMaterial.DOColor(_waveColor, "_BlackColor", time);

		var colorLin = _waveColor;
		// Only RGB changes: the tween target keeps the mask's current alpha.
		colorLin.a = _waterMaterial.GetColor("_MaskLiniarColor").a;
		
		_waterMaterial.DOColor(colorLin, "_MaskLiniarColor", time);
		
		return randomNum;
	}
	
	public void ChangeColorToHideed()
	{
		var time = _timeToChange / 2;

		var waveColor = _hidedWaveColor;
		var backColor = _hidedBackColor;

		_waterMaterial.DOColor(backColor, "_WhiteColor", time);
		_waterMaterial.DOColor(waveColor, "_BlackColor", time);

		var colorLin = waveColor;
		colorLin.a = _waterMaterial.GetColor("_MaskLiniarColor").a;

		_waterMaterial.DOColor(colorLin, "_MaskLiniarColor", time);

		// Saved before tweening to black, with its alpha kept, so ChangeColorToUnHideed can return
		// to it; hide and unhide run at half _timeToChange, e.g. 0.5 s for 1.
		_oldMaskRadColor = _waterMaterial.GetColor("_MaskRadColor");
		var colorRad = Color.black;
		colorRad.a = _oldMaskRadColor.a;
		
		_waterMaterial.DOColor(colorRad, "_MaskRadColor", time);
	}
	
	public void ChangeColorToUnHideed()
	{
		var time = _timeToChange / 2;

		var waveColor = _waveColor;
		var backColor = _backColor;

		_waterMaterial.DOColor(backColor, "_WhiteColor", time);
		_waterMaterial.DOColor(waveColor, "_BlackColor", time);

		var colorLin = waveColor;
		colorLin.a = _waterMaterial.GetColor("_MaskLiniarColor").a;

		_waterMaterial.DOColor(colorLin, "_MaskLiniarColor", time);

		_waterMaterial.DOColor(_oldMaskRadColor, "_MaskRadColor", time);
	}
}
