/*
 * Drives a three-slot carousel that lets the player change the current bird with buttons or a
 * horizontal swipe, keeping the matching 3D model visible. Position snapshots a slot's scale,
 * local position and alpha. InitPanelBird builds three BirdsPanel objects holding the current,
 * next and previous bird by birdType and records their starting slots. A left or right change
 * rotates the field num, sends each panel to a rotated slot and updates currentBirdIndex, while
 * RefreshBirds reloads the three birds from PlayerManager. Init must run first; it subscribes to
 * events that Dispose removes.
 */
using System;
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class Position
    {
        public Vector3 Scele = new Vector3();
        public Vector3 Pos = new Vector3();
        public float alpha;

        public Position()
        {
        }

        /// <summary>
        /// Copies the object's local scale and local position into new vectors and reads its
        /// CanvasGroup alpha, so the object needs a CanvasGroup component.
        /// </summary>
        public Position(GameObject posObj)
        {
            Scele = new Vector3(posObj.transform.localScale.x, posObj.transform.localScale.y, posObj.transform.localScale.z);
            Pos = new Vector3(posObj.transform.localPosition.x, posObj.transform.localPosition.y, posObj.transform.localPosition.z);
            alpha = posObj.GetComponent<CanvasGroup>().alpha;
        }
    }

    public class ChooseBirdSmallScrollPopUp : UIElement
    {
        private GameObject _page;

        private GameObject _particleInstantClick;
        private GameObject _changeBirdParticle;

        private BirdsPanel[] _panelBird = new BirdsPanel[3];

        private RectTransform _birdsRect;

        /// <summary>
        /// The starting layout of each of the three panel slots, captured in InitPanelBird; entries
        /// stay null until it runs with a non-empty bird list.
        /// </summary>
        private Position[] _position = new Position[3];

        private Button _buttonLeft;
        private Button _buttonRight;

        /// <summary>
        /// Rotation offset from 0 to 2; GetNum changes it, and GetValue turns num, num+1 and num+2
        /// into the slot each panel moves to.
        /// </summary>
        private int num;
        private int index;

        private GameObject[] _birdModels;

        #region Swipe
        /// <summary>
        /// Press point of the current swipe; it moves to the latest pointer point after each
        /// detected swipe.
        /// </summary>
        private Vector2 _changeBirdFirstPos;
        private Vector2 _changeBirdSecondPos;
        private Vector2 _changeBirdSwipe;
        /// <summary>
        /// Set once a swipe triggers a change and cleared on the next press, so a single press
        /// changes the bird at most once.
        /// </summary>
        private bool onClick;
        #endregion

        public ChooseBirdSmallScrollPopUp()
        {
        }

        public void Init()
        {
            _page = Utilites.Find("ChooseBirdSmallScrollPopUp");
            _birdsRect = _page.transform.Find("Panel_Birds").GetComponent<RectTransform>();
            _changeBirdParticle = _page.transform.Find("ParticleBirdChangeCanvas").gameObject;
            _particleInstantClick = _page.transform.Find("Panel_Birds/LightUpParticleSingle").gameObject;
            _particleInstantClick.SetActive(false);

            _buttonLeft = _page.transform.Find("Button_Left").GetComponent<Button>();
            _buttonRight = _page.transform.Find("Button_Right").GetComponent<Button>();
            _buttonLeft.onClick.AddListener(() => { OnClickButtonLeft(false); });
            _buttonRight.onClick.AddListener(() => { OnClickButtonRight(false); });

            GameObject bird = GameObject.Find("Main").transform.Find("3DModels/Birds").gameObject;
            // ShowBird and CurrentBirdModel index these child models by birdType, so the child
            // order must follow the birdType values.
            _birdModels = new GameObject[bird.transform.childCount];

            MM_Client.PlayerManager.SponsorCardSettedEvent += UpdateSponsors;

            MM_Client.PlayerManager.RefreshBidsScrollEvent += RefreshBirds;
            // InitPanelBird also runs when all player data arrives, because it returns without
            // building anything while the bird list is empty.
            MM_Client.NetworkManager.Event_UpdateAllPlayerData += InitPanelBird;

            for (int i = 0; i < _birdModels.Length; i++)
            {
                _birdModels[i] = bird.transform.GetChild(i).gameObject;
            }

            Hide();
            // Runs after the model array is filled, because InitPanelBird calls ShowBird, which
            // reads that array.
            InitPanelBird();
        }

        private void InitPanelBird(System.Object param = null)
        {
            if (MM_Client.PlayerManager.GetPlayerData.playerBirds == null || MM_Client.PlayerManager.GetPlayerData.playerBirds.Count <= 0)
            {
                return;
            }

            // Panels are built only once; later data updates return here and leave the existing
            // panels unchanged.
            if (_panelBird[0] != null)
            {
                return;
            }

            int number = 0;
            for (int i = 1; i < 4; i++)
            {
                _panelBird[i - 1] = new BirdsPanel(_page.transform.Find("Panel_Birds/Panel_Bird" + i).gameObject, true, true, true);

                if (i - 1 == 0)
                {
                    _panelBird[i - 1].SetBirdStat(MM_Client.PlayerManager.GetCurrentBird, i - 1, true, true);
                    index = i - 1;
                    ShowBird(true);
                }
                else
                {
                    if (i - 1 == 1)
                    {
                        // Next birdType with wrap-around, treating birdType values as 0 to
                        // Count-1; with 3 birds and current type 2, 2+1 >= 3 gives 0.
                        if ((int)MM_Client.PlayerManager.GetCurrentBird.birdType + 1 >= MM_Client.PlayerManager.GetPlayerData.playerBirds.Count)
                        {
                            number = 0;
                        }
                        else
                        {
                            number = (int)MM_Client.PlayerManager.GetCurrentBird.birdType + 1;
                        }

                        _panelBird[i - 1].SetBirdStat(MM_Client.PlayerManager.GetPlayerData.playerBirds.Find(x => (int)x.birdType == number), i - 1, true, true);
                    }
                    else
                    {
                        // Previous birdType with wrap-around; with 3 birds and current type 0, the
                        // result is 2.
                        if ((int)MM_Client.PlayerManager.GetCurrentBird.birdType - 1 < 0)
                        {
                            number = MM_Client.PlayerManager.GetPlayerData.playerBirds.Count - 1;
                        }
                        else
                        {
                            number = (int)MM_Client.PlayerManager.GetCurrentBird.birdType - 1;
                        }

                        _panelBird[i - 1].SetBirdStat(MM_Client.PlayerManager.GetPlayerData.playerBirds.Find(x => (int)x.birdType == number), i - 1, true, true);
                    }
                }
                // Records each slot's layout as found in the scene; rotations later move panels
                // between these recorded slots.
                _position[i - 1] = new Position(_page.transform.Find("Panel_Birds/Panel_Bird" + i).gameObject);
            }
        }

        private void UpdateSponsors(System.Object newData)
        {
            MM_Client.PlayerManager.RefreshBirds();
        }

        public void Update()
        {
            // Swiping works only after the tutorial is complete and while PlayerManager is not
            // blocking it.
            if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete && !MM_Client.PlayerManager.IsBlockSwipeBird)
            {
                ChangeBirdBySwipe();
            }

            for (int i = 0; i < _panelBird.Length; ++i)
            {
                // Each panel's bird is looked up in playerBirds by using the panel's birdType as
                // the list index.
                _panelBird[i].UpdateProgressTimer(MM_Client.PlayerManager.GetPlayerData.playerBirds[_panelBird[i].birdType]);
            }
        }

        public void ActivateInstanceParticle()
        {
            if (_particleInstantClick != null)
            {
                _particleInstantClick.SetActive(true);
                // The particle stays visible for 1.5 seconds before the timer hides it.
                MM_Client.TimerManager.AddTimer(DisactivateParticleTimer, null, 1.5f);
            }
        }

        private void DisactivateParticleTimer(System.Object[] param)
        {
            _particleInstantClick.SetActive(false);
        }

        private void ChangeBirdBySwipe()
        {
            // Only presses inside the birds area, tested against Camera.main, count toward a
            // swipe.
            if (Input.GetMouseButton(0) && RectTransformUtility.RectangleContainsScreenPoint(_birdsRect, Input.mousePosition, Camera.main))
            {
                if (Input.GetMouseButtonDown(0))
                {
                    _changeBirdFirstPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                    onClick = false;
                }

                if (Input.GetMouseButton(0))
                {
                    _changeBirdSecondPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                    _changeBirdSwipe = new Vector2(_changeBirdSecondPos.x - _changeBirdFirstPos.x, _changeBirdSecondPos.y - _changeBirdFirstPos.y);

                    // A change needs more than 50 pixels of horizontal drag since the press point;
                    // for example, a press at x 400 dragged to 340 gives -60, a left swipe that
                    // calls OnClickButtonRight.
                    if (Mathf.Abs(_changeBirdSwipe.x) > 50f)
                    {
                        // Normalizing keeps the sign of x, and the sign is all the checks below
                        // use.
                        _changeBirdSwipe.Normalize();
                        if (_changeBirdSwipe.x < 0 && !onClick)
                        {
                            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.QuickSwiping);
                            _changeBirdFirstPos = _changeBirdSecondPos;
                            OnClickButtonRight(true);
                            onClick = true;
                        }
                        if (_changeBirdSwipe.x > 0 && !onClick)
                        {
                            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.QuickSwiping);
                            _changeBirdFirstPos = _changeBirdSecondPos;
                            OnClickButtonLeft(true);
                            onClick = true;
                        }
                    }
                }
            }
        }

        public void Show()
        {
            _page.SetActive(true);
            // Needs the panels built by InitPanelBird; the refresh is skipped while the first
            // panel's value is -1.
            if (_panelBird[0].value != -1)
            {
                RefreshBirds();
            }

            // Camera B is turned on while the page shows, and off again in Hide and Dispose.
            MM_Client.PlayerManager.CameraBActive(true);
        }

        public void Hide()
        {
            _page.SetActive(false);
            MM_Client.PlayerManager.CameraBActive(false);
        }

        public void Dispose()
        {
            MM_Client.PlayerManager.CameraBActive(false);
            MM_Client.PlayerManager.RefreshBidsScrollEvent -= RefreshBirds;
            MM_Client.PlayerManager.SponsorCardSettedEvent -= UpdateSponsors;
            MM_Client.NetworkManager.Event_UpdateAllPlayerData -= InitPanelBird;
            MM_Client.TimerManager.StopTimer(DisactivateParticleTimer);
        }

        public void RefreshBirds(System.Object param = null)
        {
            for (int i = 0; i < _panelBird.Length; i++)
            {
                SetBird(_panelBird[i]);
            }
        }

        public GameObject CurrentBirdModel()
        {
            return _birdModels[(int)MM_Client.PlayerManager.GetCurrentBird.birdType];
        }

        private void SetBird(BirdsPanel panelBird)
        {
            // This local num shadows the field num, so a refresh never changes the carousel's
            // rotation.
            int num = 0;
            // A panel's value picks its bird: 0 takes the current bird and shows its model, 1 the
            // next birdType, and anything else the previous one, with the same wrap-around as
            // InitPanelBird.
            if (panelBird.value == 0)
            {
                panelBird.SetBirdStat(MM_Client.PlayerManager.GetCurrentBird, -1, true, true);
                ShowBird();
            }
            else if (panelBird.value == 1)
            {

                if ((int)MM_Client.PlayerManager.GetCurrentBird.birdType + 1 >= MM_Client.PlayerManager.GetPlayerData.playerBirds.Count)
                {
                    num = 0;
                }
                else
                {
                    num = (int)MM_Client.PlayerManager.GetCurrentBird.birdType + 1;
                }

                panelBird.SetBirdStat(MM_Client.PlayerManager.GetPlayerData.playerBirds.Find(x => (int)x.birdType == num), -1, true, true);
            }
            else
            {
                if ((int)MM_Client.PlayerManager.GetCurrentBird.birdType - 1 < 0)
                {
                    num = MM_Client.PlayerManager.GetPlayerData.playerBirds.Count - 1;
                }
                else
                {
                    num = (int)MM_Client.PlayerManager.GetCurrentBird.birdType - 1;
                }

                panelBird.SetBirdStat(MM_Client.PlayerManager.GetPlayerData.playerBirds.Find(x => (int)x.birdType == num), -1, true, true);
            }

            MM_Client.GameManager.ChangeBird(new Bird());
        }

        private void ShowBird(bool value = false)
        {
            // Deactivates every model and then activates only the one at the current birdType; the
            // rotation reset happens only when value is true, which only InitPanelBird passes.
            for (int i = 0; i < _birdModels.Length; i++)
            {
                _birdModels[i].SetActive(false);
                if (value)
                {
                    _birdModels[i].transform.localEulerAngles = new Vector3(0, 0, 0);
                }
            }
            MM_Client.PlayerManager.SetCurrentBirdMaterial();
            _birdModels[(int)MM_Client.PlayerManager.GetCurrentBird.birdType].SetActive(true);
        }

        #region OnClick
        private void OnClickButtonLeft(bool isFromSwipe)
        {
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                return;
            }

            if (!isFromSwipe)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            }
            else
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.QuickSwiping);
            }

            // While all three panels are moving, a click retargets them to the slots for the
            // current num and refreshes the birds instead of starting a new change; when only some
            // panels are moving, neither branch acts.
            if (_panelBird[0].move && _panelBird[1].move && _panelBird[2].move)
            {
                _panelBird[0].SetMove(_position[GetValue(num)]);
                _panelBird[1].SetMove(_position[GetValue(num + 1)]);
                _panelBird[2].SetMove(_position[GetValue(num + 2)]);
                MM_Client.PlayerManager.RefreshBirds();
            }

            if (!_panelBird[0].move && !_panelBird[1].move && !_panelBird[2].move)
            {
                MM_Client.PlayerManager.ChangingBird();

                // num advances first, so the target slots below differ from the ones the panels
                // hold now.
                num = GetNum(true);
                // The current bird becomes the previous birdType, and from type 0 it wraps to type
                // Count-1.
                if ((int)MM_Client.PlayerManager.GetCurrentBird.birdType - 1 >= 0)
                {
                    MM_Client.PlayerManager.GetPlayerData.currentBirdIndex = (int)MM_Client.PlayerManager.GetPlayerData.playerBirds.Find(x => (int)x.birdType == (int)(MM_Client.PlayerManager.GetCurrentBird.birdType) - 1).birdType;
                }
                else
                {
                    MM_Client.PlayerManager.GetPlayerData.currentBirdIndex = (int)MM_Client.PlayerManager.GetPlayerData.playerBirds.Find(x => (int)x.birdType == MM_Client.PlayerManager.GetPlayerData.playerBirds.Count - 1).birdType;
                }

                // Left rotation sends panel 0 to slot num, panel 1 to num+1 and panel 2 to num+2,
                // with GetValue wrapping them; for example, num 2 sends them to slots 2, 0 and 1.
                _panelBird[0].TransformPanel(_position[GetValue(num)], GetValue(num));
                _panelBird[1].TransformPanel(_position[GetValue(num + 1)], GetValue(num + 1));
                _panelBird[2].TransformPanel(_position[GetValue(num + 2)], GetValue(num + 2));

                // Turning the particle object off before on re-enables it on every change, even
                // when it is already active.
                _changeBirdParticle.SetActive(false);
                _changeBirdParticle.SetActive(true);
            }
        }

        private void OnClickButtonRight(bool isFromSwipe)
        {
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                return;
            }

            if (!isFromSwipe)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            }
            else
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.QuickSwiping);
            }

            if (_panelBird[0].move && _panelBird[1].move && _panelBird[2].move)
            {
                // Right rotation sends panel 0 to slot num+1, panel 1 to num+2 and panel 2 to num.
                _panelBird[0].SetMove(_position[GetValue(num + 1)]);
                _panelBird[1].SetMove(_position[GetValue(num + 2)]);
                _panelBird[2].SetMove(_position[GetValue(num)]);
                MM_Client.PlayerManager.RefreshBirds();
            }

            if (!_panelBird[0].move && !_panelBird[1].move && !_panelBird[2].move)
            {
                MM_Client.PlayerManager.ChangingBird();

                num = GetNum(false);

                // The current bird becomes the next birdType, or the entry whose type is SmallBird
                // once the last type is passed.
                if ((int)MM_Client.PlayerManager.GetCurrentBird.birdType + 1 < MM_Client.PlayerManager.GetPlayerData.playerBirds.Count)
                {
                    MM_Client.PlayerManager.GetPlayerData.currentBirdIndex = (int)MM_Client.PlayerManager.GetPlayerData.playerBirds.Find(x => (int)x.birdType == (int)(MM_Client.PlayerManager.GetCurrentBird.birdType) + 1).birdType;
                }
                else
                {
                    MM_Client.PlayerManager.GetPlayerData.currentBirdIndex = (int)MM_Client.PlayerManager.GetPlayerData.playerBirds.Find(x => x.birdType == Enumerators.BirdType.SmallBird).birdType;
                }

                _panelBird[0].TransformPanel(_position[GetValue(num + 1)], GetValue(num + 1));
                _panelBird[1].TransformPanel(_position[GetValue(num + 2)], GetValue(num + 2));
                _panelBird[2].TransformPanel(_position[GetValue(num)], GetValue(num));

                _changeBirdParticle.SetActive(false);
                _changeBirdParticle.SetActive(true);
            }
        }

        /// <summary>
        /// Moves num by one, up for the left button and down for the right, wrapping within 0 to 2.
        /// It steps again, up to twice, while panel 0 already sits at the slot it would be sent to,
        /// so a change does not leave panel 0 in place.
        /// </summary>
        private int GetNum(bool pluse)
        {
            if (pluse)
            {
                num++;

                if (num > 2)
                {
                    num = 0;
                }

                // For example, num 0 becomes 1, and if panel 0 is already at _position[1].Pos it
                // becomes 2; Unity's Vector3 == allows a tiny tolerance in this comparison.
                if (_panelBird[0].GetTransform() == _position[GetValue(num)].Pos)
                {
                    num++;

                    if (num > 2)
                    {
                        num = 0;
                    }

                    if (_panelBird[0].GetTransform() == _position[GetValue(num)].Pos)
                    {
                        num++;
                    }
                }

                if (num > 2)
                {
                    num = 0;
                }
            }
            else
            {
                num--;

                if (num < 0)
                {
                    num = 2;
                }

                // The right button sends panel 0 to slot num+1, so that is the slot checked here.
                if (_panelBird[0].GetTransform() == _position[GetValue(num + 1)].Pos)
                {
                    num--;

                    if (num < 0)
                    {
                        num = 2;
                    }

                    if (_panelBird[0].GetTransform() == _position[GetValue(num + 1)].Pos)
                    {
                        num--;
                    }
                }

                if (num < 0)
                {
                    num = 2;
                }
            }

            // Callers assign the result back to num, which already holds the same value.
            return num;
        }

        /// <summary>
        /// Wraps the slot offsets num+1 and num+2 into 0 to 2: 3 gives 0, 4 gives 1, and other
        /// values pass through unchanged; with num kept in 0 to 2, no larger input reaches this
        /// method.
        /// </summary>
        private int GetValue(int value)
        {
            if (value == 3)
            {
                return 0;
            }
            if (value == 4)
            {
                return 1;
            }
            return value;
        }
        #endregion
    }
}
