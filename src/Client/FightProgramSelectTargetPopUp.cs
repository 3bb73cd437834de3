/*
 * Shows a popup in which the player picks head or body as the target of the move being edited in
 * the selected fight program. Init finds the popup's children by name, wires the buttons and a
 * click-to-close backdrop, and leaves the popup hidden. Show picks which info panel to display
 * from the type of the move at PlayerManager.SelectProgramMoveNum. Either target button writes the
 * target and its sprite into that move, commits it through AddMoveToFightProgram and hides the
 * popup. Update animates three dots only while the popup is active.
 */
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class FightProgramSelectTargetPopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _popup;
        private GameObject _panelAttack;
        private GameObject _panelShield;

        private Text _textTitle;

        private Image _imageFade;

        private Button _buttonClose;
        private Button _buttonHead;
        private Button _buttonBody;

        RectsMoover _dotsMoover;
        RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Path points handed to RectsMoover together with the three dot rects found in Init.
        /// </summary>
        Vector2[] _dotsMovesPoint = new Vector2[6]
        {
            new Vector2(-674, 320.5f),
            new Vector2(-588.5f, 404.5f),
            new Vector2(665.5f, 404.5f),
            new Vector2(665.5f, -322.5f),
            new Vector2(581.5f, -406.5f),
            new Vector2(-674, -406.5f)
        };

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("FightProgramSelectTargetPopUp");

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            
            // Clicking the backdrop image closes the popup without choosing a target, so nothing
            // is written to the program.
            EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry()
            {
                eventID = EventTriggerType.PointerClick
            };
            entry.callback.AddListener((eventData) => { Hide(); });
            trigger.triggers.Add(entry);

            _buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();
            _buttonHead = _popup.transform.Find("Button_Head").GetComponent<Button>();
            _buttonBody = _popup.transform.Find("Button_Body").GetComponent<Button>();

            _textTitle = _popup.transform.Find("Text_Title").GetComponent<Text>();

            _panelAttack = _popup.transform.Find("Panel_Text_Attack_info").gameObject;
            _panelShield = _popup.transform.Find("Panel_Text_Shield_info").gameObject;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

            // Update drives this mover once per frame, and only while the popup is active in the
            // hierarchy.
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            _buttonClose.onClick.AddListener(OnClickClose);
            _buttonHead.onClick.AddListener(OnClickHead);
            _buttonBody.onClick.AddListener(OnClickBody);
            // Hide runs last, so the popup starts closed only after every child reference above
            // has been found.
            Hide();
        }

        public void Update()
        {
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            _popup.SetActive(true);
            
            // Reads the move at the current slot index, so the weapon popup must already have
            // stored a move there. A Shield move shows the shield info panel, and every other type
            // shows the attack info panel.
            if (MM_Client.PlayerManager.SelectProgram.moves[MM_Client.PlayerManager.SelectProgramMoveNum].type == Enumerators.MoveType.Shield)
            {
                _panelShield.SetActive(true);
                _panelAttack.SetActive(false);
            }
            else
            {
                _panelShield.SetActive(false);
                _panelAttack.SetActive(true);
            }
        }

        public void Hide()
        {
            _popup.SetActive(false);
        }

        private void OnClickClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            Hide();
        }
        private void OnClickHead()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            // The sprite comes from the button's Image_Coco child, so the stored target carries
            // the same picture as the button. The move is committed only after its target has been
            // set.
            MM_Client.PlayerManager.SelectProgram.SetTargetType(MM_Client.PlayerManager.SelectProgramMoveNum, Enumerators.TargetType.HEAD, _buttonHead.transform.Find("Image_Coco").GetComponent<Image>().sprite);
            MM_Client.PlayerManager.AddMoveToFightProgram();
            Hide();
        }
        private void OnClickBody()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            MM_Client.PlayerManager.SelectProgram.SetTargetType(MM_Client.PlayerManager.SelectProgramMoveNum, Enumerators.TargetType.BODY, _buttonBody.transform.Find("Image_Coco").GetComponent<Image>().sprite);
            MM_Client.PlayerManager.AddMoveToFightProgram();
            Hide();
        }

        public void Dispose()
        {

        }
    }
}
