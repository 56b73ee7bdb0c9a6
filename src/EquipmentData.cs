using UnityEngine;

/// <summary>
/// One equipment item: identity, rank, slot kind, the classes allowed to use it, an optional built-in
/// crystal and its stats. Stats grow linearly: level 1 gives the base stats and every level above it
/// adds the per-level growth once more.
/// </summary>
public class EquipmentData : ScriptableObject
{
    public enum rank
    {
        Standard,
        Rare,
        Epic,
        Mythic
    }

    public enum type
    {
        Weapon,
        Shield,
        Helmet,
        Armor,
        Accessory
    }

    /// <summary>
    /// Must equal the item's index in GameDatabase.Equipments: saves, the inventory arrays and the
    /// online opponent all address the item by it. The database's equipment list keeps it in step
    /// with the item's position.
    /// </summary>
    [SerializeField]
    private int _id;
    public int Id { get { return _id; } }

    [SerializeField]
    private string _name;
    public string Name { get { return _name; } }

    [SerializeField]
    private rank _rank;
    public rank Rank { get { return _rank; } }

    [SerializeField]
    private type _type;
    public type Type { get { return _type; } }

    /// <summary>
    /// Flag set of the classes that may use the item.
    /// </summary>
    [SerializeField]
    private GameSetup.characterClass _class;
    public GameSetup.characterClass Class { get { return _class; } }

    /// <summary>
    /// Built-in crystal; null when the item takes a socketed one instead.
    /// </summary>
    [SerializeField]
    private Crystal _crystal;
    public Crystal Crystal { get { return _crystal; } }

    [SerializeField]
    private Color _defaultColor = Color.white;
    public Color DefaultColor { get { return _defaultColor; } }

    /// <summary>
    /// Helmets only: whether the hair stays visible under it.
    /// </summary>
    [SerializeField]
    private bool _keepHair;
    public bool KeepHair { get { return _keepHair; } }

    [SerializeField]
    private StatsUpgrade _stats = new StatsUpgrade();

    [SerializeField]
    private StatsUpgrade _statsPerLevel = new StatsUpgrade();

    /// <summary>
    /// Base stats plus the growth once for every level above 1. Levels below 1 (not owned) give the
    /// base stats. Returns a new instance, so callers may change it freely.
    /// </summary>
    public StatsUpgrade GetStatsByLevel(int level)
    {
        StatsUpgrade stats = new StatsUpgrade();
        stats.AddUpgrade(_stats);
        for (int i = 1; i < level; i++)
        {
            stats.AddUpgrade(_statsPerLevel);
        }
        return stats;
    }

    /// <summary>
    /// Overall power at a level, for picking the best item. Flat stats count as they are; Critical,
    /// LifeSteal and Cooldown are fractions and count as percentage points (0.15 counts 15). With
    /// useRank the sum is multiplied by the StrengthPoints of the item's rank in the database; a rank
    /// the database does not list leaves the plain sum.
    /// </summary>
    public float GetStrenghtByLevel(int level, bool useRank)
    {
        StatsUpgrade stats = GetStatsByLevel(level);
        float strength = stats.Health + stats.Damage + stats.Armor
            + (stats.Critical + stats.LifeSteal + stats.Cooldown) * 100f;

        if (useRank)
        {
            GameDatabase.RankSettings rankData = SaveManager.Instance.Database.GetRankData(_rank);
            if (rankData != null)
            {
                strength *= rankData.StrengthPoints;
            }
        }
        return strength;
    }
}
