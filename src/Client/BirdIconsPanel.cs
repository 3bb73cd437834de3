/*
 * Fills a layered bird portrait (back and front lights, border, main body, camouflage overlay,
 * details and lights) from either a Bird or a tournament standings entry. The constructor looks up
 * the sprite catalog and each child Image of the given panel once. Both SetBirdsIcons overloads
 * then pick sprites by indexing the catalog arrays with the bird type, tint the light and border
 * layers by whether the entry belongs to the local player, and show either the details layer or a
 * camouflage overlay depending on the skin value.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using static CockFighter.Client.MM_Client;

namespace CockFighter.Client {
	public class BirdIconsPanel {
		private BirdsSprites bs;
		private Image _Image_BackLight, _Image_FrontLight, _Image_BirdBorder, _Image_BirdMain, _Image_BirdCamuflages, _Image_BirdDetails, _Image_BirdLights;

		public BirdIconsPanel(GameObject _panelBirdImages) {
			// The catalog and every image are found by name, so if a named object is missing, Find
			// returns null and the following GetComponent call throws here.
			bs = GameObject.Find("Main").transform.Find("BirdsIcons").GetComponent<BirdsSprites>();
			_Image_BackLight = _panelBirdImages.transform.Find("Image_BackLight").GetComponent<Image>();
			_Image_FrontLight = _panelBirdImages.transform.Find("Image_FrontLight").GetComponent<Image>();
			_Image_BirdBorder = _panelBirdImages.transform.Find("Image_BirdBorder").GetComponent<Image>();
			_Image_BirdMain = _panelBirdImages.transform.Find("Image_BirdMain").GetComponent<Image>();
			// The camouflage image is a child of the main body image, so it is drawn on top of it
			// and moves with it.
			_Image_BirdCamuflages = _panelBirdImages.transform.Find("Image_BirdMain/Image_camuflages").GetComponent<Image>();
			_Image_BirdDetails = _panelBirdImages.transform.Find("Image_BirdDetails").GetComponent<Image>();
			_Image_BirdLights = _panelBirdImages.transform.Find("Image_BirdLights").GetComponent<Image>();
        }

		public void SetBirdsIcons(Bird bird) {
			bool currentPlayer = false;
			// Ownership is an exact name match. Static string.Equals also counts two nulls as
			// equal.
			if(string.Equals(bird.ownerName, MM_Client.PlayerManager.GetPlayerData.playerName)) {
				currentPlayer = true;
			}

			// Own birds get cyan and opponents get red, both at 0.7 alpha, on all three frame
			// layers.
			_Image_BackLight.color = currentPlayer ? new Color(0f, 1f, 1f, 0.7f) : new Color(1f, 0f, 0f, 0.7f);
			_Image_FrontLight.color = currentPlayer ? new Color(0f, 1f, 1f, 0.7f) : new Color(1f, 0f, 0f, 0.7f);
			_Image_BirdBorder.color = currentPlayer ? new Color(0f, 1f, 1f, 0.7f) : new Color(1f, 0f, 0f, 0.7f);

			// The bird type cast to int indexes all four sprite arrays, so each array needs an
			// entry for every type value in the same order.
			_Image_BirdBorder.sprite = bs.Border[(int)bird.birdType];
			_Image_BirdMain.sprite = bs.Main[(int)bird.birdType];
			_Image_BirdMain.color = bird.mainColor;
			_Image_BirdDetails.color = bird.secondaryColor;
			_Image_BirdDetails.sprite = bs.Details[(int)bird.birdType];
			_Image_BirdLights.sprite = bs.Lights[(int)bird.birdType];

			// SetNativeSize resizes each rect to its newly assigned sprite's pixel size. The
			// camouflage image is left out because its size is set explicitly below.
			_Image_BirdBorder.SetNativeSize();
			_Image_BirdBorder.SetNativeSize();
			_Image_BirdMain.SetNativeSize();
			_Image_BirdDetails.SetNativeSize();
			_Image_BirdLights.SetNativeSize();

			// Skin 3 shows the details layer. Any other value indexes Camoflages and must lie
			// within that array: skinType 0 shows Camoflages[0] at half alpha and 825 by 825.
			if(bird.skinType != 3) {
				_Image_BirdDetails.gameObject.SetActive(false);
				_Image_BirdCamuflages.gameObject.SetActive(true);
				_Image_BirdCamuflages.sprite = bs.Camoflages[bird.skinType];
				_Image_BirdCamuflages.color = new Color(1f, 1f, 1f, 0.5f);
				_Image_BirdCamuflages.rectTransform.sizeDelta = new Vector2(825f, 825f);
			} else {
				_Image_BirdDetails.gameObject.SetActive(true);
				_Image_BirdCamuflages.gameObject.SetActive(false);

			}
		}

		/// <summary>
		/// Builds the same layering from a standings entry. The camouflage color and size are not
		/// set here, so they keep whatever was last applied.
		/// </summary>
		public void SetBirdsIcons(TournStandingPlayer standingsPlayer) {
			bool currentPlayer = false;
			if(string.Equals(standingsPlayer.playerName, MM_Client.PlayerManager.GetPlayerData.playerName)) {
				currentPlayer = true;
			}

			_Image_BackLight.color = currentPlayer ? new Color(0f, 1f, 1f, 0.7f) : new Color(1f, 0f, 0f, 0.7f);
			_Image_FrontLight.color = currentPlayer ? new Color(0f, 1f, 1f, 0.7f) : new Color(1f, 0f, 0f, 0.7f);
			_Image_BirdBorder.color = currentPlayer ? new Color(0f, 1f, 1f, 0.7f) : new Color(1f, 0f, 0f, 0.7f);

			_Image_BirdBorder.sprite = bs.Border[(int)standingsPlayer.standBirdType];
			_Image_BirdMain.sprite = bs.Main[(int)standingsPlayer.standBirdType];
			_Image_BirdMain.color = standingsPlayer.primatyColor;
			_Image_BirdDetails.color = standingsPlayer.secondaryColor;
			_Image_BirdDetails.sprite = bs.Details[(int)standingsPlayer.standBirdType];
			_Image_BirdLights.sprite = bs.Lights[(int)standingsPlayer.standBirdType];
			_Image_BirdBorder.SetNativeSize();
			_Image_BirdBorder.SetNativeSize();
			_Image_BirdMain.SetNativeSize();
			_Image_BirdDetails.SetNativeSize();
			_Image_BirdLights.SetNativeSize();

			if(standingsPlayer.skin != 3) {
				_Image_BirdDetails.gameObject.SetActive(false);
				_Image_BirdCamuflages.gameObject.SetActive(true);
				_Image_BirdCamuflages.sprite = bs.Camoflages[standingsPlayer.skin];
			} else {
				_Image_BirdDetails.gameObject.SetActive(true);
				_Image_BirdCamuflages.gameObject.SetActive(false);

			}
		}
	}
}
