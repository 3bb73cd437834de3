/*
 * Asks the player to confirm deleting a program. Init wires Cancel and Delete buttons, gives three
 * dots to a RectsMoover and hides the popup. Both buttons play a sound and enable their click
 * animation at once, then act after a 0.2 timer. Cancel only hides the popup, while delete calls
 * PlayerManager.DeleteProgram(false) and then hides it. Dispose stops both pending continuations.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace CockFighter.Client
{
    public class DeleteProgrammPopUp : UIElement
    {
        #region Private and protected variables

        private GameObject _canvas;
        private GameObject _popup;
        private Button _buttonCancel;
        private Button _buttonDelete;
        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// This dot path spans x from -525 to 436, wider than the paths in the data popups.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[]
        {
            new Vector2(-525.0f, 243.0f),
            new Vector2(-480.5f, 288.5f),
            new Vector2( 436.0f, 288.5f),
            new Vector2( 436.0f,-246.0f),
            new Vector2( 390.0f,-292.0f),
            new Vector2(-525.0f,-292.0f)
        };

        #endregion

        #region Methods realization

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("DeleteProgrammPopUp");

            _buttonCancel = _popup.transform.Find("Button_Cancel").GetComponent<Button>();
            _buttonDelete = _popup.transform.Find("Button_Delete").GetComponent<Button>();

            _buttonCancel.onClick.AddListener(OnClickCancel);
            _buttonDelete.onClick.AddListener(OnClickDelete);
            _buttonCancel.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonDelete.GetComponent<ButtonClickAnim>().enabled = false;
            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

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
        }

        public void Hide()
        {
            _popup.SetActive(false);
        }

        #region Click events

        /// <summary>
        /// Cancel uses the same delayed pattern as Delete instead of hiding at once, so its
        /// animation is visible before the popup closes.
        /// </summary>
        private void OnClickCancel()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            _buttonCancel.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickCancelCont, null, 0.2f);
          
        }

        private void OnClickCancelCont(object[] param)
        {
            Hide();
        }

        private void OnClickDelete()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonDelete.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickDeleteCont, null, 0.2f);
            
        }

        /// <summary>
        /// Deletion happens only when the timer fires, not on the click itself; the popup hides
        /// after the delete call returns.
        /// </summary>
        private void OnClickDeleteCont(object[] param)
        {
            MM_Client.PlayerManager.DeleteProgram(false);
            Hide();
        }

        #endregion

        /// <summary>
        /// Both continuations are stopped because either click may still be waiting on its timer.
        /// </summary>
        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(OnClickCancelCont);
            MM_Client.TimerManager.StopTimer(OnClickDeleteCont);
        }

        #endregion
    }
}
