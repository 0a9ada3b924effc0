/*
 * Runs a character shop screen whose units sit in three horizontally scrolled groups. On first
 * enable it assigns characters to unit slots. After that, presses, coin purchases, rewarded videos
 * and store events re-derive unit flags, badges, the big preview and the action button from the
 * state persister cached in Awake. The selected character index lives here and the current one
 * lives in the persister. Drags snap between the groups at normalized positions 0, 0.5 and 1 with
 * tweens.
 */
using DG.Tweening;
using ELBELIA;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class SkinsShopController : MonoBehaviour
{
	private void Awake()
	{
		// Cached in Awake because OnEnable runs before Start and already reads it.
		this._sp = Toolbox.Instance.statePersister;
	}

	private void Start()
	{
		// Content is three group widths plus the canvas margin left beside one group, so it
		// extends two group widths past the canvas; e.g. canvas 1080 and group 800 give 2400 + 280
		// = 2680, and if the viewport spans the canvas, normalized 0, 0.5 and 1 each line up one
		// group.
		this._canvasWidth = this._mainCanvasTr.sizeDelta.x;
		this._groupWidth = this._groupLayoutElement.preferredWidth;
		this._contentWidth = this._groupWidth * 3f + (this._canvasWidth - this._groupWidth);
		Vector2 sizeDelta = this._contenTransform.sizeDelta;
		sizeDelta.x = this._contentWidth;
		this._contenTransform.sizeDelta = sizeDelta;
	}

	private void OnEnable()
	{
		// The slot layout is built once; later enables only refresh flags, badges and buttons
		// against the persister's current state.
		if (!this._prepared)
		{
			this.PrepareShopUnits();
		}
		else
		{
			this.UpdateShopUnits(false);
		}
		// These subscriptions are removed again in OnDisable, so store events reach the shop only
		// while it is enabled.
		InAppManager.OnCoinsAddedFromInApp += this.OnCoinsBought;
		InAppManager.OnBoughtSubscr += this.OnSubscriptionBought;
	}

	private void OnDisable()
	{
		// Leaving the shop counts each opened chest character as seen and clears the persister's
		// global badge flag.
		this.MarkAllOpenedChestChars();
		InAppManager.OnCoinsAddedFromInApp -= this.OnCoinsBought;
		InAppManager.OnBoughtSubscr -= this.OnSubscriptionBought;
	}

	public void ShopUnitPressed(ShopUnit unit)
	{
		// Units with no assigned character keep a negative index and are ignored, as are indices
		// past the persister's character list.
		if (unit.globalIndex < 0 || unit.globalIndex > this._sp.chars.Length - 1)
		{
			return;
		}
		Toolbox.Instance.soundManager.PlayCharSound(unit.globalIndex);
		unit.DisableKlichnik();
		// Tapping a chest character records it as seen, which stops UpdateShopUnits from showing
		// its badge again.
		if (this._sp.chars[unit.globalIndex].howToGet == StatePersister.HowToGet.FromChest)
		{
			this._sp.TapChestChar(unit.globalIndex);
		}
		this._selectedUnitGlobalIndex = unit.globalIndex;
		this.UpdateShopUnits(false);
		// Animates the scroll only when the pressed unit belongs to a group other than the one in
		// view.
		if (unit.shopGroup != this._currentGroupIndex)
		{
			this._currentGroupIndex = unit.shopGroup;
			this.MoveToGroupIndex(this._currentGroupIndex, false);
		}
	}

	public void BuyCoinsButtonPressed()
	{
		// Acts on the selected index, i.e. the unit last pressed or, before any press, the current
		// character.
		if (this._sp.chars[this._selectedUnitGlobalIndex].howToGet != StatePersister.HowToGet.ForCoins)
		{
			return;
		}
		// HighPrice maps to HighPriceTier; any other tier is charged LowPriceTier.
		int price = (this._sp.chars[this._selectedUnitGlobalIndex].priceTier == StatePersister.PriceTier.HighPrice) ? this._sp.HighPriceTier : this._sp.LowPriceTier;
		// With enough coins the character is paid for, unlocked and equipped in one step;
		// otherwise nothing is deducted and the coin purchase UI opens instead.
		if (this._sp.TotalCoins >= price)
		{
			Toolbox.Instance.soundManager.PlayButtonSound();
			this._sp.TotalCoins -= price;
			this._sp.OpenChar(this._sp.chars[this._selectedUnitGlobalIndex].name);
			this._sp.CurrentCharIndex = this._selectedUnitGlobalIndex;
			this.MarkAllOpenedChestChars();
			this.UpdateShopUnits(false);
			this._uiController.UpdateSkinButtonAfterSelect();
			this._uiController.SpendCoins(price);
			return;
		}
		this._uiController.OpenCoins();
	}

	public void ViewVideoButtonPressed()
	{
		if (AdsManager.Instance.IsRewardedAdAvailable(null))
		{
			AdsManager.Instance.StartRewardedAd(this.OnVideoViewed);
		}
	}

	public void SelectButtonPressed()
	{
		this._sp.CurrentCharIndex = this._selectedUnitGlobalIndex;
		this.UpdateShopUnits(false);
		this._uiController.UpdateSkinButtonAfterSelect();
	}

	public void DiamondMembershipButtonPressed()
	{
		this._uiController.ShowDiamondMembershipPopup(false);
	}

	private void OnCoinsBought(int coins)
	{
		this.UpdateShopUnits(true);
	}

	private void OnSubscriptionBought(InAppManager.SubscriptionType type)
	{
		this.UpdateShopUnits(false);
	}

	private void OnVideoViewed(string id, bool viewed)
	{
		if (!viewed)
		{
			return;
		}
		// A true result refreshes every unit; otherwise only the buttons are redrawn, which
		// re-reads the video count for the selected character.
		if (this._sp.VideoViewedForChar(this._selectedUnitGlobalIndex))
		{
			this.UpdateShopUnits(false);
			return;
		}
		this.UpdateBuyButtons();
	}

	/// <summary>
	/// Re-derives selected, current and opened flags for each unit whose index is 0 or above; the
	/// three blocks differ only in badge handling. OnCoinsBought is the caller that passes true.
	/// </summary>
	public void UpdateShopUnits(bool markAvailableForCoins = false)
	{
		for (int i = 0; i < this._charUnitsBlock0.Length; i++)
		{
			int globalIndex = this._charUnitsBlock0[i].globalIndex;
			if (globalIndex >= 0)
			{
				this._charUnitsBlock0[i].Selected = (globalIndex == this._selectedUnitGlobalIndex);
				this._charUnitsBlock0[i].Current = (globalIndex == this._sp.CurrentCharIndex);
				this._charUnitsBlock0[i].Opened = (this._sp.IfCharOpened(this._sp.chars[globalIndex].name) || this._uiController.debugOpenAllChars);
				// Block 0 badges are cleared on each refresh and come back only when
				// markAvailableForCoins is set, for a locked coin character that is not open from
				// start and whose price the coin total covers; e.g. a total of 300 against a tier
				// price of 250 shows the badge.
				this._charUnitsBlock0[i].DisableKlichnik();
				if (markAvailableForCoins && !this._charUnitsBlock0[i].Opened && this._sp.chars[globalIndex].howToGet == StatePersister.HowToGet.ForCoins && !this._sp.chars[globalIndex].openedFromStart)
				{
					int price = (this._sp.chars[globalIndex].priceTier == StatePersister.PriceTier.LowPrice) ? this._sp.LowPriceTier : this._sp.HighPriceTier;
					if (this._sp.TotalCoins >= price)
					{
						this._charUnitsBlock0[i].EnableKlichnik();
					}
				}
			}
		}
		// Block 1 units get no badge handling, so their badges keep whatever state they already
		// had.
		for (int j = 0; j < this._charUnitsBlock1.Length; j++)
		{
			int globalIndex = this._charUnitsBlock1[j].globalIndex;
			if (globalIndex >= 0)
			{
				this._charUnitsBlock1[j].Selected = (globalIndex == this._selectedUnitGlobalIndex);
				this._charUnitsBlock1[j].Current = (globalIndex == this._sp.CurrentCharIndex);
				this._charUnitsBlock1[j].Opened = (this._sp.IfCharOpened(this._sp.chars[globalIndex].name) || this._uiController.debugOpenAllChars);
			}
		}
		for (int k = 0; k < this._charUnitsBlock2.Length; k++)
		{
			int globalIndex = this._charUnitsBlock2[k].globalIndex;
			if (globalIndex >= 0)
			{
				this._charUnitsBlock2[k].Selected = (globalIndex == this._selectedUnitGlobalIndex);
				this._charUnitsBlock2[k].Current = (globalIndex == this._sp.CurrentCharIndex);
				this._charUnitsBlock2[k].Opened = (this._sp.IfCharOpened(this._sp.chars[globalIndex].name) || this._uiController.debugOpenAllChars);
				// A block 2 badge shows for an opened, not yet tapped character, but only while
				// the persister's global flag is set; MarkAllOpenedChestChars clears that flag.
				if (this._sp.MustShowKlichnikForChar && !this._sp.IfChestCharTapped(globalIndex) && this._charUnitsBlock2[k].Opened)
				{
					this._charUnitsBlock2[k].EnableKlichnik();
				}
				else
				{
					this._charUnitsBlock2[k].DisableKlichnik();
				}
			}
		}
		// Needs a valid selected index; it stays -1 until PrepareShopUnits finds the current
		// character among the slots.
		this._selectedCharName.text = this._sp.chars[this._selectedUnitGlobalIndex].name.ToUpper();
		this._bigIcon.overrideSprite = this._sp.chars[this._selectedUnitGlobalIndex].bigShopSprite;
		// A locked character's big picture is drawn with _bwMaterial; a null material restores the
		// image's default.
		this._bigIcon.material = (this._sp.IfCharOpened(this._sp.chars[this._selectedUnitGlobalIndex].name) ? null : this._bwMaterial);
		this.UpdateBuyButtons();
		this._uiController.UpdateSkinsNotif();
	}

	/// <summary>
	/// Hides all seven buttons, then shows at most one, by priority: already current, opened, coins
	/// with price, video with count (or the no-videos button when today's limit or ad availability
	/// blocks it), chest, subscription. Any other acquisition type leaves no button visible.
	/// </summary>
	private void UpdateBuyButtons()
	{
		this._buyButton.SetActive(false);
		this._buyForVideosButton.SetActive(false);
		this._selectButton.SetActive(false);
		this._selectedButton.SetActive(false);
		this._getFromChestButton.SetActive(false);
		this._noVideosButton.SetActive(false);
		this._diamondMembershipButton.SetActive(false);
		StatePersister.CharInfo charInfo = this._sp.chars[this._selectedUnitGlobalIndex];
		if (this._sp.CurrentCharIndex == this._selectedUnitGlobalIndex)
		{
			this._selectedButton.SetActive(true);
			return;
		}
		if (this._sp.IfCharOpened(charInfo.name))
		{
			this._selectButton.SetActive(true);
			return;
		}
		if (charInfo.howToGet == StatePersister.HowToGet.ForCoins)
		{
			this._buyButton.SetActive(true);
			int price = (this._sp.chars[this._selectedUnitGlobalIndex].priceTier == StatePersister.PriceTier.HighPrice) ? this._sp.HighPriceTier : this._sp.LowPriceTier;
			this._buyButtonText.text = price.ToString();
			return;
		}
		if (charInfo.howToGet == StatePersister.HowToGet.ForVideo)
		{
			if (this._sp.CanShowVideoToday() && AdsManager.Instance.IsRewardedAdAvailable(null))
			{
				this._buyForVideosButton.SetActive(true);
				this._buyForVideoButtonText.text = this._sp.GetVideosForCharIndex(this._selectedUnitGlobalIndex).ToString();
				return;
			}
			this._noVideosButton.SetActive(true);
			return;
		}
		else
		{
			if (charInfo.howToGet == StatePersister.HowToGet.FromChest)
			{
				this._getFromChestButton.SetActive(true);
				return;
			}
			if (charInfo.howToGet == StatePersister.HowToGet.Subscription)
			{
				this._diamondMembershipButton.SetActive(true);
			}
			return;
		}
	}

	/// <summary>
	/// Checks only block 2 units with an index above zero; each opened one is tapped so it counts
	/// as seen.
	/// </summary>
	private void MarkAllOpenedChestChars()
	{
		for (int i = 0; i < this._charUnitsBlock2.Length; i++)
		{
			int globalIndex = this._charUnitsBlock2[i].globalIndex;
			if (globalIndex > 0 && this._sp.IfCharOpened(this._sp.chars[globalIndex].name))
			{
				this._sp.TapChestChar(globalIndex);
			}
		}
		this._sp.MustShowKlichnikForChar = false;
		this._uiController.UpdateSkinsNotif();
	}

	/// <summary>
	/// Two passes fill the slots. The first puts RandomChar characters at the start of block 0. The
	/// second walks the character list except its last entry and fills the remaining slots: block 0
	/// first, then 1, then 2. Characters beyond the total slot count get no unit. E.g. with four
	/// slots per block and one RandomChar character, the second pass fills block 0 slots 1–3 and
	/// then moves on to block 1. Whichever slot holds the current character sets the selected
	/// index.
	/// </summary>
	private void PrepareShopUnits()
	{
		int block0Index = 0;
		int block1Index = 0;
		int block2Index = 0;
		for (int i = 0; i < this._sp.chars.Length; i++)
		{
			StatePersister.CharInfo charInfo = this._sp.chars[i];
			// This pass only places random-pick characters; the next loop places the others,
			// counting on from block0Index.
			if (charInfo.ability == StatePersister.CharAbility.RandomChar)
			{
				ShopUnit shopUnit = this._charUnitsBlock0[block0Index];
				shopUnit.globalIndex = i;
				shopUnit.icon = charInfo.shopSprite;
				block0Index++;
				shopUnit.shopGroup = 0;
				if (this._sp.CurrentCharIndex == i)
				{
					shopUnit.Current = true;
					shopUnit.Selected = true;
					this._selectedUnitGlobalIndex = i;
				}
			}
		}
		for (int j = 0; j < this._sp.chars.Length - 1; j++)
		{
			StatePersister.CharInfo charInfo = this._sp.chars[j];
			ShopUnit shopUnit = null;
			if (block0Index < this._charUnitsBlock0.Length)
			{
				shopUnit = this._charUnitsBlock0[block0Index];
				block0Index++;
				shopUnit.shopGroup = 0;
			}
			else if (block1Index < this._charUnitsBlock1.Length)
			{
				shopUnit = this._charUnitsBlock1[block1Index];
				block1Index++;
				shopUnit.shopGroup = 1;
			}
			else if (block2Index < this._charUnitsBlock2.Length)
			{
				shopUnit = this._charUnitsBlock2[block2Index];
				block2Index++;
				shopUnit.shopGroup = 2;
			}
			if (shopUnit != null)
			{
				shopUnit.icon = charInfo.shopSprite;
				shopUnit.globalIndex = j;
				shopUnit.howToget = charInfo.howToGet;
				if (this._sp.IfCharOpened(charInfo.name) || this._uiController.debugOpenAllChars)
				{
					shopUnit.Opened = true;
				}
				if (this._sp.CurrentCharIndex == j)
				{
					shopUnit.Current = true;
					shopUnit.Selected = true;
					this._selectedUnitGlobalIndex = j;
				}
				shopUnit.UpdateUnit();
			}
		}
		this._prepared = true;
		this.UpdateBuyButtons();
	}

	/// <summary>
	/// Treats v.x as a normalized horizontal scroll position; it only tracks the nearest group and
	/// plays the slider sound when that group changes, without moving anything.
	/// </summary>
	public void OnValueChanged(Vector2 v)
	{
		int groupIndexFromPos = this.GetGroupIndexFromPos(v);
		if (groupIndexFromPos != this._currentGroupIndex)
		{
			this._currentGroupIndex = groupIndexFromPos;
			this.PlaySliderSound();
		}
	}

	/// <summary>
	/// Group n sits at n × 0.5, so groups 0, 1 and 2 map to 0, 0.5 and 1. Any running tween is
	/// killed first so two tweens never drive the scroll at once. quick jumps instantly; otherwise
	/// the tween runs for _timeToJustify using _justifyEase.
	/// </summary>
	private void MoveToGroupIndex(int containerIndex, bool quick = true)
	{
		if (this._moveAction != null)
		{
			this._moveAction.Kill(false);
		}
		float groupStep = 0.5f;
		float position = containerIndex * groupStep;
		if (quick)
		{
			this._scrollRect.horizontalNormalizedPosition = position;
			return;
		}
		this._moveAction = DOVirtual.Float(this._scrollRect.horizontalNormalizedPosition, position, this._timeToJustify, delegate(float value)
		{
			this._scrollRect.horizontalNormalizedPosition = value;
		}).SetEase(this._justifyEase);
	}

	private void Justify()
	{
		this.MoveToGroupIndex(this._currentGroupIndex, false);
	}

	public void OnDragStart()
	{
	}

	public void OnDragEnd()
	{
		// Negative velocity means the content moves left, revealing later groups, so a fast flick
		// that way advances one group and a flick the other way goes back one. Below the
		// threshold, the view snaps to the group OnValueChanged last judged nearest.
		float x = this._scrollRect.velocity.x;
		if (Mathf.Abs(x) > this._thresholdSpeed)
		{
			if (x < 0f && this._currentGroupIndex != 2)
			{
				this.MoveToGroupIndex(this._currentGroupIndex + 1, false);
			}
			if (x > 0f && this._currentGroupIndex != 0)
			{
				this.MoveToGroupIndex(this._currentGroupIndex - 1, false);
				return;
			}
		}
		else
		{
			this.Justify();
		}
	}

	/// <summary>
	/// Killing the snap tween when a drag begins stops it from overriding the user's finger.
	/// </summary>
	public void OnDragInit()
	{
		if (this._moveAction != null)
		{
			this._moveAction.Kill(false);
		}
	}

	private void PlaySliderSound()
	{
		Toolbox.Instance.soundManager.PlaySliderSound();
	}

	/// <summary>
	/// Splits the range into three bands around the group positions: up to 0.25 is group 0, above
	/// 0.75 is group 2, and the middle uses (x − 0.25) / 0.5 + 1. E.g. 0.6 gives 0.7, which
	/// truncates to 0, plus 1 is group 1. Overscroll values outside 0–1 fall into the end bands.
	/// </summary>
	private int GetGroupIndexFromPos(Vector2 pos)
	{
		float groupStep = 0.5f;
		if (pos.x <= groupStep / 2f)
		{
			return 0;
		}
		if (pos.x > 1f - groupStep / 2f)
		{
			return 2;
		}
		return (int)((pos.x - groupStep / 2f) / groupStep) + 1;
	}

	[SerializeField]
	private StartUIController _uiController;

	private StatePersister _sp;

	/// <summary>
	/// Units for group 0; PrepareShopUnits fills it first, starting with RandomChar characters, and
	/// only this block gets coin-affordable badges.
	/// </summary>
	[Space]
	[FormerlySerializedAs("_coinsCharUnits")]
	[SerializeField]
	private ShopUnit[] _charUnitsBlock0;

	[FormerlySerializedAs("_videoCharUnits")]
	[SerializeField]
	private ShopUnit[] _charUnitsBlock1;

	/// <summary>
	/// Units for group 2, the last block filled; only this block shows the chest-character badge.
	/// </summary>
	[FormerlySerializedAs("_chestCharUnits")]
	[SerializeField]
	private ShopUnit[] _charUnitsBlock2;

	[Space]
	[SerializeField]
	private GameObject _buyButton;

	[SerializeField]
	private GameObject _buyForVideosButton;

	[SerializeField]
	private GameObject _selectButton;

	[SerializeField]
	private GameObject _selectedButton;

	[SerializeField]
	private GameObject _noVideosButton;

	[SerializeField]
	private GameObject _getFromChestButton;

	[SerializeField]
	private GameObject _diamondMembershipButton;

	[SerializeField]
	private TextMeshProUGUI _buyButtonText;

	[SerializeField]
	private TextMeshProUGUI _buyForVideoButtonText;

	private float _canvasWidth;

	private float _groupWidth;

	private float _contentWidth;

	/// <summary>
	/// The group nearest the scroll position, from 0 to 2; OnValueChanged updates it, and so do
	/// presses on units in another group.
	/// </summary>
	private int _currentGroupIndex;

	/// <summary>
	/// Stays -1 until PrepareShopUnits finds the current character; the other methods index the
	/// character list with it.
	/// </summary>
	private int _selectedUnitGlobalIndex = -1;

	[Space]
	[SerializeField]
	private HorizontalLayoutGroup _layoutGroup;

	[SerializeField]
	private CanvasScaler _canvasScaler;

	[SerializeField]
	private RectTransform _mainCanvasTr;

	[SerializeField]
	private LayoutElement _groupLayoutElement;

	[SerializeField]
	private RectTransform _contenTransform;

	[SerializeField]
	private ScrollRect _scrollRect;

	[SerializeField]
	private Image _bigIcon;

	[SerializeField]
	private TextMeshProUGUI _selectedCharName;

	[SerializeField]
	private Material _bwMaterial;

	/// <summary>
	/// The running snap tween, killed before a new one starts or when a drag begins.
	/// </summary>
	private Tween _moveAction;

	private const int _numberOfGroups = 3;

	[Space]
	[SerializeField]
	private float _minVelocityToStop = 20f;

	[SerializeField]
	private float _timeToJustify = 1f;

	[SerializeField]
	private Ease _justifyEase = Ease.OutBack;

	/// <summary>
	/// Horizontal velocity magnitude above which a drag end counts as a flick to the neighbouring
	/// group.
	/// </summary>
	[SerializeField]
	private float _thresholdSpeed = 100f;

	/// <summary>
	/// Set once PrepareShopUnits has run; OnEnable uses it to choose between building the slots and
	/// refreshing them.
	/// </summary>
	private bool _prepared;
}
