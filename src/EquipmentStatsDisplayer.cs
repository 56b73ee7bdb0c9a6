using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an item's stats at a given upgrade level, plus the crystal it carries. Layouts differ
/// (inventory, upgrade panel, shop reward, crystal screen), so any text or image may be left
/// unassigned. Health, Damage and Armor are flat; Critical, LifeSteal and Cooldown are fractions
/// shown as percentages. With no item every text is cleared.
/// </summary>
public class EquipmentStatsDisplayer : MonoBehaviour
{
    [SerializeField] private Text _name;
    [SerializeField] private Text _level;
    [SerializeField] private Text _health;
    [SerializeField] private Text _damage;
    [SerializeField] private Text _armor;
    [SerializeField] private Text _critical;
    [SerializeField] private Text _lifeSteal;
    [SerializeField] private Text _cooldown;
    [SerializeField] private Text _crystalName;
    [SerializeField] private Image _crystalIcon;

    private EquipmentData _item;
    private int _itemLevel;

    public void Show(EquipmentData item, int level)
    {
        _item = item;
        _itemLevel = level;
        Refresh();
    }

    /// <summary>
    /// Redraws the shown item at the shown level; the crystal is read again from the save data.
    /// </summary>
    public void Refresh()
    {
        if (!_item)
        {
            SetText(_name, string.Empty);
            SetText(_level, string.Empty);
            SetText(_health, string.Empty);
            SetText(_damage, string.Empty);
            SetText(_armor, string.Empty);
            SetText(_critical, string.Empty);
            SetText(_lifeSteal, string.Empty);
            SetText(_cooldown, string.Empty);
            ShowCrystal(null);
            return;
        }

        var stats = _item.GetStatsByLevel(_itemLevel);
        SetText(_name, _item.Name);
        SetText(_level, "Lv " + _itemLevel);
        SetText(_health, Mathf.RoundToInt(stats.Health).ToString());
        SetText(_damage, Mathf.RoundToInt(stats.Damage).ToString());
        SetText(_armor, Mathf.RoundToInt(stats.Armor).ToString());
        SetText(_critical, Mathf.RoundToInt(stats.Critical * 100f) + "%");
        SetText(_lifeSteal, Mathf.RoundToInt(stats.LifeSteal * 100f) + "%");
        SetText(_cooldown, Mathf.RoundToInt(stats.Cooldown * 100f) + "%");
        ShowCrystal(SaveManager.Instance.GameData.GetEquipmentCrystal(_item));
    }

    private void ShowCrystal(Crystal crystal)
    {
        SetText(_crystalName, crystal ? crystal.Name : string.Empty);
        if (_crystalIcon)
        {
            _crystalIcon.gameObject.SetActive(crystal);
            if (crystal)
                _crystalIcon.sprite = crystal.Icon;
        }
    }

    private static void SetText(Text text, string value)
    {
        if (text)
            text.text = value;
    }
}
