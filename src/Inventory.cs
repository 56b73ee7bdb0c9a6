/*
 * Drives an equipment screen. It builds six item-group panels from one template and shows one at a
 * time. It mirrors equip, colour, skin and hair choices onto a preview character, which Start
 * creates only when a PreviewSystem exists. Most choices are written straight into
 * SaveManager.Instance.GameData, and Refresh then reads the saved colours and crystal back onto
 * the preview, so the save data holds the chosen look. Start calls Open(false), which runs the
 * one-time Setup that creates the group panels most other methods touch, and Update moves the
 * colour indicator and turns the preview only while the screen is open.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Inventory : MonoBehaviour {
    /// <summary>
    /// Set in Awake and read through Instance; if more than one Inventory awakes, the last one to
    /// do so wins.
    /// </summary>
    private static Inventory _instance;

	/// <summary>
	/// These values are used as numbers. Hair (5) indexes _categoryButtons in EnableHairTab and is
	/// the value stored in _selectedEquipmentGroup for the hair tab, and the first five match the
	/// values stored for the other groups.
	/// </summary>
	public enum inventoryGroup { Helmet, Shield, RightWeapon, Armor, Accessory, Hair };

	[SerializeField]
	private GameObject _container;

	[SerializeField]
	private InventoryItemsGroup _groupTemplate;

	[SerializeField]
	private InventoryUIItem _itemTemplate;

	[SerializeField]
	private HairUIItem _hairItemTemplate;

	[SerializeField]
	private RectTransform _groupContainer;

	[SerializeField]
	private InventoryUIItem _emptyItem;

	[SerializeField]
	private HairUIItem _emptyHairItem;

	[SerializeField]
	private EquipmentStatsDisplayer _equipmentStats;

	[SerializeField]
	private Vector3 _characterPreviewOffset;

	[SerializeField]
	private EquipmentBase _characterPrefab;

	/// <summary>
	/// Preview instance created in Start; it stays null when no PreviewSystem existed then, and
	/// Refresh and SetEquipment return early in that case.
	/// </summary>
	private EquipmentBase _character;

	[SerializeField]
	private RuntimeAnimatorController _characterAnimation;

	[SerializeField]
	private GameObject _upgradePanel;

	[SerializeField]
	private EquipmentStatsDisplayer _upgradePanelStats;

	[SerializeField]
	private Text _upgradeCostText;

	[Space]
	[Header ("Color Picker")]

	[SerializeField]
	private GameObject _equipmentColorPickerContainer;

	[SerializeField]
	private ColorBlocksBuilder _equipmentColorBlocks;

	[SerializeField]
	private Slider _color1Slider;

	[SerializeField]
	private Slider _color2Slider;

	[SerializeField]
	private Slider _skinColorSlider;

	[SerializeField]
	private ColorPicker _equipmentColorPicker;

	[SerializeField]
	private ColorPicker _skinColorPicker;

	[SerializeField]
	private GameObject _skinColorPickerContainer;

	[SerializeField]
	private ColorBlocksBuilder _skinColorBlocks;

	[SerializeField]
	private RectTransform _colorPickerIndicator;

	/// <summary>
	/// Block the colour indicator follows in Update; null leaves the indicator where it last was.
	/// </summary>
	private Transform _pickerTarget;

	[SerializeField]
	private Toggle _skinModeToggle;

	[Space]
	[Header ("UI")]

	[SerializeField]
	[TextArea]
	private string _cannotUpgradeMessage;

	[SerializeField]
	private GameObject[] _categoryButtons;

	[SerializeField]
	private ItemSelector _itemSelectionPanel;

	[SerializeField]
	private GameObject _showAllItemsButton;

	[SerializeField]
	private GameObject _showUnlcokedItemsButton;

	[SerializeField]
	private GameObject _bestAllCategoriesEnabledIcon;

	[SerializeField]
	private GameObject _bestAllCategoriesDisabledIcon;

	[SerializeField]
	private Toggle _bestAllCategoriesToggle;

	[Space]
	[Header ("Sounds")]

	[SerializeField]
	private GameSetup.AudioAsset _selectItem;

	[SerializeField]
	private GameSetup.AudioAsset _selectCategory;

	public static Inventory Instance {
		get { return _instance; }
	}

	public EquipmentStatsDisplayer EquipmentStats { get { return _equipmentStats; } } 

	/// <summary>
	/// Maps _selectedEquipmentGroup to its panel using the inventoryGroup numbering (0 helmet, 1
	/// shield, 2 right weapon, 3 armor, 4 accessory); any other value, in practice 5, gives the
	/// hair panel.
	/// </summary>
	public InventoryItemsGroup SelectedGroup => _selectedEquipmentGroup == 0 ? _helmet :
											    _selectedEquipmentGroup == 1 ? _leftWeapon :
											    _selectedEquipmentGroup == 3 ? _armor :
									            _selectedEquipmentGroup == 2 ? _rightWeapon : 
									            _selectedEquipmentGroup == 4 ? _accessory : _hair;

	private InventoryItemsGroup _leftWeapon;
	private InventoryItemsGroup _rightWeapon;
	private InventoryItemsGroup _helmet;
	private InventoryItemsGroup _armor;
	private InventoryItemsGroup _accessory;
	private InventoryItemsGroup _hair;

	/// <summary>
	/// Item the upgrade panel and SetDefaultColor act on. It is set by SelectGroup, by SetEquipment
	/// with select true and by Refresh, and it is null on the hair tab.
	/// </summary>
	private EquipmentData _selectedEquipmentItem;
	/// <summary>
	/// Holds an inventoryGroup value, not the category button index SelectGroup receives, and
	/// indexes GameData.EquipmentColor in every non-hair colour call.
	/// </summary>
	private int _selectedEquipmentGroup;

	/// <summary>
	/// Last two colours from the colour-slider callbacks; each callback stores one of them and
	/// applies their midpoint.
	/// </summary>
	private Color _colorSlider1 = Color.white;
	private Color _colorSlider2 = Color.white;

	/// <summary>
	/// Turn rate fed to the preview each frame in Update, scaled by Time.deltaTime; Open resets it
	/// to zero.
	/// </summary>
	private float _characterRotation;

	private bool _open;

	/// <summary>
	/// Guards Setup so the group panels are created only once, however often Open runs.
	/// </summary>
	private bool _setup;

	private bool _showAllItems;

	public bool Opened { get { return _open; } }

	public bool ShowAllItems { get { return _showAllItems; } }

	private void Awake () {
		_instance = this;
	}

	/// <summary>
	/// Creates the preview character from the saved class's prefab in preview slot 1, the slot
	/// Update and Open also use. Skin blocks are built from the general palette when skin colour
	/// mode is saved as on and from the skin palette otherwise, matching SetSkinColorMode.
	/// Open(false) runs Setup and hides the screen, and Refresh is then subscribed to every save
	/// attempt.
	/// </summary>
	void Start () {
		if (PreviewSystem.Instance) {
			var data = GameManager.Instance.GameSetup.Database.GetClassData (SaveManager.Instance.GameData.Class);

			var characterAsset = data.CharacterInfo.characterPrefab.GetComponent<EquipmentBase> ();
			_character = Instantiate (characterAsset);
			PreviewSystem.Instance.SetupCharacterSlot (_character, 1);
			PreviewSystem.Instance.PreviewSlotOffset(1, _characterPreviewOffset);
			PreviewSystem.Instance.RotatePreview (1, Vector3.up * GameManager.Instance.GameSetup.InitialPreviewCharacterRotation);

			_character.SetupSlots ();
		}

		_equipmentColorBlocks.Build (GameManager.Instance.GameSetup.ColorPickerColors);
		var useSkinMode = SaveManager.Instance.GameData.SkinColorMode;
		if (!useSkinMode) {
			_skinColorBlocks.Build (GameManager.Instance.GameSetup.ColorPickerSkinColors);
		} else {
			_skinColorBlocks.Build (GameManager.Instance.GameSetup.ColorPickerColors);
		}
		_skinModeToggle.isOn = useSkinMode;
		Open (false);

		SaveManager.Instance.OnSaveAttempt += Refresh;
	}

	/// <summary>
	/// Unsubscribes so SaveManager no longer calls Refresh on this destroyed component.
	/// </summary>
	private void OnDestroy () {
		SaveManager.Instance.OnSaveAttempt -= Refresh;
	}

	/// <summary>
	/// Each panel is placed at the container's own anchored position, so all six overlap and
	/// SelectGroup shows one by toggling them.
	/// </summary>
	private void Setup () {
		if (_setup)
			return;
		_setup = true;

		_leftWeapon = Instantiate (_groupTemplate, _groupContainer);
		_leftWeapon.GetComponent<RectTransform> ().anchoredPosition = _groupContainer.anchoredPosition;
		_leftWeapon.Setup (inventoryGroup.Shield, _itemTemplate, _emptyItem);

		_rightWeapon = Instantiate (_groupTemplate, _groupContainer);
		_rightWeapon.GetComponent<RectTransform> ().anchoredPosition = _groupContainer.anchoredPosition;
		_rightWeapon.Setup (inventoryGroup.RightWeapon, _itemTemplate, _emptyItem);

		_helmet = Instantiate (_groupTemplate, _groupContainer);
		_helmet.GetComponent<RectTransform> ().anchoredPosition = _groupContainer.anchoredPosition;
		_helmet.Setup (inventoryGroup.Helmet, _itemTemplate, _emptyItem);

		_armor = Instantiate (_groupTemplate, _groupContainer);
		_armor.GetComponent<RectTransform> ().anchoredPosition = _groupContainer.anchoredPosition;
		_armor.Setup (inventoryGroup.Armor, _itemTemplate, _emptyItem);

		_accessory = Instantiate (_groupTemplate, _groupContainer);
		_accessory.GetComponent<RectTransform> ().anchoredPosition = _groupContainer.anchoredPosition;
		_accessory.Setup (inventoryGroup.Accessory, _itemTemplate, _emptyItem);
		// Category button 0 opens the shield group (see SelectGroup), so it is hidden for every
		// class other than SwordAndShield.
		if (SaveManager.Instance.GameData.Class != GameSetup.characterClass.SwordAndShield)
			_categoryButtons [0].SetActive (false);

		_hair = Instantiate (_groupTemplate, _groupContainer);
		_hair.GetComponent<RectTransform> ().anchoredPosition = _groupContainer.anchoredPosition;
		_hair.Setup (inventoryGroup.Hair, _hairItemTemplate, _emptyHairItem);

		// Starts on the right weapon panel; _open is still false during Start, so no category
		// sound plays.
		SelectGroup (1);

		// Restores the saved flag; BestAllCategories saves again and equips nothing while the
		// screen is closed.
		_bestAllCategoriesToggle.isOn = SaveManager.Instance.GlobalData.BestAllCategories;
		BestAllCategories (SaveManager.Instance.GlobalData.BestAllCategories);
	}

	/// <summary>
	/// Sets the flag that item panels can read through ShowAllItems, refreshes, and swaps the two
	/// buttons so that only the opposite choice is offered.
	/// </summary>
	public void DisplayAllItems (bool show) {
		_showAllItems = show;
		Refresh ();
		_showAllItemsButton.SetActive (!show);
		_showUnlcokedItemsButton.SetActive (show);
	}

	/// <summary>
	/// Persists the flag at once and, only when the screen is open, equips the strongest unlocked
	/// item of each type.
	/// </summary>
	public void BestAllCategories(bool enable) {
		SaveManager.Instance.GlobalData.BestAllCategories = enable;
		SaveManager.Instance.Save (false);
		_bestAllCategoriesEnabledIcon.SetActive (enable);
		_bestAllCategoriesDisabledIcon.SetActive (!enable);
		if (enable && Opened)
			EquipBestAllCategories ();
	}

	private void EnableHairTab (bool enable) {
		_categoryButtons [(int)inventoryGroup.Hair].SetActive (enable);
	}

	/// <summary>
	/// Reapplies saved state to the preview: the item lists of the five equipment groups (the hair
	/// list is not refreshed here), each equipped slot's saved colour, the right weapon's crystal
	/// particles, and the skin and hair colours.
	/// </summary>
	public void Refresh () {
		if (!_character)
			return;
		_leftWeapon.RefreshItems ();
		_rightWeapon.RefreshItems ();
		_helmet.RefreshItems ();
		_armor.RefreshItems ();
		_accessory.RefreshItems ();

		// The hair tab is shown when the helmet slot has no item or its item has KeepHair, and
		// hidden otherwise.
		if (_character.Helmet) {
			var helmetColor = SaveManager.Instance.GameData.EquipmentColor [(int)GameSetup.equipmentArrayPosition.Helmet].Color;
			_character.Helmet.SetColor (helmetColor);

			if (_character.Helmet.EquipmentData) {
				if (_character.Helmet.EquipmentData.KeepHair)
					EnableHairTab (true);
				else
					EnableHairTab (false);
			} else {
				EnableHairTab (true);
			}
		}

		if (_character.LeftWeapon) {
			var leftWeaponColor = SaveManager.Instance.GameData.EquipmentColor [(int)GameSetup.equipmentArrayPosition.LeftWeapon].Color;
			_character.LeftWeapon.SetColor (leftWeaponColor);
		}

		if (_character.RightWeapon) {
			var rightWeaponColor = SaveManager.Instance.GameData.EquipmentColor [(int)GameSetup.equipmentArrayPosition.RightWeapon].Color;
			_character.RightWeapon.SetColor (rightWeaponColor);

			if (_character.RightWeapon.EquipmentData) {
				var crystal = SaveManager.Instance.GameData.GetEquipmentCrystal (_character.RightWeapon.EquipmentData);

				// A weapon with no crystal loses any attached particles; one whose crystal has no
				// particle asset keeps whatever is attached.
				if (crystal) {
					if (!crystal.WeaponParticles.AssetEmpty) {
						var particles = (GameObject)crystal.WeaponParticles.LoadAsset ();
						var offset = crystal.ParticlesOffset;
						// Archers use a different particle offset, as in SetEquipment below.
						if (_character.Class == GameSetup.characterClass.Archer)
							offset = crystal.ParticlesOffsetBowClass;

						_character.RightWeapon.Attach (particles, offset);
					}
				} else {
					_character.RightWeapon.RemoveAttachment ();
				}
			}
		}

		if (_character.Armor) {
			var armorColor = SaveManager.Instance.GameData.EquipmentColor [(int)GameSetup.equipmentArrayPosition.Armor].Color;
			_character.Armor.SetColor (armorColor);
		}

		if (_character.Accessory) {
			var accColor = SaveManager.Instance.GameData.EquipmentColor [(int)GameSetup.equipmentArrayPosition.Accessory].Color;
			_character.Accessory.SetColor (accColor);
		}

		var skin = SaveManager.Instance.GameData.Skin.Color;
		_character.SetSkin (skin);

		var hairColor = SaveManager.Instance.GameData.HairColor.Color;
		_character.SetHairColor (hairColor);

		if (_equipmentStats)
			_equipmentStats.Refresh ();

		// Keeps the upgrade and default-colour target in step with whatever the visible panel now
		// reports as selected.
		_selectedEquipmentItem = SelectedGroup.SelectedEquipment;

	}

	/// <summary>
	/// Takes a category button index and remaps it (0 shield, 1 right weapon, 2 helmet, 3 armor, 4
	/// accessory, 5 hair), storing the inventoryGroup value, so SelectGroup(2) stores 0. Any other
	/// index hides every panel and leaves the stored group unchanged.
	/// </summary>
	public void SelectGroup (int group) {
		_leftWeapon.gameObject.SetActive (false);
		_rightWeapon.gameObject.SetActive (false);
		_helmet.gameObject.SetActive (false);
		_armor.gameObject.SetActive (false);
		_accessory.gameObject.SetActive (false);
		_hair.gameObject.SetActive (false);

		// The sound plays only while the screen is open, so the call from Setup stays silent.
		if (_open)
			_selectCategory.Play ();

		if (group == 0) {
			_selectedEquipmentGroup = 1;
			_leftWeapon.gameObject.SetActive (true);
			_leftWeapon.Refresh ();
			_selectedEquipmentItem = _leftWeapon.SelectedEquipment;
		} else if (group == 1) {
			_selectedEquipmentGroup = 2;
			_rightWeapon.gameObject.SetActive (true);
			_rightWeapon.Refresh ();
			_selectedEquipmentItem = _rightWeapon.SelectedEquipment;
		} else if (group == 2) {
			_selectedEquipmentGroup = 0;
			_helmet.gameObject.SetActive (true);
			_helmet.Refresh ();
			_selectedEquipmentItem = _helmet.SelectedEquipment;
		} else if (group == 3) {
			_selectedEquipmentGroup = 3;
			_armor.gameObject.SetActive (true);
			_armor.Refresh ();
			_selectedEquipmentItem = _armor.SelectedEquipment;
		} else if (group == 4) {
			_selectedEquipmentGroup = 4;
			_accessory.gameObject.SetActive (true);
			_accessory.Refresh ();
			_selectedEquipmentItem = _accessory.SelectedEquipment;
		} else if (group == 5) {
			_selectedEquipmentGroup = (int)inventoryGroup.Hair;
			_hair.gameObject.SetActive (true);
			_hair.Refresh ();
			// Hair is not EquipmentData, so the upgrade panel and SetDefaultColor have no item on
			// this tab.
			_selectedEquipmentItem = null;
		}
	}

	/// <summary>
	/// Puts an item on the preview slot for group, or with null takes that slot's item off,
	/// applying the slot's saved colour and turning its trail off. With select false, the selected
	/// item and the sound are untouched. Hair is not handled here; SetHair covers it.
	/// </summary>
	public void SetEquipment (inventoryGroup group, EquipmentData equipment, bool select = true) {
		if (!_character)
			return;
		
		if (select){
			_selectedEquipmentItem = equipment;
			if (_open)
				_selectItem.Play ();
		}		

		if (group == inventoryGroup.Helmet) {
			if (equipment) {
				var helmetColor = SaveManager.Instance.GameData.EquipmentColor [(int)GameSetup.equipmentArrayPosition.Helmet].Color;
				_character.Helmet.Equip (equipment, false);
				_character.Helmet.SetColor (helmetColor);
				_character.Helmet.EnableTrail(false);
			} else {
				_character.Helmet.Unequip ();
			}
		} else if (group == inventoryGroup.Shield) {
			// Only the left weapon slot is null-checked before use; without that slot a shield
			// choice changes nothing on the preview.
			if (_character.LeftWeapon) {
				if (equipment) {
					var leftWeaponColor = SaveManager.Instance.GameData.EquipmentColor [(int)GameSetup.equipmentArrayPosition.LeftWeapon].Color;
					_character.LeftWeapon.Equip (equipment, false);
					_character.LeftWeapon.SetColor (leftWeaponColor);
					_character.LeftWeapon.Invert (true);
					_character.LeftWeapon.EnableTrail(false);
				} else {
					_character.LeftWeapon.Unequip ();
				}
			}
		} else if (group == inventoryGroup.RightWeapon) {
			if (equipment) {
				var rightWeaponColor = SaveManager.Instance.GameData.EquipmentColor [(int)GameSetup.equipmentArrayPosition.RightWeapon].Color;
				_character.RightWeapon.Equip (equipment, false);
				_character.RightWeapon.SetColor (rightWeaponColor);
				_character.RightWeapon.EnableTrail(false);

				var crystal = SaveManager.Instance.GameData.GetEquipmentCrystal (equipment);

				// The crystal is looked up for the item being equipped, and archers get the bow
				// offset, the same rule Refresh uses.
				if (crystal && !crystal.WeaponParticles.AssetEmpty) {
					var particles = (GameObject)crystal.WeaponParticles.LoadAsset ();
					_character.RightWeapon.Attach (particles, _character.Class == GameSetup.characterClass.Archer ? crystal.ParticlesOffsetBowClass : crystal.ParticlesOffset);
				}
			} else {
				_character.RightWeapon.Unequip ();
			}
		} else if (group == inventoryGroup.Armor) {
			if (equipment) {
				var armorColor = SaveManager.Instance.GameData.EquipmentColor [(int)GameSetup.equipmentArrayPosition.Armor].Color;
				_character.Armor.Equip (equipment, false);
				_character.Armor.SetColor (armorColor);
			} else {
				_character.Armor.Unequip ();
			}
		} else if (group == inventoryGroup.Accessory) {
			if (equipment) {
				var accColor = SaveManager.Instance.GameData.EquipmentColor [(int)GameSetup.equipmentArrayPosition.Accessory].Color;
				_character.Accessory.Equip (equipment, false);
				_character.Accessory.SetColor (accColor);
				_character.Accessory.EnableTrail(false);
			} else {
				_character.Accessory.Unequip ();
			}
		}
	}

	public void SetHair (Hair hair) {
		if (_open)
			_selectItem.Play ();
		_character.SetHair (hair);
	}

	/// <summary>
	/// Runs Setup first so the panels exist even when Open(true) is the first call. Closing also
	/// hides both colour pickers, the upgrade panel, the indicator and the comparison panel, so
	/// reopening starts clean. Opening turns ShowAllItems off, which also runs Refresh.
	/// </summary>
	public void Open (bool open) {
		Setup ();
		_open = open;
		_characterRotation = 0;
		_container.SetActive (open);
		if (!_open) {
			OpenEquipmentColorPicker (false);
			OpenSkinColorPicker (false);
			OpenUpgradePanel (false);
			_colorPickerIndicator.gameObject.SetActive (false);
			_itemSelectionPanel.gameObject.SetActive (false);
		} else {
			DisplayAllItems (false);
			PreviewSystem.Instance.PreviewCharacter (1, false);
		}
	}

	/// <summary>
	/// Loads the saved colour index and second slider value for the selected group, or for hair,
	/// and pushes them into the picker. A saved index of -1 means no palette block, so the colour
	/// stays white and the indicator is hidden. For example, index 3 with seven blocks shows block
	/// 3's colour and moves the indicator onto it.
	/// </summary>
	public void OpenEquipmentColorPicker (bool open) {
		_equipmentColorPickerContainer.SetActive (open);
		_colorPickerIndicator.gameObject.SetActive (open);

		if (open) {
			int colorIndex = 0;
			var color = Color.white;
			float slider = 0;

			if (_selectedEquipmentGroup == (int)inventoryGroup.Hair) {
				colorIndex = SaveManager.Instance.GameData.HairColor.ColorIndex;
				slider = SaveManager.Instance.GameData.HairColor.Slider2;

				if(colorIndex > -1)
					color = _equipmentColorBlocks.ColorBlocks [colorIndex].Color;
				
			} else {
				colorIndex = SaveManager.Instance.GameData.EquipmentColor [_selectedEquipmentGroup].ColorIndex;
				slider = SaveManager.Instance.GameData.EquipmentColor [_selectedEquipmentGroup].Slider2;

				if (colorIndex > -1)
					color = _equipmentColorBlocks.ColorBlocks [colorIndex].Color;
			}
			if (colorIndex > -1 && colorIndex < _equipmentColorBlocks.ColorBlocks.Count) {
				_colorPickerIndicator.gameObject.SetActive (true);
				MovePickerIndicator (_equipmentColorBlocks.ColorBlocks [colorIndex].transform);
			} else {
				_colorPickerIndicator.gameObject.SetActive (false);
				_pickerTarget = null;
			}

			_color2Slider.value = slider;
			_equipmentColorPicker.SetColor1 (color);
			_equipmentColorPicker.SetColor2 (slider);
		}
	}

	/// <summary>
	/// In skin colour mode the colour comes from the equipment blocks, and otherwise from the skin
	/// blocks, but the indicator always targets a skin block. In skin colour mode both builders
	/// were built from ColorPickerColors, so the same index names the same colour. The indicator
	/// target moves even when closing, while the picker values are set only when opening.
	/// </summary>
	public void OpenSkinColorPicker (bool open) {
		_skinColorPickerContainer.SetActive (open);
		_colorPickerIndicator.gameObject.SetActive (open);

		var colorIndex = SaveManager.Instance.GameData.Skin.ColorIndex;
		var skinColor = Color.white;

		ColorBlocksBuilder builder = null;
		if (SaveManager.Instance.GameData.SkinColorMode) {
			builder = _equipmentColorBlocks;
		} else {
			builder = _skinColorBlocks;
		}

		if(colorIndex > -1 && colorIndex < builder.ColorBlocks.Count)
			skinColor = builder.ColorBlocks [colorIndex].Color;
		
		float slider = 0;

		if (colorIndex < _skinColorBlocks.ColorBlocks.Count && colorIndex > -1)
			MovePickerIndicator (_skinColorBlocks.ColorBlocks [colorIndex].transform);

		if (open) {
			_skinColorPicker.SetColor1 (skinColor);
			slider = SaveManager.Instance.GameData.Skin.Slider2;
			_skinColorSlider.value = slider;
			_skinColorPicker.SetColor2 (slider);
		}
	}

	/// <summary>
	/// Opens only for a selected, unlocked item that has a price at its current level; a null price
	/// hides the panel again.
	/// </summary>
	public void OpenUpgradePanel (bool open) {
		if (!_selectedEquipmentItem)
			open = false;
		
		else {
			var unlocked = SaveManager.Instance.GameData.EquipmentUnlocked (_selectedEquipmentItem);
			if (!unlocked)
				open = false;
		}
			
		_upgradePanel.SetActive (open);

		if (open) {
			var currentLevel = SaveManager.Instance.GameData.GetEquipmetLevel (_selectedEquipmentItem);
			var price = GameManager.Instance.GameSetup.GetItemPrice (_selectedEquipmentItem, currentLevel);

			if (price != null) {
				_upgradeCostText.text = price.Cost.ToString ();
				_upgradePanelStats.Show (_selectedEquipmentItem, currentLevel);
			} else {
				_upgradePanel.SetActive (false);
			}
		}
	}

	/// <summary>
	/// The price is read at the current level, and only after CanBuy approves is the level raised
	/// by one and the cost then charged. When the upgrade is unaffordable, the message's button
	/// closes the inventory and opens the gems tab.
	/// </summary>
	public void UpgradeItem () {
		if (_selectedEquipmentItem) {
			var currentLevel = SaveManager.Instance.GameData.GetEquipmetLevel (_selectedEquipmentItem);
			var price = GameManager.Instance.GameSetup.GetItemPrice (_selectedEquipmentItem, currentLevel);

			if (SaveManager.Instance.CanBuy (price)) {
				SaveManager.Instance.GameData.UpgradeEquipment (_selectedEquipmentItem, 1);
				SaveManager.Instance.Buy (price);
				OpenUpgradePanel (false);
				Debug.Log ("Upgraded " + _selectedEquipmentItem + " to Lv " + SaveManager.Instance.GameData.GetEquipmetLevel (_selectedEquipmentItem));
				Refresh ();
			} else {
				Debug.Log ("Not enough gems to upgrade");
				MessagesManager.Instance.ShowMessage (_cannotUpgradeMessage, CloseAndOpenGems, "Buy Gems");
			}
		}
	}

	/// <summary>
	/// A null item clears the selection of the visible equipment group and saves; the hair tab (5)
	/// is not covered. A real item is compared with what the save data has equipped for its type.
	/// The comparison panel opens only when they differ, so picking the item already equipped does
	/// nothing.
	/// </summary>
	public void SelectItem (EquipmentData item) {
		if (!Opened)
			return;

		if (!item) {
			if (_selectedEquipmentGroup == 1) {
				_leftWeapon.SelectItem (item, true);
			} else if (_selectedEquipmentGroup == 2) {
				_rightWeapon.SelectItem (item, true);
			} else if (_selectedEquipmentGroup == 0) {
				_helmet.SelectItem (item, true);
			} else if (_selectedEquipmentGroup == 3) {
				_armor.SelectItem (item, true);
			} else if (_selectedEquipmentGroup == 4) {
				_accessory.SelectItem (item, true);
			}

			SaveManager.Instance.Save (false);
		} else {
			// A type outside the five cases leaves current null and the level 0, so the panel
			// compares against nothing.
			EquipmentData current = null;
			int currentLevel = 0;
			switch (item.Type) {
			case EquipmentData.type.Weapon:
				current = SaveManager.Instance.GameData.RightWeaponEquipment;
				currentLevel = SaveManager.Instance.GameData.RightWeaponLevel;
				break;

			case EquipmentData.type.Shield:
				current = SaveManager.Instance.GameData.LeftWeaponEquipment;
				currentLevel = SaveManager.Instance.GameData.LeftWeaponLevel;
				break;

			case EquipmentData.type.Helmet:
				current = SaveManager.Instance.GameData.HelmetEquipment;
				currentLevel = SaveManager.Instance.GameData.HelmetLevel;
				break;

			case EquipmentData.type.Armor:
				current = SaveManager.Instance.GameData.ArmorEquipment;
				currentLevel = SaveManager.Instance.GameData.ArmorLevel;
				break;

			case EquipmentData.type.Accessory:
				current = SaveManager.Instance.GameData.AccessoryEquipment;
				currentLevel = SaveManager.Instance.GameData.AccessoryLevel;
				break;
			}
			if (current != item) {
				_itemSelectionPanel.gameObject.SetActive (true);
				_itemSelectionPanel.Show (current, currentLevel, item, SaveManager.Instance.GameData.GetEquipmetLevel (item));
			}
		}
	}

	/// <param name="item">0: Current equipment, 1: Item to equip, 2: item with most strenght</param>
	public void EquipItem (int item) {
		// Choice 0 takes the panel's ItemA and 1 its ItemB. Any other value takes BestItem, or,
		// when the global BestAllCategories flag is on, re-equips every category and returns
		// early, since EquipBestAllCategories saves and closes the panel itself.
		EquipmentData itemData = null;
		switch (item) {
		case 0:
			itemData = _itemSelectionPanel.ItemA;
			break;

		case 1:
			itemData = _itemSelectionPanel.ItemB;
			break;

		default:
			if(SaveManager.Instance.GlobalData.BestAllCategories) {
				EquipBestAllCategories ();
				return;
			}
			itemData = _itemSelectionPanel.BestItem;
			break;
		}
		// The item goes to the panel matching its type, which equips it; nothing is saved when the
		// chosen side of the panel was empty.
		if (itemData) {
			if (itemData.Type == EquipmentData.type.Weapon) {
				_rightWeapon.SelectItem (itemData, true);
			} else if (itemData.Type == EquipmentData.type.Shield) {
				_leftWeapon.SelectItem (itemData, true);
			} else if (itemData.Type == EquipmentData.type.Helmet) {
				_helmet.SelectItem (itemData, true);
			} else if (itemData.Type == EquipmentData.type.Armor) {
				_armor.SelectItem (itemData, true);
			} else if (itemData.Type == EquipmentData.type.Accessory) {
				_accessory.SelectItem (itemData, true);
			}
			SaveManager.Instance.Save (false);
		}
	}

	/// <summary>
	/// For each EquipmentData.type value, scans the whole database for the strongest unlocked item
	/// the saved class can use, then selects it in the matching panel. A first qualifying item of
	/// the type is taken, and a later one replaces it only when its strength at its saved level is
	/// strictly higher, so strengths 10, 12, 12 keep the first 12.
	/// </summary>
	public void EquipBestAllCategories () {
		foreach(var type in Enum.GetValues(typeof(EquipmentData.type))) {
			EquipmentData currentItem = null;
			var equipment = SaveManager.Instance.Database.Equipments;
			for (int i = 0; i < equipment.Length; i++) {
				EquipmentData data = equipment [i];
				// An item is kept only if its Class mask holds every bit of the saved class:
				// data.Class 0b0110 AND saved 0b0010 gives 0b0010, so it is kept, while saved
				// 0b1000 gives 0 and the item is skipped.
				if ((data.Class & SaveManager.Instance.GameData.Class) != SaveManager.Instance.GameData.Class)
					continue;				

				if (currentItem) {
					// Strength is compared before type and unlock status, but a replacement still
					// needs both of those to hold.
					if (data.GetStrenghtByLevel(SaveManager.Instance.GameData.GetEquipmetLevel (data), true) > currentItem.GetStrenghtByLevel(SaveManager.Instance.GameData.GetEquipmetLevel (currentItem), true) && 
						data.Type == (EquipmentData.type)type && SaveManager.Instance.GameData.EquipmentUnlocked(data))
						currentItem = data;
				} else {
					if (data.Type == (EquipmentData.type)type && SaveManager.Instance.GameData.EquipmentUnlocked(data))
						currentItem = data;
				}
			}
			if(currentItem) {
				print ("Best in " + ((EquipmentData.type)type).ToString () + ": " + currentItem.Name);
				if (currentItem.Type == EquipmentData.type.Weapon && (EquipmentData.type)type == EquipmentData.type.Weapon) {
					_rightWeapon.SelectItem (currentItem, true);
				} else if (currentItem.Type == EquipmentData.type.Shield && (EquipmentData.type)type == EquipmentData.type.Shield) {
					_leftWeapon.SelectItem (currentItem, true);
				} else if (currentItem.Type == EquipmentData.type.Helmet && (EquipmentData.type)type == EquipmentData.type.Helmet) {
					_helmet.SelectItem (currentItem, true);
				} else if (currentItem.Type == EquipmentData.type.Armor && (EquipmentData.type)type == EquipmentData.type.Armor) {
					_armor.SelectItem (currentItem, true);
				} else if (currentItem.Type == EquipmentData.type.Accessory && (EquipmentData.type)type == EquipmentData.type.Accessory) {
					_accessory.SelectItem (currentItem, true);
				}
			}
		}

		// One save and one Refresh run after all categories, rather than once per item.
		SaveManager.Instance.Save (false);
		Refresh ();
		// Close item selector
		_itemSelectionPanel.Close();
	}

	private void CloseAndOpenGems () {
		ShopManager.Instance.OpenGemsTab ();
		Open (false);
	}

	/// <summary>
	/// Sets a rate, not an angle; Update keeps applying it every frame until another call changes
	/// it or Open resets it.
	/// </summary>
	public void RotateCharacter (float direction) {
		_characterRotation = direction;
	}

	/// <summary>
	/// Drag handler: a pointer delta of 3 pixels to the right gives a rate of -30, about -0.5 per
	/// frame at 60 frames a second after Update's deltaTime scaling.
	/// </summary>
	public void RotateCharacter (BaseEventData eventData) {
		var pointer = (PointerEventData)eventData;
		RotateCharacter (-pointer.delta.x * 10);
	}

	/// <summary>
	/// Records only the palette index for the selected group or for hair and moves the indicator;
	/// the stored colour and the preview are left unchanged.
	/// </summary>
	public void SetColor (int colorIndex) {
		if (_selectedEquipmentGroup == (int)inventoryGroup.Hair) {
			SaveManager.Instance.GameData.HairColor.ColorIndex = colorIndex;
		} else {
			SaveManager.Instance.GameData.EquipmentColor [_selectedEquipmentGroup].ColorIndex = colorIndex;
		}

		if (colorIndex > -1 && colorIndex < _equipmentColorBlocks.ColorBlocks.Count) {
			MovePickerIndicator (_equipmentColorBlocks.ColorBlocks [colorIndex].transform);
		}
	}

	/// <summary>
	/// Stores the colour for the selected group or for hair. An index of -1 keeps the saved index,
	/// which is then reread so that the indicator still lands on the right block or hides when that
	/// index is out of range. Hair colour is also applied to the preview directly, and Refresh then
	/// reapplies all saved colours.
	/// </summary>
	public void SetColor (int colorIndex, Color color) {
		if (_selectedEquipmentGroup == (int)inventoryGroup.Hair) {
			SaveManager.Instance.GameData.HairColor.Color = color;
			if(colorIndex > -1)
				SaveManager.Instance.GameData.HairColor.ColorIndex = colorIndex;
			else
				colorIndex = SaveManager.Instance.GameData.HairColor.ColorIndex;

			_character.SetHairColor (color);
		} else {
			SaveManager.Instance.GameData.EquipmentColor [_selectedEquipmentGroup].Color = color;
			if (colorIndex > -1)
				SaveManager.Instance.GameData.EquipmentColor [_selectedEquipmentGroup].ColorIndex = colorIndex;
			else
				colorIndex = SaveManager.Instance.GameData.EquipmentColor [_selectedEquipmentGroup].ColorIndex;
		}

		if (colorIndex > -1 && colorIndex < _equipmentColorBlocks.ColorBlocks.Count) {
			MovePickerIndicator (_equipmentColorBlocks.ColorBlocks [colorIndex].transform);
			_colorPickerIndicator.gameObject.SetActive (true);
		} else {
			_colorPickerIndicator.gameObject.SetActive (false);
			_pickerTarget = null;
		}
		
		Refresh ();
	}

	public void SetColor (Color color) {
		SetColor (-1, color);
	}

	/// <summary>
	/// Applies the halfway blend of both slider colours: red (1,0,0,1) and blue (0,0,1,1) give
	/// (0.5,0,0.5,1).
	/// </summary>
	public void SetColorSlider1 (Color color) {
		_colorSlider1 = color;
		SetColor (-1, Color.Lerp (_colorSlider1, _colorSlider2, 0.5f));
	}

	public void SetColorSlider2 (Color color) {
		_colorSlider2 = color;
		SetColor (-1, Color.Lerp (_colorSlider1, _colorSlider2, 0.5f));
	}

	/// <summary>
	/// Stored without a Refresh, unlike SetColorSlider2.
	/// </summary>
	public void SetColorSlider1 (float value) {
		if (_selectedEquipmentGroup == (int)inventoryGroup.Hair) {
			SaveManager.Instance.GameData.HairColor.Slider1 = value;
		} else {
			SaveManager.Instance.GameData.EquipmentColor [_selectedEquipmentGroup].Slider1 = value;
		}
	}

	public void SetColorSlider2 (float value) {
		if (_selectedEquipmentGroup == (int)inventoryGroup.Hair) {
			SaveManager.Instance.GameData.HairColor.Slider2 = value;
		} else {
			SaveManager.Instance.GameData.EquipmentColor [_selectedEquipmentGroup].Slider2 = value;
		}
		Refresh ();
	}

	/// <summary>
	/// Hair takes the configured default block id as both the index and the palette colour.
	/// Equipment keeps its saved index and takes the selected item's DefaultColor, which needs an
	/// item to be selected.
	/// </summary>
	public void SetDefaultColor () {
		if (_selectedEquipmentGroup == (int)inventoryGroup.Hair) {
			int colorIndex = GameManager.Instance.GameSetup.DefaultHairColor.BlockColorId;
			SetColor (colorIndex, GameManager.Instance.GameSetup.ColorPickerColorList [colorIndex]);
		} else {
			SetColor (-1, _selectedEquipmentItem.DefaultColor);
		}

	}

	/// <summary>
	/// In skin colour mode the index reads the equipment blocks, and otherwise the skin palette
	/// from GameSetup. Colour and index are saved at once, but the preview is not refreshed here.
	/// </summary>
	public void SetSkinColor (int colorIndex) {
		var color = Color.white;
		
		if (SaveManager.Instance.GameData.SkinColorMode) {
			color = _equipmentColorBlocks.ColorBlocks [colorIndex].Color;
		} else {
			color = GameManager.Instance.GameSetup.GetSkinColor (colorIndex);
		}
		SaveManager.Instance.GameData.Skin.Color = color;
		SaveManager.Instance.GameData.Skin.ColorIndex = colorIndex;
		SaveManager.Instance.Save (false);

		if (colorIndex > -1 && colorIndex < _skinColorBlocks.ColorBlocks.Count)
			MovePickerIndicator (_skinColorBlocks.ColorBlocks [colorIndex].transform);
	}

	/// <summary>
	/// Stores the colour without saving to disk; -1 keeps the saved index so that the indicator can
	/// still be placed.
	/// </summary>
	public void SetSkinColor (int colorIndex, Color color) {
		SaveManager.Instance.GameData.Skin.Color = color;
		if (colorIndex > -1)
			SaveManager.Instance.GameData.Skin.ColorIndex = colorIndex;
		else
			colorIndex = SaveManager.Instance.GameData.Skin.ColorIndex;

		if(colorIndex > -1 && colorIndex < _skinColorBlocks.ColorBlocks.Count)
			MovePickerIndicator (_skinColorBlocks.ColorBlocks [colorIndex].transform);
	}

	public void SetSkinColor (Color color) {
		SetSkinColor (-1, color);
	}

	/// <summary>
	/// Stored without a Refresh, unlike SetSkinColorSlider2.
	/// </summary>
	public void SetSkinColorSlider1 (float value) {
		SaveManager.Instance.GameData.Skin.Slider1 = value;
	}

	public void SetSkinColorSlider2 (float value) {
		SaveManager.Instance.GameData.Skin.Slider2 = value;
		Refresh ();
	}

	/// <summary>
	/// Rebuilds the skin blocks from the palette for the new mode and stores the mode. The saved
	/// skin colour and index stay as they were, so the same index may name a different block colour
	/// afterwards.
	/// </summary>
	public void SetSkinColorMode (bool skinMode) {
		if (!skinMode) {
			_skinColorBlocks.Build (GameManager.Instance.GameSetup.ColorPickerSkinColors);

		} else {
			_skinColorBlocks.Build (GameManager.Instance.GameSetup.ColorPickerColors);
		}

		SaveManager.Instance.GameData.SkinColorMode = skinMode;
	}

	/// <summary>
	/// The indicator is not moved here; Update copies the target's position each frame while the
	/// screen is open, so it tracks the block if the layout shifts.
	/// </summary>
	private void MovePickerIndicator (Transform target) {
		_pickerTarget = target;
	}

	public void Save () {
		SaveManager.Instance.Save (false);
	}

	/// <summary>
	/// Does nothing while the screen is closed, so the preview stops turning and the indicator
	/// stays put.
	/// </summary>
	private void Update () {
		if (Opened) {
			if (_pickerTarget)
				_colorPickerIndicator.position = _pickerTarget.position;

			PreviewSystem.Instance.RotatePreview (1, Vector3.up * _characterRotation * Time.deltaTime);
		}
	}
}
