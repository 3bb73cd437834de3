/*
 * Runs a popup that shows the player's owned sponsor cards on the right and the current bird's
 * sponsor slots on the left, so a card can be picked and equipped into the bird or removed back
 * into stock. Init binds to the scene objects and subscribes to static events raised by the card
 * and slot wrappers, the player manager and the removal confirmation popup; Dispose removes those
 * subscriptions. A card click caches its Sponsor, and a later click on a free slot equips it,
 * lowering the owned count and reporting the change through PlayerManager. Deleting takes two
 * steps: a slot's delete click stores the sponsor and opens a confirmation popup, whose confirm
 * event returns the card to stock. After each change UpdateSponsorsData redraws both panels, the
 * income totals and the two particle markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class SponsorCardsPopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _selectedCardParticle;
        private GameObject _selectedCardParticleLeft;
        private GameObject _page;

        private Button _buttonHomeIcon;
        private Button _buttonTop;
        private Button _buttonBottom;

        private Text _textWScore;
        private Text _textLScore;

        private Sprite _redGem;
        private Sprite _yellowGem;
        private Sprite _greenGem;
        private Sprite _purpurGem;
        private Sprite _blueGem;

        /// <summary>
        /// Sponsor picked on the right panel and waiting for a click on a free left slot; null
        /// means nothing is selected.
        /// </summary>
        private Sponsor _cacheSponsorCard;
        /// <summary>
        /// Sponsor waiting for the removal popup to confirm; DeleteSponsor ignores a confirmation
        /// while this is null.
        /// </summary>
        private Sponsor _sponsorForDeleting;
        private SponsorsPanel _cacheSponsorPanel;
        private RectsMoover _dotsMoover;

        /// <summary>
        /// Ten left-panel slots for the bird's sponsors; the first five also supply the gem sprites
        /// in Init.
        /// </summary>
        private SponsorsPanel[] Sponsor = new SponsorsPanel[10];
        /// <summary>
        /// Ten right-panel card slots; only the first five are filled by
        /// SetOwnedSponsorsToRightPanel.
        /// </summary>
        private SponsorCards[] SponsorCard = new SponsorCards[10];
        private RectTransform[] _imagesDots = new RectTransform[3];

        /// <summary>
        /// Wraps one right-panel card GameObject, finding its texts and gem button by fixed child
        /// names, and forwards gem clicks through a static event.
        /// </summary>
        public class SponsorCards
        {
            public GameObject buttonObject;
            private Sprite _redGem;
            private Sprite _yellowGem;
            private Sprite _greenGem;
            private Sprite _purpurGem;
            private Sprite _blueGem;
            private Text _text_ScoreSponsor;
            private Text _text_WScore;
            private Text _text_LScore;
            private Button _buttonCrystalOn;
            private Image _sponsorCardSprite;
            private Sponsor _addedSponsor;

            /// <summary>
            /// Static, so one subscriber receives clicks from every card and identifies the slot
            /// from the instance passed in.
            /// </summary>
            public static event Action<SponsorCards> OnGemButtonClickedEvent;

            public SponsorCards(GameObject SponsorCard)
            {
                buttonObject = SponsorCard;
                _text_ScoreSponsor = SponsorCard.transform.Find("Text_ScoreCrystal").GetComponent<Text>();
                _text_WScore = SponsorCard.transform.Find("Text_WScore").GetComponent<Text>();
                _text_LScore = SponsorCard.transform.Find("Text_LScore").GetComponent<Text>();
                _buttonCrystalOn = SponsorCard.transform.Find("Button_CrystalOn").GetComponent<Button>();
                _sponsorCardSprite = _buttonCrystalOn.GetComponent<Image>();

                _buttonCrystalOn.onClick.AddListener(OnClickCrystalOn);
            }

            private void OnClickCrystalOn()
            {
                if (OnGemButtonClickedEvent != null)
                {
                    OnGemButtonClickedEvent(this);
                }
            }

            /// <summary>
            /// A sponsor with count 0 hides its card. Values of 1000 or more are divided as floats,
            /// so a winValue of 1500 shows "1.5K" and 2000 shows "2K".
            /// </summary>
            public void SetSponsorGemData(Sponsor sponsorData, Sprite targetColor)
            {
                if (sponsorData.count == 0)
                {
                    buttonObject.SetActive(false);
                }
                else
                {
                    buttonObject.SetActive(true);
                }

                this._addedSponsor = sponsorData;

                _text_ScoreSponsor.text = sponsorData.count.ToString();
                _text_WScore.text = sponsorData.winValue >= 1000 ? (sponsorData.winValue / 1000f).ToString() + "K" : sponsorData.winValue.ToString();
                _text_LScore.text = sponsorData.loseValue >= 1000 ? (sponsorData.loseValue / 1000f).ToString() + "K" : sponsorData.loseValue.ToString();
                _sponsorCardSprite.sprite = targetColor;
            }

            public void TurnOffSponsor()
            {
                buttonObject.SetActive(false);
            }

            /// <summary>
            /// Stays null until SetSponsorGemData has been called on this card.
            /// </summary>
            public Sponsor GetSponsor()
            {
                return _addedSponsor;
            }
        }

        public SponsorCardsPopUp() : base()
        {
        }

        /// <summary>
        /// Path points for the three blue dot rects; RectsMoover moves the dots between them while
        /// the page is visible.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[] { new Vector2(-238, 388), new Vector2(-170, 456), new Vector2(238, 456), new Vector2(238, -434), new Vector2(177, -500), new Vector2(-238, -500) };
        /// <summary>
        /// Index into SponsorCard of the card the right particle marker sits on.
        /// </summary>
        private int _indexOfSelectedItem;
        /// <summary>
        /// Left slot that SetCurrentValueOfAvaliableSponsors marked as the free equip place; it
        /// stays 0 when no unlocked slot is free.
        /// </summary>
        private int _indexOfEmptyPlace;

        /// <summary>
        /// Must run before Show, Update or any handler, since each one uses the objects found here.
        /// Card and slot objects are looked up by numbered names 1 to 10 and stored at index i - 1.
        /// </summary>
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("SponsorCardsPopUp", false);

            _indexOfSelectedItem = 0;

            for (var i = 1; i < 11; i++)
            {
                SponsorCard[i - 1] = new SponsorCards(_page.transform.Find("Panel_Right/Panel_SponsorCards/ScrollRect_SponsorCards/GridLayoutGrour_SponsorCards/Panel_SponsorCard" + i).gameObject);
            }
            for (var i = 1; i < 11; i++)
            {
                Sponsor[i - 1] = new SponsorsPanel(_page.transform.Find("Panel_Sponsors/Panel_Sponsor" + i).gameObject);
            }

            // Gem sprites come from the first five left slots in this order, so GemTypeConverter
            // depends on that scene setup.
            _redGem = Sponsor[0].GetSprite();
            _yellowGem = Sponsor[1].GetSprite();
            _greenGem = Sponsor[2].GetSprite();
            _blueGem = Sponsor[3].GetSprite();
            _purpurGem = Sponsor[4].GetSprite();

            _buttonHomeIcon = _page.transform.Find("Panel_Right/Button_HomeIcon").GetComponent<Button>();
            _buttonTop = _page.transform.Find("Panel_Right/Button_Top").GetComponent<Button>();
            _buttonBottom = _page.transform.Find("Panel_Right/Button_Bottom").GetComponent<Button>();

            _selectedCardParticle = _page.transform.Find("Panel_Right/Particle_SponsorshipCard").gameObject;
            _selectedCardParticleLeft = _page.transform.Find("Panel_Right/Particle_SponsorshipCardLeft").gameObject;

            // Zeroing the local position here, combined with SetParent(..., false) in
            // DrawCardsParticles, puts each marker at the pivot of whichever object it is attached
            // to.
            _selectedCardParticle.transform.localPosition = Vector2.zero;
            _selectedCardParticleLeft.transform.localPosition = Vector2.zero;

            _selectedCardParticle.SetActive(false);
            _selectedCardParticleLeft.SetActive(false);

            _textWScore = _page.transform.Find("Panel_TotalIncome/Text_WScore").GetComponent<Text>();
            _textLScore = _page.transform.Find("Panel_TotalIncome/Text_LScore").GetComponent<Text>();

            _buttonHomeIcon.onClick.AddListener(OnClickHomeIcon);
            _buttonTop.onClick.AddListener(OnClickTop);
            _buttonBottom.onClick.AddListener(OnClickBottom);
            _imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // These subscriptions keep this instance reachable from static events until Dispose
            // removes them.
            MM_Client.PlayerManager.ChangeCurrentBirdEvent += OnChangeBirdEventHandler;
            SponsorCards.OnGemButtonClickedEvent += OnGemButtonClickedEventHandler;
            SponsorsPanel.OnSponsorPanelClickEvent += OnSponsorPanelFreeSpaceClickEventHandler;
            SponsorsPanel.OnDeleteSponsorPanelClickEvent += OnDeleteSponsorPanelClickEventHandler;
            RemoveSponsorPopUp.onConfirmSponsorDeleting += DeleteSponsor;
            MM_Client.PlayerManager.SponsorCardSettedEvent += UpdateView;
            Hide();
        }

        /// <summary>
        /// Order matters: SetCurrentValueOfAvaliableSponsors sets _indexOfEmptyPlace, and
        /// DrawCardsParticles then uses it to place the left marker. Clearing the cache first drops
        /// any pending selection.
        /// </summary>
        private void UpdateSponsorsData()
        {
            _cacheSponsorCard = null;
            SetOwnedSponsorsToRightPanel();
            RecountTotalIncome();
            SetCurrentValueOfAvaliableSponsors();
            DrawCardsParticles(_indexOfSelectedItem, _indexOfEmptyPlace > 0 ? _indexOfEmptyPlace : 0);
        }

        /// <summary>
        /// Sums loseValue and winValue over the current bird's sponsors; a null list shows 0.
        /// Integer division truncates, so a total of 1500 shows "1K".
        /// </summary>
        private void RecountTotalIncome()
        {
            var currentBirdSponsorCards = MM_Client.PlayerManager.GetCurrentBird.sponosrs;
            var parameterL = 0;
            var parameterW = 0;
            if (currentBirdSponsorCards != null)
            {
                foreach (var card in currentBirdSponsorCards)
                {
                    parameterL += card.loseValue;
                    parameterW += card.winValue;
                }
            }

            _textWScore.text = parameterW >= 1000 ? (parameterW / 1000).ToString() + "K" : parameterW.ToString();
            _textLScore.text = parameterL >= 1000 ? (parameterL / 1000).ToString() + "K" : parameterL.ToString();
        }

        /// <summary>
        /// A slot is unlocked when its index is below sponsoresSteps[birdLevel - 1], which requires
        /// birdLevel of at least 1 and a non-null sponsor list. Only the first unlocked slot past
        /// the filled ones becomes the equip place; other empty slots are switched off. For
        /// example, with a step value of 4 and 2 sponsors, slots 0–1 get gem sprites, slot 2 is the
        /// equip place, and slots 3–9 are switched off.
        /// </summary>
        private void SetCurrentValueOfAvaliableSponsors()
        {
            var currentBirdData = MM_Client.PlayerManager.GetCurrentBird;
            var isAlreadySetRedirect = 0;
            _indexOfEmptyPlace = 0;

            for (var i = 0; i < Sponsor.Length; i++)
            {
                if (i < currentBirdData.sponsoresSteps[currentBirdData.birdLevel - 1])
                {
                    if (i >= currentBirdData.sponosrs.Count)
                    {
                        if (isAlreadySetRedirect == 0)
                        {
                            Sponsor[i].SetEquioSponsor();
                            _indexOfEmptyPlace = i;
                            isAlreadySetRedirect++;
                        }
                        else
                        {
                            Sponsor[i].SwitchOffAll();
                        }
                    }
                }
                else
                {
                    Sponsor[i].SwitchOffAll();
                }
            }

            // Filled slots are drawn after the loop above, which leaves them untouched, so each
            // one gets its gem sprite and sponsor data here.
            for (var i = 0; i < currentBirdData.sponosrs.Count; i++)
            {
                Sponsor[i].SetSprite(GemTypeConverter(currentBirdData.sponosrs[i].type), currentBirdData.sponosrs[i]);
            }
        }

        /// <summary>
        /// Reads owned cards from DataManager and fills right-panel slots 0 to 4; slots beyond the
        /// list are hidden, and owned cards past the fifth are not shown.
        /// </summary>
        public void SetOwnedSponsorsToRightPanel()
        {
            var ownedSponsorCards = MM_Client.DataManager.GetData.sponsorsCards;

            for (var i = 0; i < 5; i++)
            {
                if (i < ownedSponsorCards.Count)
                {
                    SponsorCard[i].SetSponsorGemData(ownedSponsorCards[i], GemTypeConverter(ownedSponsorCards[i].type));
                }
                else
                {
                    SponsorCard[i].TurnOffSponsor();
                }
            }
        }

        /// <summary>
        /// Has to be called every frame by the owner; the dots only move while the page is active
        /// in the hierarchy.
        /// </summary>
        public void Update()
        {
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        /// <summary>
        /// After refreshing, this simulates a click on the first card, so that card becomes the
        /// selection and both markers show.
        /// </summary>
        public void Show()
        {
            _page.SetActive(true);
            MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.fight_programming, true);
            UpdateSponsorsData();
            OnGemButtonClickedEventHandler(SponsorCard[0]);
        }

        private void UpdateView(object newData = null)
        {
            UpdateSponsorsData();
        }

        /// <summary>
        /// Clearing the selection means a reopened popup does not equip a card picked in an earlier
        /// session.
        /// </summary>
        public void Hide()
        {
            _selectedCardParticle.SetActive(false);
            _selectedCardParticleLeft.SetActive(false);
            _cacheSponsorCard = null;
            _page.SetActive(false);
        }

        /// <summary>
        /// Maps rarity to the gem sprite collected in Init; any type not listed falls back to the
        /// red gem.
        /// </summary>
        private Sprite GemTypeConverter(Enumerators.SponsorType type)
        {
            switch (type)
            {
                case Enumerators.SponsorType.Common:
                    return _redGem;
                case Enumerators.SponsorType.SemiRare:
                    return _yellowGem;
                case Enumerators.SponsorType.Rare:
                    return _greenGem;
                case Enumerators.SponsorType.SuperRare:
                    return _blueGem;
                case Enumerators.SponsorType.UltraRare:
                    return _purpurGem;
            }

            return _redGem;
        }



        // -- GUI --
        private void OnClickHomeIcon()
        {
            // Closes this popup and opens the workshop in its place.
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_SPONSOR_CARDS);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_WORKSHOP);

            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false);
        }

        /// <summary>
        /// The top and bottom buttons only play a navigation sound.
        /// </summary>
        private void OnClickTop()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false);
        }

        private void OnClickBottom()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false);
        }

        /// <summary>
        /// The slot's index comes from its position in SponsorCard, and the left marker stays on
        /// the current free place.
        /// </summary>
        private void OnGemButtonClickedEventHandler(SponsorCards sponsorCardSlot)
        {
            _cacheSponsorCard = sponsorCardSlot.GetSponsor();
            _indexOfSelectedItem = Array.IndexOf(SponsorCard, sponsorCardSlot);

            DrawCardsParticles(_indexOfSelectedItem, _indexOfEmptyPlace);
        }
        /// <summary>
        /// The guard skips drawing when an index is past the end of its array. Reparenting moves
        /// the particle objects, so only one pair of markers exists at any time.
        /// </summary>
        private void DrawCardsParticles(int indexOfSelectedItem, int indexOfEmptyPlace)
        {
            if (indexOfSelectedItem >= SponsorCard.Length || indexOfEmptyPlace >= Sponsor.Length)
            {
                return; 
            }
            _selectedCardParticle.transform.SetParent(SponsorCard[indexOfSelectedItem].buttonObject.transform, false);
            _selectedCardParticleLeft.transform.SetParent(Sponsor[indexOfEmptyPlace].image_EquipSponor.transform, false);

            _selectedCardParticle.SetActive(true);
            _selectedCardParticleLeft.SetActive(true);
        }

        /// <summary>
        /// A bird reserved for a tournament cannot be changed. Otherwise a pending selection is
        /// equipped and the view redrawn, and the selection is cleared either way, so each equip
        /// needs a fresh card click.
        /// </summary>
        private void OnSponsorPanelFreeSpaceClickEventHandler(SponsorsPanel clickedPanel)
        {
            if (MM_Client.PlayerManager.GetCurrentBird.isReserved == Enumerators.Reserved.IN_A_TOURNAMENT)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_IS_RESERVED);
                return;
            }
            else
            {
                if (_cacheSponsorCard != null)
                {
                    SetSponsorCard();
                    UpdateSponsorsData();
                }
                _cacheSponsorCard = null;
            }
        }

        /// <summary>
        /// The capacity check refuses when the unlocked slot count is below the current count plus
        /// one. For example, a step value of 3 with 3 sponsors gives 3 &lt; 4, so only the cancel
        /// sound plays.
        /// </summary>
        private void SetSponsorCard()
        {
            var currentBirdData = MM_Client.PlayerManager.GetCurrentBird.sponosrs;
            var playerData = MM_Client.PlayerManager.GetCurrentBird;
            var currentSponsorCards = MM_Client.PlayerManager.GetPlayerData.sponsorsCards;

            if (playerData.sponsoresSteps[playerData.birdLevel - 1] < currentBirdData.Count + 1)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false);
                return;
            }

            // The selected sponsor must still be in the player's list, matched with ==. If it is
            // gone, the selection is dropped and nothing changes.
            var cachedGameCard = currentSponsorCards.FirstOrDefault(x => x == _cacheSponsorCard);
            if (cachedGameCard == null)
            {
                _cacheSponsorCard = null;
                return;
            }
            // A count of 1 removes the entry from the owned list, and a larger count is
            // decremented; the same Sponsor object is then sent to the bird.
            if (cachedGameCard.count - 1 <= 0)
            {
                currentSponsorCards.Remove(_cacheSponsorCard);
            }
            else
            {
                currentSponsorCards.FirstOrDefault(x => x == _cacheSponsorCard).count--;
            }

            // Sends the equip as a bird stat change, then pushes the updated owned list back to
            // PlayerManager.
            var list = new List<StatsBirdData>();
            list.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_SPONSOR_CARDS_ADD, _cacheSponsorCard));
            MM_Client.PlayerManager.ChangeBirdData(playerData.birdType, list);
            MM_Client.PlayerManager.ChangeSposorsList(MM_Client.PlayerManager.GetPlayerData.sponsorsCards);

            _cacheSponsorCard = null;
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Sponsor_card_equip, false);
        }

        public void OnChangeBirdEventHandler(object newData)
        {
            UpdateSponsorsData();
        }

        /// <summary>
        /// Only stores the target and opens the confirmation popup. DeleteSponsor does the work
        /// once RemoveSponsorPopUp raises onConfirmSponsorDeleting.
        /// </summary>
        public void OnDeleteSponsorPanelClickEventHandler(Sponsor sponsorToRemove)
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false);

            if (MM_Client.PlayerManager.GetCurrentBird.isReserved == Enumerators.Reserved.IN_A_TOURNAMENT)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_IS_RESERVED);
                return;
            }

            _sponsorForDeleting = sponsorToRemove;
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_REMOVE_SPONSOR_CARD);
        }

        /// <summary>
        /// The sponsor's position in the bird's list is read before anything changes, because the
        /// remove request identifies the sponsor by that index rather than by the object.
        /// </summary>
        private void DeleteSponsor()
        {
            if (_sponsorForDeleting == null)
            {
                return;
            }

            var currentPlayerSponsors = MM_Client.PlayerManager.GetCurrentBird.sponosrs;
            var indexOfBird = currentPlayerSponsors.IndexOf(_sponsorForDeleting);
            // Returning the card adds 1 to an owned entry of the same type, or adds the removed
            // Sponsor object itself when the player has none of that type.
            var ownedSponosr = MM_Client.PlayerManager.GetPlayerData.sponsorsCards.FirstOrDefault(x => x.type == _sponsorForDeleting.type);

            if (ownedSponosr != null)
            {
                ownedSponosr.count++;
            }
            else
            {
                MM_Client.PlayerManager.GetPlayerData.sponsorsCards.Add(_sponsorForDeleting);
            }
            var list = new List<StatsBirdData>();
            list.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_SPONSOR_CARDS_REMOVE, (long)indexOfBird));
            MM_Client.PlayerManager.ChangeBirdData(MM_Client.PlayerManager.GetCurrentBird.birdType, list);

            // Cleared before the refresh, so a repeated confirmation hits the null guard.
            _sponsorForDeleting = null;

            MM_Client.PlayerManager.ChangeSposorsList(MM_Client.PlayerManager.GetPlayerData.sponsorsCards);
            UpdateSponsorsData();
        }

        /// <summary>
        /// Unsubscribes every handler added in Init and disposes each left slot wrapper.
        /// </summary>
        public void Dispose()
        {
            SponsorCards.OnGemButtonClickedEvent -= OnGemButtonClickedEventHandler;
            SponsorsPanel.OnSponsorPanelClickEvent -= OnSponsorPanelFreeSpaceClickEventHandler;
            for (var i = 0; i < Sponsor.Length; i++)
            {
                Sponsor[i].Dispose();
            }
            MM_Client.PlayerManager.ChangeCurrentBirdEvent -= OnChangeBirdEventHandler;
            SponsorsPanel.OnDeleteSponsorPanelClickEvent -= OnDeleteSponsorPanelClickEventHandler;
            RemoveSponsorPopUp.onConfirmSponsorDeleting -= DeleteSponsor;
            MM_Client.PlayerManager.SponsorCardSettedEvent -= UpdateView;
        }
    }
}
