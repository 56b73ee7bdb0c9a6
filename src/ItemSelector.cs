using UnityEngine;

/// <summary>
/// Comparison panel between the equipped item (A) and a candidate (B), each with its stats at
/// its level. BestItem is the stronger of the two by GetStrenghtByLevel; a tie keeps the equipped
/// one, and an empty slot makes the candidate the best.
/// </summary>
public class ItemSelector : MonoBehaviour
{
    [SerializeField] private EquipmentStatsDisplayer _itemAStats;
    [SerializeField] private EquipmentStatsDisplayer _itemBStats;

    private EquipmentData _itemA;
    private EquipmentData _itemB;
    private EquipmentData _bestItem;

    public EquipmentData ItemA { get { return _itemA; } }

    public EquipmentData ItemB { get { return _itemB; } }

    public EquipmentData BestItem { get { return _bestItem; } }

    public void Show(EquipmentData current, int currentLevel, EquipmentData candidate, int candidateLevel)
    {
        _itemA = current;
        _itemB = candidate;

        if (!current)
            _bestItem = candidate;
        else if (!candidate)
            _bestItem = current;
        else if (candidate.GetStrenghtByLevel(candidateLevel, true) > current.GetStrenghtByLevel(currentLevel, true))
            _bestItem = candidate;
        else
            _bestItem = current;

        _itemAStats.Show(current, currentLevel);
        _itemBStats.Show(candidate, candidateLevel);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
