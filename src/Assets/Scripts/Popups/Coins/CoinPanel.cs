/*
 * Displays one in-app coin pack and starts its purchase. The pack index selects the reward and the
 * default price text from Main's tables. The same index is cast to the purchase SKU enum for both
 * the store price lookup and the purchase. The index must therefore line up with both the table
 * entries and the enum values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class CoinPanel
    {
        private Transform _transformCoins;
        private Text _textReward;
        private Text _textPrice;
        private int _reward;
        private int _packIndex;

        Button _buttonBuy;

        public CoinPanel(GameObject CoinPanel, int packIndex)
        {
            _textReward = CoinPanel.transform.Find("Text_Value").GetComponent<Text>();
            _textPrice = CoinPanel.transform.Find("Button_Buy/Text_Price").GetComponent<Text>();
            _buttonBuy = CoinPanel.transform.Find("Button_Buy").GetComponent<Button>();
            _transformCoins = CoinPanel.GetComponent<Transform>();
            _packIndex = packIndex;
            // Stores the reward read from Main at the pack index. An index beyond the table bounds
            // throws here, before any UI text is set.
            _reward = Main.purchasesRewardsFC[packIndex];

            _buttonBuy.onClick.AddListener(OnClickBuy);

            _textReward.text = Utilites.GetComaFormat(Main.purchasesRewardsFC[packIndex]);
            _textPrice.text = Main.purchasesDefaultPricesTexts[packIndex];

            // The default price text stays visible when debug mode is on or when the store lookup
            // throws. The exception is only logged.
            try
            {
                if (Main.UseDebug == false)
                    _textPrice.text = MM_Client.InAppPurchasesUnityManager.GetPrice((Enumerators.PurchaseSkuses)_packIndex);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.ToString());
            }
        }

        /// <summary>
        /// The purchase request sends the same index, cast to the SKU enum, that was used for the
        /// price.
        /// </summary>
        private void OnClickBuy()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            MM_Client.InAppPurchasesUnityManager.BuyProductID((Enumerators.PurchaseSkuses)_packIndex);
        }
    }
}
