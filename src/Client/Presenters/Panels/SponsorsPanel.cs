/*
 * Presents one sponsor cell whose child images form four exclusive states: gray back, equip slot,
 * empty crystal slot, or a crystal showing a sponsor sprite. Each setter first calls SwitchOffAll,
 * so only one state shows at a time and the cached sponsor is cleared unless the crystal state is
 * set. Clicks are reported through static events, so one subscriber hears every panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace CockFighter.Client
{
    public class SponsorsPanel
    {
        private GameObject _imageGrayBack;
        public GameObject image_EquipSponor;
        private Image _imageCrystalOn;
        private Image _Image_CrystalOff;
        private Button _equipSponsorButton;
        private Button _deleteSponsorButton;

        private Sponsor _sponsorCache;

        public static event Action<SponsorsPanel> OnSponsorPanelClickEvent;
        public static event Action<Sponsor> OnDeleteSponsorPanelClickEvent;

        /// <summary>
        /// A missing child throws on lookup, while a missing Button only skips wiring its listener.
        /// </summary>
        public SponsorsPanel(GameObject PanelSponsor)
        {
            _imageGrayBack = PanelSponsor.transform.Find("Image_GrayBack").gameObject;
            image_EquipSponor = PanelSponsor.transform.Find("Image_EquipSponor").gameObject;
            _imageCrystalOn = PanelSponsor.transform.Find("Image_CrystalOn").GetComponent<Image>();
            _deleteSponsorButton = _imageCrystalOn.GetComponent<Button>();
            _Image_CrystalOff = PanelSponsor.transform.Find("Image_CrystalOff").GetComponent<Image>();

            _equipSponsorButton = image_EquipSponor.GetComponent<Button>();

            if (_deleteSponsorButton != null)
            {
                _deleteSponsorButton.onClick.AddListener(OnClickDeleteSponsorEventHandler);
            }
            if (this._equipSponsorButton != null)
            {
                _equipSponsorButton.onClick.AddListener(OnClickEquipSponsorEventHandler);
            }
        }
        public void SetSponsorGray()
        {
            SwitchOffAll();
            _imageGrayBack.SetActive(true);
        }

        public void SetEquioSponsor()
        {
            SwitchOffAll();
            image_EquipSponor.SetActive(true);
        }

        public void SetFreeSponsorCell()
        {
            SwitchOffAll();
            _Image_CrystalOff.gameObject.SetActive(true);
        }

        public void SetCristal(Sprite sponsorSprite, Sponsor sponsor)
        {
            SwitchOffAll();
            _imageCrystalOn.sprite = sponsorSprite;
            _imageCrystalOn.gameObject.SetActive(true);

            // Kept for the delete event and stays set until the next SwitchOffAll.
            _sponsorCache = sponsor;
        }

        public void SwitchOffAll()
        {
            _imageGrayBack.SetActive(false);
            image_EquipSponor.SetActive(false);
            _imageCrystalOn.gameObject.SetActive(false);
            _Image_CrystalOff.gameObject.SetActive(false);
            // Clearing here means every state except the crystal leaves no sponsor to delete.
            _sponsorCache = null;
        }

        /// <summary>
        /// Returns the crystal image's sprite even while that image is hidden.
        /// </summary>
        public Sprite GetSprite()
        {
            return _imageCrystalOn.GetComponent<Image>().sprite;
        }

        /// <summary>
        /// Same effect as SetCristal: for example, SetSprite(s, x) shows the crystal with sprite s
        /// and caches x.
        /// </summary>
        public void SetSprite(Sprite newSprite, Sponsor sponsor)
        {
            SwitchOffAll();
            _imageCrystalOn.GetComponent<Image>().sprite = newSprite;
            _imageCrystalOn.gameObject.SetActive(true);
            _sponsorCache = sponsor;
        }
        private void OnClickEquipSponsorEventHandler()
        {
            // Passes the panel itself so the listener can tell which cell was pressed.
            OnSponsorPanelClickEvent?.Invoke(this);
        }

        private void OnClickDeleteSponsorEventHandler()
        {
            // Sends the sponsor cached by SetCristal or SetSprite; the delete button sits on the
            // crystal image, which only those two methods make visible.
            OnDeleteSponsorPanelClickEvent?.Invoke (_sponsorCache);
        }

        public void Dispose()
        {
            
        }
    }
}
