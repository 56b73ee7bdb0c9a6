/*
 * Shop button for one chest: Buy rolls a random reward from its ChestReward at the given price
 * option and hands it, with this button's sprites, to ShopManager.DisplayReward.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestButton : MonoBehaviour
{
    [SerializeField] private ShopManager _shop;
    [SerializeField] private ChestReward _chest;
    [SerializeField] private Sprite[] _chestSprites;

    public ChestReward Chest { get { return _chest; } }

    public void Buy(int priceOption)
    {
        ChestReward.ItemReward reward = Chest.GetRandomItem(priceOption);
        _shop.DisplayReward(reward.Item, reward.Level, _chestSprites, reward.Crystal);
    }
}
