/*
 * Builds one entry of a skin list by instantiating a prefab under a parent and filling in its
 * sprite, name and FC price. The skin's type picks which sub-panel shows: a select button for an
 * opened skin, a win-to-unlock panel, or an FC purchase button. Selecting applies the skin to the
 * current bird through the player manager. Buying deducts FC, reveals the select button and opens
 * the player's skin whose name matches this entry's label.
 */
using UnityEngine;
using UnityEngine.UI;
using CockFighter.Client;

namespace CockFighter.Client
{
    public class SkinPanel
    {
        private GameObject _panelSelect;
        private GameObject _panelSkin;
        private GameObject _panelFc;
        private GameObject _imageLock;

        private Text _text_NameSkin;
        private Text _text_FcScore;
        private Image _imageColonyWestworeIcon;
        private Image _imageSkins;

        private Button _buttonSelect;
        private Button _buttonFcUnlock;

        private Enumerators.SkinType _type;

        /// <summary>
        /// i is the entry's position and is passed on to selection; price is captured by the unlock
        /// listener.
        /// </summary>
        public SkinPanel(GameObject prefab, Transform parent, Sprite sprite, string name, Enumerators.SkinType type, int price, int i)
        {
            GameObject go = Object.Instantiate(prefab, parent);
            _panelSelect = go.transform.Find("Panel_Select").gameObject;
            _panelSkin = go.transform.Find("Panel_Skin").gameObject;
            _panelFc = go.transform.Find("Panel_Fc").gameObject;
            _imageLock = go.transform.Find("Image_Lock").gameObject;
            _text_NameSkin = go.transform.Find("Text_NameSkin").GetComponent<Text>();
            _text_FcScore = go.transform.Find("Panel_Fc/Button_FcUnlock/Text_FcScore").GetComponent<Text>();
            _imageColonyWestworeIcon = go.transform.Find("Panel_Skin/Image_ColonyWestworeIcon").GetComponent<Image>();
            _imageSkins = go.transform.Find("Image_Skins").GetComponent<Image>();
            _buttonSelect = go.transform.Find("Panel_Select/Button_Select").GetComponent<Button>();
            _buttonFcUnlock = go.transform.Find("Panel_Fc/Button_FcUnlock").GetComponent<Button>();

            _imageSkins.sprite = sprite;
            _text_NameSkin.text = name;
            // The price is shown through the comma formatter.
            _text_FcScore.text = Utilites.GetComaFormat(price);
            // Only OPENED hides the lock image; the other types leave it as the prefab has it. A
            // type not listed leaves every sub-panel as in the prefab.
            switch (type)
            {
                case Enumerators.SkinType.OPENED:
                    _imageLock.SetActive(false);
                    _panelSelect.SetActive(true);
                    _panelSkin.SetActive(false);
                    _panelFc.SetActive(false);
                    break;
                case Enumerators.SkinType.WINTOUNLOCK:
                    _panelSelect.SetActive(false);
                    _panelSkin.SetActive(true);
                    _panelFc.SetActive(false);
                    break;
                case Enumerators.SkinType.BUY:
                    _panelSelect.SetActive(false);
                    _panelSkin.SetActive(false);
                    _panelFc.SetActive(true);

                    break;
                default:
                    break;
            }
			_buttonSelect.onClick.AddListener(() => { OnClickSelect(i); });
            _buttonFcUnlock.onClick.AddListener(() => { OnClickFcUnlock(price); });
        }

        /// <summary>
        /// Positions from 3 upward shift by one, so position 3 applies skin type 4 and skin type 3
        /// is never sent from here.
        /// </summary>
        private void OnClickSelect(int i){
            if (i >= 3) {
                i++;
            }

            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            // Changes are sent only when the bird's skin differs. Three changes are applied:
            // primary colour set to opaque white, secondary to fully transparent black, and the
            // new skin type.
            if (MM_Client.PlayerManager.GetCurrentBird.skinType != i) { 
                System.Collections.Generic.List<StatsBirdData> birdDataList = new System.Collections.Generic.List<StatsBirdData>();
                birdDataList.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_PRIMARY, new Color32(255, 255, 255, 255)));
                birdDataList.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_SECONDARY, new Color32(0, 0, 0, 0)));
                birdDataList.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_SKINTYPE, (long)i));
                MM_Client.PlayerManager.ChangeBirdData(MM_Client.PlayerManager.GetCurrentBird.birdType, birdDataList, false);
             }
        }

        private void OnClickFcUnlock(int price)
        {
            // FC is checked and deducted before the matching skin is looked up.
            if (MM_Client.PlayerManager.GetPlayerData.FC >= price)
            {
                MM_Client.PlayerManager.ChangeFCCount(-price, false, false, false);

                // The skin is found by comparing each name with this entry's label. Only the first
                // match is opened, and its position in the player's skin list is what OpenSkin
                // receives, not the entry position i.
                for (int i = 0; i < MM_Client.PlayerManager.GetPlayerData.skins.Count; i++)
                {
                    if (MM_Client.PlayerManager.GetPlayerData.skins[i].name == _text_NameSkin.text)
                    {
                        MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.custom_color_unlock);

                        _imageLock.SetActive(false);
                        _panelSelect.SetActive(true);
                        _panelSkin.SetActive(false);
                        _panelFc.SetActive(false);

                        int index = i;
                        MM_Client.PlayerManager.OpenSkin(index, false);
                        break;
                    }
                }
            }
            else
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NOT_ENOUGH_FC);
            }
        }

        /// <summary>
        /// Acts only while the lock image is visible: it swaps the skin panel for the select button
        /// and leaves the FC panel as it is.
        /// </summary>
        public void UnblockSkin()
        {
            if (_imageLock.activeInHierarchy)
            {                
                _imageLock.SetActive(false);
                _panelSkin.SetActive(false);
                _panelSelect.SetActive(true);
            }
        }
    }
}
