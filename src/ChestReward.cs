/*
 * Holds the settings for a chest, takes payment when it is opened, and rolls a random reward.
 * GetRandomItem picks a price from the option, charges gold or gems through SaveManager if the
 * balance covers it, then rolls for a crystal. Only when no crystal is drawn does it roll an
 * equipment rank against the cumulative chances in _rewards and a level from _itemLevels.
 * GetItemByRank builds a pool from the game database, filtered by rank and the player's class, and
 * picks one entry from it. The outcome is wrapped in an ItemReward. That reward has a null item, a
 * null crystal and level 0 when payment failed.
 */
using System;
using UnityEngine;

public class ChestReward : ScriptableObject
{
    /// <summary>
    /// One rank's weight. GetRandomItem reads entries 0 to 3 by index as Standard, Rare, Epic and
    /// Mythic, and does not look at their Rank value, so array order matters.
    /// </summary>
    [Serializable]
    public class RewardType
    {
        [SerializeField]
        private EquipmentData.rank _rank;

        [SerializeField]
        [MinMaxRange(0f, 1f)]
        private float _chance;

        public EquipmentData.rank Rank
        {
            get
            {
                return _rank;
            }
        }

        public float Chance
        {
            get
            {
                return _chance;
            }
        }
    }

    /// <summary>
    /// One level offset with its weight. GetRandomItem adds the chances together in array order and
    /// takes the first entry whose running total passes the roll.
    /// </summary>
    [Serializable]
    public class RewardLevel
    {
        [SerializeField]
        [Tooltip ("Levels Above Player")]
        private int _level;

        [SerializeField]
        [MinMaxRange(0f, 1f)]
        private float _chance;

        public int Level
        {
            get
            {
                return _level;
            }
        }

        public float Chance
        {
            get
            {
                return _chance;
            }
        }
    }

    /// <summary>
    /// A read-only result, filled once by the constructor. A crystal reward leaves Item null and
    /// Level 0.
    /// </summary>
    public class ItemReward
    {
        private EquipmentData _item;
        private int _level;
        private Crystal _crystal;

        public ItemReward(EquipmentData equipment, int level, Crystal crystal)
        {
            _item = equipment;
            _level = level;
            _crystal = crystal;
        }

        public EquipmentData Item
        {
            get
            {
                return _item;
            }
        }

        public int Level
        {
            get
            {
                return _level;
            }
        }

        public Crystal Crystal
        {
            get
            {
                return _crystal;
            }
        }
    }

    /// <summary>
    /// Used for priceOption 0 and any option other than 1 or 2. _price2 is used for option 1.
    /// </summary>
    [SerializeField]
    private GameSetup.Price _price;
    [SerializeField]
    private GameSetup.Price _price2;

    [SerializeField]
    private RewardType[] _rewards;

    [Space]
    [SerializeField]
    private RewardLevel[] _itemLevels;

    /// <summary>
    /// Compared against a roll in [0, 0.99]. Any value above 0.99 always draws a crystal, and 0
    /// never does.
    /// </summary>
    [Space]
    [SerializeField]
    [Range (0f, 1f)]
    private float _crystalChance;

    public GameSetup.Price Price
    {
        get
        {
            return _price;
        }
    }

    public GameSetup.Price Price2
    {
        get
        {
            return _price2;
        }
    }

    /// <summary>
    /// priceOption 0 charges Price, 1 charges Price2, and 2 opens the chest without charging.
    /// </summary>
    public ItemReward GetRandomItem(int priceOption = 0)
    {
        Crystal crystal = null;
        EquipmentData equipment = null;
        int level = 0;
        var price = Price;
        bool chest_purchased = false;

        if (priceOption == 1)
        {
            price = Price2;
        }
        else if (priceOption == 2)
        {
            //Free option
            Debug.Log ("Chest is free!!!");
            chest_purchased = true;
        }

        // The !chest_purchased checks stop the free option from also charging. The deduction is
        // made by adding a negative amount of the same currency.
        if (price.Currency == GameSetup.currency.Gold && SaveManager.Instance.GameData.Gold >= price.Cost && !chest_purchased)
        {
            chest_purchased = true;
            SaveManager.Instance.AddCurrency(new GameSetup.Price(GameSetup.currency.Gold, -price.Cost));
        }
        else if (price.Currency == GameSetup.currency.Gem && SaveManager.Instance.GameData.Gems >= price.Cost && !chest_purchased)
        {
            chest_purchased = true;
            SaveManager.Instance.AddCurrency(new GameSetup.Price(GameSetup.currency.Gem, -price.Cost));
        }
        else if (!chest_purchased)
        {
            // Nothing is charged in this case, and the ItemReward returned below is empty.
            Debug.Log ("Nout enough currency. Need " + price.Cost + " " + price.Currency);
        }

        if (chest_purchased)
        {
            var crystalRoll = UnityEngine.Random.Range (0, 0.99f);
            if (crystalRoll < _crystalChance)
            {
                crystal = SaveManager.Instance.Database.Crystals[UnityEngine.Random.Range(0, SaveManager.Instance.Database.Crystals.Length)];
            }

            // A crystal and an equipment item are never given together. Equipment and its level
            // are only rolled when the crystal roll missed.
            if (!crystal)
            {
                // With chances 0.5, 0.3, 0.15 and 0.05, a roll of 0.6 fails the 0.5 check but
                // passes 0.8, so the rank is Rare. The last branch uses <=, so a roll exactly
                // equal to the full sum still gives Mythic. A roll above the sum leaves equipment
                // null.
                var randomChance = UnityEngine.Random.Range(0, 1f);
                if (randomChance < _rewards[0].Chance)
                {
                    equipment = GetItemByRank(EquipmentData.rank.Standard);
                }
                else if (randomChance < _rewards[0].Chance + _rewards[1].Chance)
                {
                    equipment = GetItemByRank(EquipmentData.rank.Rare);
                }
                else if (randomChance < _rewards[0].Chance + _rewards[1].Chance + _rewards[2].Chance)
                {
                    equipment = GetItemByRank(EquipmentData.rank.Epic);
                }
                else if (randomChance <= _rewards[0].Chance + _rewards[1].Chance + _rewards[2].Chance + _rewards[3].Chance)
                {
                    equipment = GetItemByRank(EquipmentData.rank.Mythic);
                }

                // Cumulative pick over _itemLevels. With chances 0.6 and 0.4, a roll of 0.7 skips
                // the first entry (total 0.6) and takes the second (total 1.0). If no total passes
                // the roll, level stays 0.
                randomChance = UnityEngine.Random.Range(0, 0.99f);
                float levelChance = 0;
                for (int i = 0; i < _itemLevels.Length; i++)
                {
                    var itemLevel = _itemLevels[i];
                    levelChance += itemLevel.Chance;
                    if (randomChance < levelChance)
                    {
                        level = itemLevel.Level;
                        break;
                    }
                }
            }
        }

        Debug.Log("Item reward: " + (equipment ? equipment.Name : null) + ", Crystal reward: " + crystal);

        return new ItemReward(equipment, level, crystal);
    }

    /// <summary>
    /// Collects every database item of the given rank whose Class flags contain all of the player's
    /// class bits, then returns one at random. Returns null when nothing matches.
    /// </summary>
    private EquipmentData GetItemByRank(EquipmentData.rank rank)
    {
        Debug.Log("Getting items by rank: " + rank);

        EquipmentData equipment = null;
        var equipmentList = new System.Collections.Generic.List<EquipmentData>();
        for (int i = 0; i < GameManager.Instance.GameSetup.Database.Equipments.Length; i++)
        {
            var eq = GameManager.Instance.GameSetup.Database.Equipments[i];
            // A bitmask test. An item whose flags are Archer|Mage passes for an Archer player,
            // because masking with Archer gives back Archer.
            if (eq.Rank == rank && (eq.Class & SaveManager.Instance.GameData.Class) == SaveManager.Instance.GameData.Class)
            {
                equipmentList.Add(eq);
                // For Archer, Fighter and Mage players, matching weapons are added a second time,
                // so each weapon has twice the odds of a non-weapon item of the same rank.
                if (SaveManager.Instance.GameData.Class == GameSetup.characterClass.Archer || SaveManager.Instance.GameData.Class == GameSetup.characterClass.Fighter || SaveManager.Instance.GameData.Class == GameSetup.characterClass.Mage)
                {
                    if (eq.Type == EquipmentData.type.Weapon)
                    {
                        equipmentList.Add(eq);
                    }
                }
            }
        }

        if (equipmentList.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, equipmentList.Count);
            equipment = equipmentList[index];
        }

        return equipment;
    }
}
