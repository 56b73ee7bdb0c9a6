/*
 * Store button: ShopManager fills its texts and icon through Setup, and Buy asks
 * ShopManager.Instance to purchase the product at the stored index.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPButton : MonoBehaviour
{
    private int _id;
    [SerializeField] private Text _name;
    [SerializeField] private Text _description;
    [SerializeField] private Text _price;
    [SerializeField] private Image _icon;

    public void Setup(int id, string idString, string name, string description, string price, Sprite icon)
    {
        // The index is a position in the full IapProducts array, offers included.
        _id = id;
        // Each widget is optional; an unassigned one is skipped.
        if (_name)
            _name.text = name;
        if (_description)
            _description.text = description;
        if (_price)
            _price.text = price;
        if (_icon)
            _icon.sprite = icon;
    }

    public void Buy()
    {
        ShopManager.Instance.BuyConsumable(_id);
    }
}
