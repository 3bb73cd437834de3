/*
 * Shows a pop-up with two discounted coin-pack offers and lets the player buy one or dismiss it.
 * Init must run before any other member, because it sets every field. It fills the reward and
 * price texts from store prices, or from Main's default strings, works out a percent-off figure
 * for each offer, wires the buttons and leaves the page hidden. Show chooses which offer panel to
 * activate from the last purchase time and the session counter, then always activates the page.
 * Each offer button plays a sound, enables its click animation and defers its real action by 0.2 s
 * through TimerManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Text.RegularExpressions;

namespace CockFighter.Client
{
    public class AdditionalPurchasesPopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _page;
            private GameObject _panelOneTimeOffer;
            private GameObject _panelLimitedOffer;
            private Image _imageFade;
            private Button _buttonClose;
            private Button _buttonNoOneTimeOffer;
            private Button _buttonNoLimitedOffer;
            private Button _buttonBuyNowOneTimeOffer;
            private Button _buttonBuyNowLimitedOffer;

            private Text _textOneTimeOfferReward;
            private Text _textLimitedOfferReward;
            private Text _textOneTimeOfferOldPrice;
            private Text _textLimitedOfferOldPrice;
            private Text _textOneTimeOfferNewPrice;
            private Text _textLimitedOfferNewPrice;
            private Text _textOneTimeOfferPercents;
            private Text _textLimitedOfferPercents;
            private Text _textOneTimeOfferNewPriceOnButton;
            private Text _textLimitedOfferNewPriceOnButton;
            
            private RectsMoover _dotsMoover;
            private RectTransform[] _imagesDots = new RectTransform[3];
            /// <summary>
            /// Six canvas positions for the dots. Init passes them to RectsMoover together with the
            /// three dot transforms, and Update drives the movement.
            /// </summary>
            private Vector2[] _dotsMovesPoint = new Vector2[]{new Vector2(-646f,377), new Vector2(-600,421), new Vector2(644,422), new Vector2(645,-346), new Vector2(602,-391), new Vector2(-645,-390) };


            public AdditionalPurchasesPopUp()
            {
            }
    
            public void Init()
            {
                _canvas     = GameObject.Find("Canvas");
                _page       = Utilites.Find("AdditionalPurchasesPopUp", false);
                _imageFade  = _page.transform.Find("Image_Fade").GetComponent<Image>();

                // The EventTrigger is added at runtime, so a click on the fade image behind the
                // panels closes the page through Hide.
                var eventTrigger = _imageFade.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
                var pointerClickEventTrigger = new UnityEngine.EventSystems.EventTrigger.Entry() {eventID = EventTriggerType.PointerClick};
                pointerClickEventTrigger.callback.AddListener((eventData) => {
                    Hide();
                });
                eventTrigger.triggers.Add(pointerClickEventTrigger);

                _buttonClose = _page.transform.Find("Button_Close").GetComponent<Button>();
                _buttonNoOneTimeOffer = _page.transform.Find("Panel_OneTimeOffer/Button_No").GetComponent<Button>();
                _buttonNoLimitedOffer = _page.transform.Find("Panel_LimitedOffer/Button_No").GetComponent<Button>();
                _buttonBuyNowOneTimeOffer = _page.transform.Find("Panel_OneTimeOffer/Button_BuyNow").GetComponent<Button>();
                _buttonBuyNowLimitedOffer = _page.transform.Find("Panel_LimitedOffer/Button_BuyNow").GetComponent<Button>();

                _panelOneTimeOffer = _page.transform.Find("Panel_OneTimeOffer").gameObject;
                _panelLimitedOffer = _page.transform.Find("Panel_LimitedOffer").gameObject;

                _textOneTimeOfferReward = _page.transform.Find("Panel_OneTimeOffer/Coin/Text_Value").GetComponent<Text>();
                _textLimitedOfferReward = _page.transform.Find("Panel_LimitedOffer/Coin/Text_Value").GetComponent<Text>();
                _textOneTimeOfferOldPrice = _page.transform.Find("Panel_OneTimeOffer/Text_PricePrice").GetComponent<Text>();
                _textLimitedOfferOldPrice = _page.transform.Find("Panel_LimitedOffer/Text_PricePrice").GetComponent<Text>();
                _textOneTimeOfferNewPrice = _page.transform.Find("Panel_OneTimeOffer/Text_NowPrice").GetComponent<Text>();
                _textLimitedOfferNewPrice = _page.transform.Find("Panel_LimitedOffer/Text_NowPrice").GetComponent<Text>();
                _textOneTimeOfferPercents = _page.transform.Find("Panel_OneTimeOffer/Text_ScoreOff").GetComponent<Text>();
                _textLimitedOfferPercents = _page.transform.Find("Panel_LimitedOffer/Text_ScoreOff").GetComponent<Text>();
                _textOneTimeOfferNewPriceOnButton = _page.transform.Find("Panel_OneTimeOffer/Button_BuyNow/Text_Price").GetComponent<Text>();
                _textLimitedOfferNewPriceOnButton = _page.transform.Find("Panel_LimitedOffer/Button_BuyNow/Text_Price").GetComponent<Text>();
                // Reward amounts come from Main and are formatted with Utilites.GetComaFormat.
                // Only prices depend on the store.
                _textOneTimeOfferReward.text = Utilites.GetComaFormat(Main.oneTimeOfferReward);
                _textLimitedOfferReward.text = Utilites.GetComaFormat(Main.limitedOfferReward);

                // These defaults stay in use when Main.UseDebug is set. The old prices are entries
                // 1 and 3 of the default table, which take the same roles as COIN_PACK2 and
                // COIN_PACK4 in the store branch.
                string oneTimeOfferNewPrice = Main.oneTimeOfferRewardDefaultPriceText;
                string limitedOfferNewPrice = Main.limitedOfferRewardDefaultPriceText;
                string oneTimeOfferOldPrice = Main.purchasesDefaultPricesTexts[1];
                string limitedOfferOldPrice = Main.purchasesDefaultPricesTexts[3];
                int oneTimePercent = 0;
                int limitedPercent = 0;
                float oneTimeNewValue = 0;
                float oneTimeOldValue = 0;
                float limitedNewValue = 0;
                float limitedOldValue = 0;

                // Captures the first run of digits in a price string, with an optional sign and
                // decimal part. For example, "$4.99" yields "4.99".
                Regex regex = new Regex(@"([-+]?[0-9]*\.?[0-9]+)");

                Match mathc;
                try
                {
                    // In debug mode the store is never queried, and the default strings above go
                    // straight to the texts and the parser.
                    if (!Main.UseDebug)
                    {
                        oneTimeOfferNewPrice = MM_Client.InAppPurchasesUnityManager.GetPrice(Enumerators.PurchaseSkuses.COIN_PACK7);
                        limitedOfferNewPrice = MM_Client.InAppPurchasesUnityManager.GetPrice(Enumerators.PurchaseSkuses.COIN_PACK8);
                        oneTimeOfferOldPrice = MM_Client.InAppPurchasesUnityManager.GetPrice(Enumerators.PurchaseSkuses.COIN_PACK2);
                        limitedOfferOldPrice = MM_Client.InAppPurchasesUnityManager.GetPrice(Enumerators.PurchaseSkuses.COIN_PACK4);
                    }


                    _textOneTimeOfferOldPrice.text = oneTimeOfferOldPrice;
                    _textLimitedOfferOldPrice.text = limitedOfferOldPrice;
                    _textOneTimeOfferNewPrice.text = oneTimeOfferNewPrice;
                    _textLimitedOfferNewPrice.text = limitedOfferNewPrice;

                    // When no number is found, the value stays 0 and feeds the percent calculation
                    // below as 0.
                    mathc = regex.Match(oneTimeOfferNewPrice);
                    if (mathc.Success)
                    {
                        // Convert.ToSingle parses with the current culture. Any exception in this
                        // block, from the store lookup or the parse, jumps to the catch.
                        oneTimeNewValue = System.Convert.ToSingle(mathc.Groups[1].Value);
                    }

                    mathc = regex.Match(oneTimeOfferOldPrice);
                    if (mathc.Success)
                    {

                        oneTimeOldValue = System.Convert.ToSingle(mathc.Groups[1].Value);
                    }

                    mathc = regex.Match(limitedOfferNewPrice);
                    if (mathc.Success)
                    {

                        limitedNewValue = System.Convert.ToSingle(mathc.Groups[1].Value);
                    }

                    mathc = regex.Match(limitedOfferOldPrice);
                    if (mathc.Success)
                    {

                        limitedOldValue = System.Convert.ToSingle(mathc.Groups[1].Value);
                    }
                }
                catch (Exception e)
                {
                    // Logs the exception and repeats the same assignments and parsing with Main's
                    // defaults. Texts already written from the store are overwritten. This block
                    // has no guard of its own, so an exception here leaves Init.
                    MM_Client.DebugManager.Log(e.ToString());
                    oneTimeOfferNewPrice = Main.oneTimeOfferRewardDefaultPriceText;
                    limitedOfferNewPrice = Main.limitedOfferRewardDefaultPriceText;
                    oneTimeOfferOldPrice = Main.purchasesDefaultPricesTexts[1];
                    limitedOfferOldPrice = Main.purchasesDefaultPricesTexts[3];

                     _textOneTimeOfferOldPrice.text = oneTimeOfferOldPrice;
                    _textLimitedOfferOldPrice.text = limitedOfferOldPrice;
                    _textOneTimeOfferNewPrice.text = oneTimeOfferNewPrice;
                    _textLimitedOfferNewPrice.text = limitedOfferNewPrice;

                    mathc = regex.Match(oneTimeOfferNewPrice);
                    if (mathc.Success)
                    {
                        oneTimeNewValue = System.Convert.ToSingle(mathc.Groups[1].Value);
                    }

                    mathc = regex.Match(oneTimeOfferOldPrice);
                    if (mathc.Success)
                    {

                        oneTimeOldValue = System.Convert.ToSingle(mathc.Groups[1].Value);
                    }

                    mathc = regex.Match(limitedOfferNewPrice);
                    if (mathc.Success)
                    {

                        limitedNewValue = System.Convert.ToSingle(mathc.Groups[1].Value);
                    }

                    mathc = regex.Match(limitedOfferOldPrice);
                    if (mathc.Success)
                    {

                        limitedOldValue = System.Convert.ToSingle(mathc.Groups[1].Value);
                    }
                }

                // Percent off is 100 minus the rounded ratio of new price to old price. For
                // example, new 4.99 and old 9.99 give 499 / 9.99 ≈ 49.95, which rounds to 50, so
                // "50% OFF!". An old value of 0 makes the division non-finite.
                oneTimePercent = 100 - Mathf.RoundToInt(oneTimeNewValue * 100 / oneTimeOldValue);
                limitedPercent = 100 - Mathf.RoundToInt(limitedNewValue * 100 / limitedOldValue);

                _textOneTimeOfferPercents.text = oneTimePercent + "% OFF!";
                _textLimitedOfferPercents.text = limitedPercent + "% OFF!";
                
                // The buy buttons show the same new-price string as the panel text, so after the
                // catch they also show the defaults.
                _textOneTimeOfferNewPriceOnButton.text = oneTimeOfferNewPrice;
                _textLimitedOfferNewPriceOnButton.text = limitedOfferNewPrice;


                // Click animations start disabled. Each click handler enables only its own
                // button's animation before scheduling the deferred action.
                _buttonNoOneTimeOffer.GetComponent<ButtonClickAnim>().enabled = false;
                _buttonNoLimitedOffer.GetComponent<ButtonClickAnim>().enabled = false;
                _buttonBuyNowOneTimeOffer.GetComponent<ButtonClickAnim>().enabled = false;
                _buttonBuyNowLimitedOffer.GetComponent<ButtonClickAnim>().enabled = false;

                _buttonClose.onClick.AddListener(OnClickButtonClose);
                _buttonNoOneTimeOffer.onClick.AddListener(OnClickButtonNoOneTimeOffer);
                _buttonNoLimitedOffer.onClick.AddListener(OnClickButtonNoLimitedOffer);
                _buttonBuyNowOneTimeOffer.onClick.AddListener(OnClickButtonBuyNowOneTimeOffer);
                _buttonBuyNowLimitedOffer.onClick.AddListener(OnClickButtonBuyNowLimitedOffer);

                // The dot names must match the scene hierarchy exactly, because Transform.Find
                // returns null otherwise and GetComponent would then throw.
                _imagesDots[0] = _page.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
                _imagesDots[1] = _page.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
                _imagesDots[2] = _page.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
                _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

                // Hide also plays the cancel sound, so Init plays it once when it runs.
                Hide(); 
            }
    
            public void Update()
            {
                // Dots move only while the page is active in the hierarchy, so a hidden page costs
                // no animation work.
                if (_page.activeInHierarchy)
                {
                    _dotsMoover.MoveRectsBetweenPoints();
                }
            }
    
            public void Show()
            {
                // default(DateTime) means no purchase has been recorded. In that case the one-time
                // offer shows only on sessions that are a multiple of
                // SessionsOpenOneTimeOfferPopUp. For example, with divisor 3, sessions 3 and 6
                // qualify and 7 does not. A divisor of 0 throws DivideByZeroException.
                if (MM_Client.PlayerManager.LastPurchasedTime == default(DateTime))  
                {
                    if (MM_Client.PlayerManager.GetPlayerData.SessionsCounter % Main.SessionsOpenOneTimeOfferPopUp == 0)
                    {
                        // The flag is set only when a panel is chosen. Show never sets it back to
                        // false.
                        MM_Client.PlayerManager.isShowAdditionalPurchases = true;
                        _panelOneTimeOffer.SetActive(true);
                        _panelLimitedOffer.SetActive(false);
                    }
                }
                else if (MM_Client.TimerManager.ServerTime - MM_Client.PlayerManager.LastPurchasedTime >= new TimeSpan(14, 0, 0, 0, 0) && MM_Client.PlayerManager.GetPlayerData.SessionsCounter % Main.SessionsOpenLimitedOfferPopUp == 0)
                {
                    MM_Client.PlayerManager.isShowAdditionalPurchases = true;

                    _panelOneTimeOffer.SetActive(false);
                    _panelLimitedOffer.SetActive(true);
                }

                // This repeats the limited-offer choice without the 14-day test. With a recorded
                // purchase, the session multiple alone selects the limited panel.
                if (MM_Client.PlayerManager.LastPurchasedTime != default(DateTime) && MM_Client.PlayerManager.GetPlayerData.SessionsCounter % Main.SessionsOpenLimitedOfferPopUp == 0)
                {
                    MM_Client.PlayerManager.isShowAdditionalPurchases = true;
                    _panelOneTimeOffer.SetActive(false);
                    _panelLimitedOffer.SetActive(true);
                }

                // The page activates even when no branch matched. The panels then keep whatever
                // active states they had before.
                _page.SetActive(true);           
            }

            /// <summary>
            /// Hides the page and plays the cancel sound. Init, the fade-image click and both No
            /// continuations reach it.
            /// </summary>
            public void Hide()
            {
                _page.SetActive(false);
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            }
    
            public void Dispose()
            {
            }

               /// <summary>
               /// Hides at once, without the click animation and 0.2 s delay that the offer buttons
               /// use.
               /// </summary>
               public void OnClickButtonClose()
            {
                Hide();
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            }

            /// <summary>
            /// The 0.2 s timer gives the enabled click animation time to run before
            /// OnClickButtonNoOneTimeOfferCont hides the page.
            /// </summary>
            public void OnClickButtonNoOneTimeOffer()
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

                _buttonNoOneTimeOffer.GetComponent<ButtonClickAnim>().enabled = true;
                MM_Client.TimerManager.AddTimer(OnClickButtonNoOneTimeOfferCont, null, 0.2f);
            }

            public void OnClickButtonNoLimitedOffer()
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

                _buttonNoLimitedOffer.GetComponent<ButtonClickAnim>().enabled = true;
                MM_Client.TimerManager.AddTimer(OnClickButtonNoLimitedOfferCont, null, 0.2f);
            }

            public void OnClickButtonBuyNowOneTimeOffer()
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

                _buttonBuyNowOneTimeOffer.GetComponent<ButtonClickAnim>().enabled = true;
                MM_Client.TimerManager.AddTimer(OnClickButtonBuyNowOneTimeOfferCont, null, 0.2f);
            }

            public void OnClickButtonBuyNowLimitedOffer()
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

                _buttonBuyNowLimitedOffer.GetComponent<ButtonClickAnim>().enabled = true;
                MM_Client.TimerManager.AddTimer(OnClickButtonBuyNowLimitedOfferCont, null, 0.2f);
            }

            /// <summary>
            /// The timer passes null for param, and the continuations ignore it.
            /// </summary>
            private void OnClickButtonNoOneTimeOfferCont(object[] param)
            {
                Hide();
            }

            private void OnClickButtonNoLimitedOfferCont(object[] param)
            {
                Hide();
            }

            /// <summary>
            /// Starts the purchase of COIN_PACK7, the same SKU whose price the one-time panel
            /// shows. The page stays open.
            /// </summary>
            private void OnClickButtonBuyNowOneTimeOfferCont(object[] param)
            {
                MM_Client.InAppPurchasesUnityManager.BuyProductID(Enumerators.PurchaseSkuses.COIN_PACK7);
            }

            /// <summary>
            /// Starts the purchase of COIN_PACK8, matching the limited panel's new price. The page
            /// stays open.
            /// </summary>
            private void OnClickButtonBuyNowLimitedOfferCont(object[] param)
            {
                MM_Client.InAppPurchasesUnityManager.BuyProductID(Enumerators.PurchaseSkuses.COIN_PACK8);
            }
    }
}
