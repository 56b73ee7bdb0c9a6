using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Special-offer popup on the map: shows the store product marked as an offer and buys it through
/// the shop. It lives on an active object so MapManager can find it; the popup is a child panel.
/// </summary>
public class OfferPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _panel;
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Text _descriptionText;
    [SerializeField]
    private Text _priceText;
    [SerializeField]
    private Image _icon;

    private GameDatabase.IAPProduct _offer;

    /// <summary>
    /// Shows the first offer product of the database. The price is the store's when the store is
    /// up, else the product's fallback cost. Nothing shows when the database has no offer.
    /// </summary>
    public void ShowOffer()
    {
        _offer = null;
        GameDatabase.IAPProduct[] products = GameManager.Instance.GameSetup.Database.IapProducts;
        for (int i = 0; i < products.Length; i++)
        {
            if (products[i].IsOffer)
            {
                _offer = products[i];
                break;
            }
        }
        if (_offer == null)
        {
            return;
        }

        string price = _offer.PurchaseCost.ToString();
        if (ShopManager.Instance)
        {
            UnityEngine.Purchasing.Product product = ShopManager.Instance.GetProductById(_offer.Id);
            if (product != null)
            {
                price = product.metadata.localizedPriceString;
            }
        }

        if (_nameText)
        {
            _nameText.text = _offer.Name;
        }
        if (_descriptionText)
        {
            _descriptionText.text = _offer.Description;
        }
        if (_priceText)
        {
            _priceText.text = price;
        }
        if (_icon)
        {
            _icon.sprite = _offer.Icon;
        }
        _panel.SetActive(true);
    }

    /// <summary>
    /// The buy button: starts the purchase of the shown offer; ShopManager pays it out and records
    /// the offer purchase.
    /// </summary>
    public void Buy()
    {
        if (_offer != null)
        {
            ShopManager.Instance.BuyProductID(_offer.Id);
        }
        Close();
    }

    public void Close()
    {
        _panel.SetActive(false);
    }
}
