/*
 * Drives one slot of a fight program editor. An empty slot shows a select button; a filled slot
 * shows the move's weapon, energy cost, hit-count bullets and target. The constructor parents and
 * wires the slot and then calls SetMove, and RefreshMove renumbers it when its index changes.
 * Select, edit and delete clicks turn on a click animation and put off their real work by 0.2
 * seconds through TimerManager. StopTimers cancels all three pending continuations, which hand the
 * slot index to PlayerManager or to the program popup.
 */
using UnityEngine.UI;
using UnityEngine;

namespace CockFighter.Client
{
    public class MovePanel
    {
        /// <summary>
        /// The slot's root object, re-parented and activated by the constructor.
        /// </summary>
        public GameObject movePanel;

        /// <summary>
        /// BackOn is the empty-slot view with the select button, BackFull the filled-slot view;
        /// BackOff is switched off by both SetMove branches.
        /// </summary>
        private GameObject _imageBackOn;
        private GameObject _imageBackOff;
        private GameObject _imageBackFull;
        private GameObject _imageGrayTop;
        private GameObject _imageEdit;
        private GameObject _panelBullets;
        private Text _textNameMoveOn;
        private Text _textNameMoveOff;
        private Text _textNumberMove;
        private Text _textNameWeapon;
        private Text _textEnergyScore;
        private Text _textTargetTypeName;
        private Image _imageWeapon;
        private Image _imagePoint;
        private Image _imageTargetType;

        private Button _buttonSelect;
        private Button _buttonItem;
        private Button _buttonDelete;
        private Button _buttonEdit;

        /// <summary>
        /// Zero-based slot index, shown one-based in the labels and passed to PlayerManager or
        /// DeleteMove on clicks.
        /// </summary>
        private int _moveNum;
        /// <summary>
        /// Bullet icons for up to three hits, filled from Image_Bulet1 to Image_Bulet3.
        /// </summary>
        private GameObject[] _imageBulet = new GameObject[3];

        /// <summary>
        /// SetParent with false keeps the slot's local layout values instead of its world position
        /// under the new parent.
        /// </summary>
        public MovePanel(Move move, GameObject movePanel, Transform parent, int moveNum)
        {
            movePanel.transform.SetParent(parent, false);
            movePanel.SetActive(true);
            this.movePanel = movePanel;
            _moveNum = moveNum;

            _imageBackOn = movePanel.transform.Find("Image_BackOn").gameObject;
            _imageBackOff = movePanel.transform.Find("Image_BackOff").gameObject;
            _imageBackFull = movePanel.transform.Find("Image_BackFull").gameObject;
            _imageGrayTop = movePanel.transform.Find("Image_BackFull/Image_GrayTop").gameObject;
            _imageEdit = movePanel.transform.Find("Image_BackFull/Image_Edit").gameObject;

            _imagePoint = movePanel.transform.Find("Image_BackFull/Panel_Target/Image_Point").GetComponent<Image>();

            _panelBullets = movePanel.transform.Find("Image_BackFull/Panel_Weapon/Panel_Bullets").gameObject;
            _textNameMoveOn = movePanel.transform.Find("Image_BackOn/Text_NameMoveOn").GetComponent<Text>();
            _textNameMoveOff = movePanel.transform.Find("Image_BackOff/Text_NameMoveOff").GetComponent<Text>();
            _textNumberMove = movePanel.transform.Find("Image_BackFull/Text_Title").GetComponent<Text>();
            _textNameWeapon = movePanel.transform.Find("Image_BackFull/Panel_Weapon/Text_NameWeapon").GetComponent<Text>();
            _textEnergyScore = movePanel.transform.Find("Image_BackFull/Panel_Weapon/Text_EnergyScore").GetComponent<Text>();
            _textTargetTypeName = movePanel.transform.Find("Image_BackFull/Panel_Target/Text_TargetTypeName").GetComponent<Text>();
            _imageWeapon = movePanel.transform.Find("Image_BackFull/Panel_Weapon/Image_Weapon").GetComponent<Image>();
            _imageTargetType = movePanel.transform.Find("Image_BackFull/Panel_Target/Image_TargetType").GetComponent<Image>();

            _buttonSelect = movePanel.transform.Find("Image_BackOn/Button_Select").GetComponent<Button>();
            _buttonItem = movePanel.transform.Find("Image_BackFull/Button_Item").GetComponent<Button>();
            _buttonDelete = movePanel.transform.Find("Image_BackFull/Image_Edit/Button_Delete").GetComponent<Button>();
            _buttonEdit = movePanel.transform.Find("Image_BackFull/Image_Edit/Button_Edit").GetComponent<Button>();

            _buttonSelect.onClick.AddListener(OnClickButtonSelect);
            _buttonItem.onClick.AddListener(OnClickButtonItem);
            _buttonDelete.onClick.AddListener(OnClickButtonDelete);
            _buttonEdit.onClick.AddListener(OnClickButtonEdit);

            // Click animations start off and are switched on by the click handlers just before
            // each delayed continuation.
            _buttonSelect.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonDelete.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonEdit.GetComponent<ButtonClickAnim>().enabled = false;

            // Index 0 is labelled "move 1" and "MOVE 1".
            _textNumberMove.text = "move " + (moveNum + 1);
            _textNameMoveOn.text = "MOVE " + (moveNum + 1);

            for (int i = 0; i < _imageBulet.Length; i++)
            {
                _imageBulet[i] = _panelBullets.transform.Find("Image_Bulet" + (i + 1)).gameObject;
            }

            SetMove(move);
        }

        /// <summary>
        /// A null move shows the empty slot. Otherwise the move is rebuilt from its type name and
        /// the current bird's type, and only the stored targetType is copied over, so cost, hits
        /// and sprites come from the rebuilt move.
        /// </summary>
        public void SetMove(Move move)
        {
            if (move == null)
            {
                _imageBackOn.SetActive(true);
                _imageBackOff.SetActive(false);
                _imageBackFull.SetActive(false);
            }
            else
            {
                Move newMove = Move.GetMoveType(move.type.ToString(), MM_Client.PlayerManager.GetCurrentBird.birdType);
                newMove.targetType = move.targetType;
                move = newMove;

                _imageBackOn.SetActive(false);
                _imageBackOff.SetActive(false);
                _imageBackFull.SetActive(true);

                // Bullets fill from the right: 1 hit shows only the third icon, 2 hits the second
                // and third, and 3 or more all three. A hit count of 0 or less hides the bullet
                // panel.
                if (move.HitCount > 0)
                {
                    _panelBullets.SetActive(true);
                    if (move.HitCount == 1)
                    {
                        _imageBulet[0].gameObject.SetActive(false);
                        _imageBulet[1].gameObject.SetActive(false);
                        _imageBulet[2].gameObject.SetActive(true);
                    }
                    else if (move.HitCount == 2)
                    {
                        _imageBulet[0].gameObject.SetActive(false);
                        _imageBulet[1].gameObject.SetActive(true);
                        _imageBulet[2].gameObject.SetActive(true);
                    }
                    else
                    {
                        _imageBulet[0].gameObject.SetActive(true);
                        _imageBulet[1].gameObject.SetActive(true);
                        _imageBulet[2].gameObject.SetActive(true);
                    }
                }
                else
                {
                    _panelBullets.SetActive(false);
                }

                _textNameWeapon.text = Move.GetNameByType(move.type);
                _textEnergyScore.text = move.EnergyCost.ToString();
                _imageWeapon.sprite = move.SpriteWeapon();
                _imageWeapon.SetNativeSize();

                // A NONE target hides the whole target panel, the parent of the target icon.
                if (move.targetType != Enumerators.TargetType.NONE)
                {
                    _textTargetTypeName.text = move.targetType.ToString();
                    _imageTargetType.sprite = move.SpriteType();
                    _imageTargetType.SetNativeSize();
                    _imageTargetType.transform.parent.gameObject.SetActive(true);
                    // A Shield centres its target icon and hides the point; every other move
                    // shifts the icon 36 units right and shows the point beside it.
                    if (move.type == Enumerators.MoveType.Shield)
                    {
                        _imageTargetType.transform.localPosition = Vector3.zero;
                        _imagePoint.gameObject.SetActive(false);
                    }
                    else
                    {
                        _imageTargetType.transform.localPosition = new Vector3(36, 0, 0);
                        _imagePoint.gameObject.SetActive(true);
                    }  
                }
                else
                {
                    _imageTargetType.transform.parent.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Cancels any pending click continuation, so a slot that has been removed or replaced does
        /// not act on a stale index.
        /// </summary>
        public void StopTimers()
        {
            MM_Client.TimerManager.StopTimer(OnClickButtonSelectCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonEditCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonDeleteCont);
        }

        /// <summary>
        /// The actual selection waits 0.2 seconds so the click animation can play first.
        /// </summary>
        private void OnClickButtonSelect()
        {
            _buttonSelect.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonSelectCont, null, 0.2f, false, false, 0, 0, false);
        }

        /// <summary>
        /// Opens weapon selection in add mode: EditMove is false and the selected index is this
        /// slot's.
        /// </summary>
        private void OnClickButtonSelectCont(object[] param)
        {

            ((ProgramAFightNewPopUp)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.POPUP_PROGRAM_A_FIGHT_NEW)).OffAllEditImage();
            MM_Client.PlayerManager.EditMove = false;
            MM_Client.PlayerManager.SelectProgramMoveNum = _moveNum;
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM_SELECT_WEAPON);
        }

        public void ImageEditOff()
        {
            _imageEdit.SetActive(false);
        }

        /// <summary>
        /// Updates the index used by later clicks and both number labels, for example after another
        /// slot is deleted.
        /// </summary>
        public void RefreshMove(int moveNum)
        {
            _moveNum = moveNum;
            _textNumberMove.text = "move " + (moveNum + 1);
            _textNameMoveOn.text = "MOVE " + (moveNum + 1);
        }

        /// <summary>
        /// True shows the gray overlay over the filled view; false hides it.
        /// </summary>
        public void OffMove(bool value)
        {
            _imageGrayTop.SetActive(value);
        }

        /// <summary>
        /// Asks the program popup to turn off the edit images, then shows this slot's own edit
        /// controls.
        /// </summary>
        private void OnClickButtonItem()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            ((ProgramAFightNewPopUp)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.POPUP_PROGRAM_A_FIGHT_NEW)).OffAllEditImage();
            _imageEdit.SetActive(true);
        }

        private void OnClickButtonDelete()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            _buttonDelete.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonDeleteCont, null, 0.2f, false, false, 0, 0, false);
        }

        /// <summary>
        /// Pending timers are stopped before DeleteMove, so no other delayed handler of this slot
        /// runs after its move is gone.
        /// </summary>
        private void OnClickButtonDeleteCont (object[] param)
        {
            StopTimers();
            ((ProgramAFightNewPopUp)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.POPUP_PROGRAM_A_FIGHT_NEW)).DeleteMove(_moveNum);
        }

        private void OnClickButtonEdit()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonEdit.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonEditCont, null, 0.2f, false, false, 0, 0, false);
        }

        /// <summary>
        /// Same as the select continuation, but with EditMove set to true, so the weapon popup
        /// edits this slot's existing move.
        /// </summary>
        private void OnClickButtonEditCont(object[] param)
        {
            ((ProgramAFightNewPopUp)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.POPUP_PROGRAM_A_FIGHT_NEW)).OffAllEditImage();
            MM_Client.PlayerManager.EditMove = true;
            MM_Client.PlayerManager.SelectProgramMoveNum = _moveNum;
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM_SELECT_WEAPON);
        }
    }
}
