/*
 * Builds the billing object, with its component and assigner, and two shop views: the shop with
 * balance, item parent, two buttons and message, and the fast-buy panel with its offer text and
 * three buttons, followed by its assigner.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    static partial void BuildShop()
    {
        GameObject billing = new GameObject("Unibill");
        billing.AddComponent<UnibillComponent>();
        billing.AddComponent<UnibillAssigner>();

        ShopView shop = new GameObject("Shop").AddComponent<ShopView>();
        shop.ThisUIObject = Child(shop.gameObject, "ShopUI");
        shop.balance = Child(shop.ThisUIObject, "Balance").AddComponent<Text>();
        shop.itemsParent = Child(shop.ThisUIObject, "Items").transform;
        AddButtons(shop, shop.ThisUIObject, "RestoreBtn", "BackBtn");
        // ShopMessage is a child of the shop's own object, not of ShopUI, so it lies outside the
        // shop's UI object.
        shop.message = Child(shop.gameObject, "ShopMessage").AddComponent<Text>();

        GameObject fastBuyObject = new GameObject("FastBuy");
        FastBuyView fastBuy = fastBuyObject.AddComponent<FastBuyView>();
        fastBuy.panel = Child(fastBuyObject, "FastBuyUI");
        fastBuy.offer = Child(fastBuy.panel, "Offer").AddComponent<Text>();
        // The fast-buy buttons are held as fields; FastBuyView gets no buttons list here.
        fastBuy.buyBtn = Child(fastBuy.panel, "BuyBtn").AddComponent<Button>();
        fastBuy.freeCoinsBtn = Child(fastBuy.panel, "GetFreeCoins").AddComponent<Button>();
        fastBuy.backBtn = Child(fastBuy.panel, "BackBtn").AddComponent<Button>();
        fastBuyObject.AddComponent<FastBuyAssigner>();
    }
}
