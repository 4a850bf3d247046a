using UnityEngine;

/// <summary>
/// The store this build is for. It picks the login path, the user name source and the
/// achievement backend.
/// </summary>
public class ShopSelector : StaticInstance<ShopSelector>
{
    public enum Shops
    {
        Steam,
        GOG,
        Epic
    }

    [SerializeField] private Shops _currentShop;

    public Shops CurrentShop => _currentShop;
}
