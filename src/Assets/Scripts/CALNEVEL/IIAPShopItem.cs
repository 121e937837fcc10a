/*
 * Lets any shop entry supply what the shop shows: name, level, icon atlas and sprite, cost as text
 * and as an int with its currency type, stock and sold-out state, rarity, duration, frame choice
 * and sale details.
 */
using UnityEngine;

namespace CALNEVEL
{
    public interface IIAPShopItem
    {
        string GetIAPShopName();
        string GetIAPShopLevel();
        UIAtlas GetIAPShopUIAtlas();
        string GetIAPShopSpriteName();
        string GetIAPShopCostString();
        string GetIAPShopCurrencyIcon();
        void IAPShopInitialize();
        CurrencyType GetIAPShopCurrencyType();
        int GetIAPShopCost();
        string GetIAPShopQuantityLeft();
        string GetIAPShopStackAmount();
        bool IsIAPShopItemSoldOut();
        Rarity GetIAPShopRarity();
        string GetIAPShopCurrencyQuantity();
        string GetIAPItemDuration();
        bool ShowIAPShopItemFrame();
        SaleDef GetSaleDef();
        bool IsOnSale();
    }
}
