/*
 * Wraps one bird card in the UI. The constructor finds its child Text, Image and Button components
 * by hierarchy path, and the Set* methods then fill them from a Bird, a tournament standing or a
 * fight program. The constructor flags decide which groups of components get looked up, so a Set*
 * method used on a card built without its group works on null fields. Moving the card between
 * slots is animated by 0.01 s timers on MM_Client.TimerManager that lerp position and scale and
 * step the CanvasGroup alpha; the callbacks stop their own timers, and SetMove snaps to the
 * target. Training state comes from four SkillUpdatingData entries, which give the remaining time
 * and the FC price of the instant-finish button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class BirdsPanel
    {
        #region

        /// <summary>
        /// Slot marker set by TransformPanel and by SetBirdStat(Bird, value, ...). It starts at -1,
        /// and SetBirdStat treats -1 as "keep the current value". When TransformPanel sets it to 0,
        /// the card is also moved to the last sibling so it draws above the other cards under the
        /// same parent.
        /// </summary>
        public int value = -1;

        #endregion

        /// <summary>
        /// With the default flags both lookup groups run: FillPanelProgramAndTraining, which also
        /// calls FillBird, and then FillOnlyPanelProgram. With (false, true) only the program texts
        /// are found and every bird field stays null. With (false, false) only FillBird runs.
        /// isUpgrade only matters when FillBird runs.
        /// </summary>
        public BirdsPanel(GameObject PanelBird, bool isHavePanelProgramAndTraining = true, bool isOnlyHavePanelProgram = true, bool isUpgrade = false)
        {
            // Stored before any lookup because GetTransform, SetActive and every animation
            // callback go through this reference.
            _panelBird = PanelBird;
            if (isHavePanelProgramAndTraining)
            {
                FillPanelProgramAndTraining(PanelBird, isUpgrade);
            }
            if (isOnlyHavePanelProgram)
            {
                FillOnlyPanelProgram(PanelBird);
            }
            if (!isHavePanelProgramAndTraining && !isOnlyHavePanelProgram)
            {
                FillBird(PanelBird, isUpgrade);
            }
        }


        public Vector3 GetTransform()
        {
            return _panelBird.transform.localPosition;
        }

        /// <summary>
        /// Picks the alpha mode from current against target. Mode 0 means the card is fainter and
        /// fades in while it slides, mode 1 means it is brighter and fades out while it slides, and
        /// mode 2 means the alphas are equal. In mode 2 the card does not slide: MoveAlphaPanel
        /// fades it out, jumps it to the target, then fades it back in. Example: current 1, target
        /// 0.5 gives mode 1, so MovePanel calls SetAlpha(1, 0.5) and alpha drops by 0.01 per tick.
        /// </summary>
        public void TransformPanel(Position pos, int value)
        {
            move = true;
            int alpha = 0;
            if (_Panel_Bird.alpha < pos.alpha)
            {
                alpha = 0;
            }
            else if (_Panel_Bird.alpha > pos.alpha)
            {
                alpha = 1;
            }
            else
            {
                alpha = 2;
            }
            if (alpha != 2)
            {
                MM_Client.TimerManager.AddTimer(MovePanel, new object[] { pos, alpha }, 0.01f, true);
            }
            else
            {
                MM_Client.TimerManager.AddTimer(MoveAlphaPanel, new object[] { pos, 1 }, 0.01f, true);
            }


            // Assigned after the timer is registered; the timer's first tick still sees the new
            // value because the callbacks never read it.
            this.value = value;
            if (value == 0)
                _panelBird.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Each tick moves 15% of the remaining distance and 8% of the remaining scale gap, so the
        /// card slows down as it nears the target. Example: from 100 units away, 0.85^n·100 ≤ 1
        /// gives n = 29 ticks before SetMove snaps it. Scale and alpha may still be short of their
        /// targets at that point and are snapped there too.
        /// </summary>
        private void MovePanel(object[] param)
        {
            // A destroyed GameObject compares equal to null in Unity, so a card destroyed
            // mid-animation stops its own timer here instead of throwing.
            if (_panelBird != null)
            {
                Position pos = (Position)param[0];

                _panelBird.transform.localPosition = Vector3.Lerp(_panelBird.transform.localPosition, pos.Pos, 0.15f);

                _panelBird.transform.localScale = Vector3.Lerp(_panelBird.transform.localScale, pos.Scele, 0.08f);

                // param[1] is the boxed 0 or 1 mode chosen in TransformPanel. Mode 2 never reaches
                // this callback.
                SetAlpha((int)param[1], pos.alpha);

                if (Vector3.Distance(_panelBird.transform.localPosition, pos.Pos) <= 1f)
                {
                    SetMove(pos);
                }
            }
            else
            {
                MM_Client.TimerManager.StopTimer(MovePanel);
            }
        }

        /// <summary>
        /// Ends any animation at once by writing the final position, scale and alpha and stopping
        /// both timer callbacks. It is public, so it can also cancel a slide that is still running.
        /// </summary>
        public void SetMove(Position pos)
        {
            move = false;
            _panelBird.transform.localPosition = pos.Pos;
            _panelBird.transform.localScale = pos.Scele;
            _Panel_Bird.alpha = pos.alpha;

            MM_Client.TimerManager.StopTimer(MovePanel);
            MM_Client.TimerManager.StopTimer(MoveAlphaPanel);
        }


        /// <summary>
        /// Runs in two phases keyed by param[1]. Phase 1 lowers alpha by 0.01 per tick until it
        /// reaches 0 or below. Phase 0 raises it again until it reaches pos.alpha, then writes the
        /// final state and clears move. Example: alpha 1 with target 1 takes about 100 ticks out
        /// and 100 ticks back in.
        /// </summary>
        private void MoveAlphaPanel(object[] param)
        {
            if (_panelBird == null)
            {
                MM_Client.TimerManager.StopTimer(MoveAlphaPanel);
                return;
            }
            if ((int)param[1] == 1)
            {
                Position pos = (Position)param[0];

                if (_Panel_Bird.alpha <= 0)
                {
                    // Bird data is refreshed while the card is fully transparent, so the content
                    // swap is not seen. The timer is then stopped and registered again with phase
                    // 0, because the same callback is reused with new parameters. The position
                    // jump also happens while the card is invisible.
                    MM_Client.PlayerManager.RefreshBirds();
                    MM_Client.TimerManager.StopTimer(MoveAlphaPanel);
                    MM_Client.TimerManager.AddTimer(MoveAlphaPanel, new object[] { pos, 0 }, 0.01f, true);
                    _panelBird.transform.localPosition = pos.Pos;
                    _panelBird.transform.localScale = pos.Scele;
                }
                else
                {
                    // Fades toward 0 using the same step rule that MovePanel uses.
                    SetAlpha(1, 0);
                }
            }
            else
            {
                Position pos = (Position)param[0];
                if (_Panel_Bird.alpha >= pos.alpha)
                {
                    move = false;
                    MM_Client.TimerManager.StopTimer(MoveAlphaPanel);
                    _panelBird.transform.localPosition = pos.Pos;
                    _panelBird.transform.localScale = pos.Scele;
                    _Panel_Bird.alpha = pos.alpha;
                }
                else
                {
                    SetAlpha(0, pos.alpha);
                }
            }
        }

        /// <summary>
        /// Mode 0 raises alpha and mode 1 lowers it, in steps of 0.01. Once alpha has passed the
        /// target, it is set exactly to the target. Example in mode 0 with target 0.5: 0.495
        /// becomes 0.505, and the next call sets 0.5. The parameter named value hides the field of
        /// the same name inside this method.
        /// </summary>
        private void SetAlpha(int value, float alpha)
        {
            if (value == 0)
            {
                if (_Panel_Bird.alpha <= alpha)
                {
                    _Panel_Bird.alpha += 0.01f;
                }
                else
                {
                    _Panel_Bird.alpha = alpha;
                }
            }
            else
            {
                if (_Panel_Bird.alpha >= alpha)
                {
                    _Panel_Bird.alpha -= 0.01f;
                }
                else
                {
                    _Panel_Bird.alpha = alpha;
                }
            }
        }

        /// <summary>
        /// The float casts avoid integer division. Example: 30 of 120 shows "30/120", fill 0.25,
        /// and the slider and heart get the same colour from Bird.GetColor. A max of 0 gives an
        /// Infinity or NaN fill under float division.
        /// </summary>
        public void SetHP(int current, int max)
        {
            _textBirdLife.text = current + "/" + max;
            _hPSlider.fillAmount = (float)current / (float)max;
            _hPSlider.color = Bird.GetColor(_hPSlider.fillAmount);
            _heartDamaged.color = Bird.GetColor(_hPSlider.fillAmount);
        }

        /// <summary>
        /// Tournament-standing version. Overall is the sum of the four stats. All ten sponsor slots
        /// are cleared, and the card is forced to the available look without checking reservation.
        /// Program and training panels are left untouched.
        /// </summary>
        public void SetBirdStat(TournStandingPlayer standingsPlayer)
        {
            _textBirdName.text = standingsPlayer.birdname;
            _textBirdValue.text = standingsPlayer.lvl.ToString();
            _textBirdScore.text = GetOverall(standingsPlayer.speed, standingsPlayer.power, standingsPlayer.endurance, standingsPlayer.accuracy);
            _textWBirdValue.text = standingsPlayer.birdWins.ToString();
            _textLBirdValue.text = standingsPlayer.birdLoose.ToString();
            _textDBirdValue.text = standingsPlayer.kos.ToString();
            SetHP(standingsPlayer.currentHP, standingsPlayer.power);

            _birdIconsPanel.SetBirdsIcons(standingsPlayer);
            for (int i = 0; i < Sponsor.Length; i++)
            {
                Sponsor[i].SwitchOffAll();
            }
            _imageBirdGridOn.GetComponent<CanvasGroup>().alpha = 1;
            _imageBirdGridOff.SetActive(false);
        }

        /// <summary>
        /// Example: 10 + 20 + 30 + 40 returns "100".
        /// </summary>
        string GetOverall(int speed, int power, int endurance, int accuracy)
        {
            return (speed + power + endurance + accuracy).ToString();
        }

        /// <summary>
        /// The full refresh from a Bird. When programm is false, the program panel and the training
        /// switch are skipped. Sponsors, reservation overlay and upgrade button are always
        /// refreshed after the stats and icons.
        /// </summary>
        public void SetBirdStat(Bird bird, int value = -1, bool programm = true, bool isReserved = false)
        {
            if (value != -1)
            {
                this.value = value;
            }
            _textBirdName.text = bird.birdName;
            _textBirdValue.text = bird.birdLevel.ToString();
            _textBirdScore.text = bird.overallRating.ToString();
            _textWBirdValue.text = bird.win.ToString();
            _textLBirdValue.text = bird.lose.ToString();
            _textDBirdValue.text = bird.kos.ToString();
            SetHP(bird.currentHealth, bird.maxHealth);
            birdType = (int)bird.birdType;
            // Enum comparison by underlying value. SetProgram also requires type ≤ HEN before it
            // strips Special moves, so both conditions must hold.
            bool removeSpecial = bird.birdType < Enumerators.BirdType.SHAMO ? true : false;
            if (programm)
            {
                SetProgram(bird.program, removeSpecial, (int)bird.birdType);
                CheckTraining(bird);
            }
            _birdIconsPanel.SetBirdsIcons(bird);
            SetCurrentValueOfAvaliableSponsors(bird);
            CheckReserved(bird, isReserved);
            CheckUpgradeBird(bird);
        }

        /// <summary>
        /// Same as the Bird overload, but the win, loss and KO counts come from the caller rather
        /// than the bird. The program and training panels are not touched.
        /// </summary>
        public void SetBirdStat(Bird bird, int w, int l, int kos, bool isReserved = false)
        {
            _textBirdName.text = bird.birdName;
            _textBirdValue.text = bird.birdLevel.ToString();
            _textBirdScore.text = bird.overallRating.ToString();
            _textWBirdValue.text = w.ToString();
            _textLBirdValue.text = l.ToString();
            _textDBirdValue.text = kos.ToString();
            SetHP(bird.currentHealth, bird.maxHealth);
            birdType = (int)bird.birdType;
            _birdIconsPanel.SetBirdsIcons(bird);
            SetCurrentValueOfAvaliableSponsors(bird);
            CheckReserved(bird, isReserved);
            CheckUpgradeBird(bird);
        }

        /// <summary>
        /// Does nothing unless the card was built with isUpgrade. It shows the button's parent only
        /// when the bird reports it is ready and its level is not 10.
        /// </summary>
        private void CheckUpgradeBird(Bird bird)
        {
            if (_buttonUpgrade != null)
            {
                if (bird.IsBirdReadyToUpgrade() && bird.birdLevel != 10)
                {
                    _buttonUpgrade.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    _buttonUpgrade.transform.parent.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Shows either the training panel or the program panel. skillUpdating is filled in the
        /// order speed, power, endurance, accuracy, and GetAllFc, GetMaxTime and
        /// OnClickButtonInstant all read that array. The time text is left for UpdateProgressTimer
        /// to write.
        /// </summary>
        private void CheckTraining(Bird bird)
        {
            if (bird.IsTrainingInProgress())
            {
                _panelProgram.SetActive(false);
                _panelTraining.SetActive(true);
                skillUpdating = new SkillUpdatingData[] { bird.skillUpdatingSpeed, bird.skillUpdatingPower, bird.skillUpdatingEndur, bird.skillUpdatingAccuracy };
                _textFcScore.text = GetAllFc().ToString();
            }
            else
            {
                _panelProgram.SetActive(true);
                _panelTraining.SetActive(false);
            }
        }

        /// <summary>
        /// Rebuilds the four entries on every call so the figures track the bird's current data. It
        /// shows the remaining time of the training that finishes last, and the current instant
        /// cost. A bird not in training leaves the texts unchanged.
        /// </summary>
        public void UpdateProgressTimer(Bird bird)
        {
            if (bird.IsTrainingInProgress())
            {
                skillUpdating = new SkillUpdatingData[] { bird.skillUpdatingSpeed, bird.skillUpdatingPower, bird.skillUpdatingEndur, bird.skillUpdatingAccuracy };
                _textTime.text = skillUpdating[GetMaxTime()].GetTrainingTime();
                _textFcScore.text = GetAllFc().ToString();
            }
        }

        /// <summary>
        /// Adds up GetFcForTrain only over entries whose training is running. skillUpdating must
        /// already be set by CheckTraining or UpdateProgressTimer.
        /// </summary>
        int GetAllFc()
        {
            int fc = 0;
            for (int i = 0; i < skillUpdating.Length; i++)
            {
                if (skillUpdating[i].isTrainingInProgress)
                {
                    fc += skillUpdating[i].GetFcForTrain();
                }
            }
            return fc;
        }

        /// <summary>
        /// Starts with index 0 and switches to any running entry whose finish date is later than
        /// the current pick. Example: finish times 3, 7 and 5 minutes, all running, return 1.
        /// </summary>
        int GetMaxTime()
        {
            int time = 0;
            for (int i = 0; i < skillUpdating.Length; i++)
            {
                if (skillUpdating[i].isTrainingInProgress)
                {
                    if (skillUpdating[time].trainingFinshDate < skillUpdating[i].trainingFinshDate)
                    {
                        time = i;
                    }
                }
            }
            return time;
        }

        /// <summary>
        /// The unavailable overlay is only shown when the caller asks for the reservation check and
        /// the bird has a reservation other than NONE. In that case the card is dimmed to 0.5, and
        /// the label's text, position and size are reset each time.
        /// </summary>
        private void CheckReserved(Bird bird, bool isReserved)
        {
            if (isReserved && bird.isReserved != Enumerators.Reserved.NONE)
            {
                _imageBirdGridOn.GetComponent<CanvasGroup>().alpha = 0.5f;
                _imageBirdGridOff.SetActive(true);
                Text text = _imageBirdGridOff.transform.Find("Text_Unavailable").GetComponent<Text>();
                if (bird.isReserved == Enumerators.Reserved.IN_A_TOURNAMENT)
                {
                    text.text = "<color=yellow>IN A TOURNAMENT</color>";
                }
                else
                {
                    text.text = "<color=yellow>PENDING INVITE-A-FIGHT CHALLENGE</color>";
                }
                text.transform.localPosition = Vector2.zero;
                text.GetComponent<RectTransform>().sizeDelta = new Vector2(170, 55);
            }
            else
            {
                _imageBirdGridOn.GetComponent<CanvasGroup>().alpha = 1;
                _imageBirdGridOff.SetActive(false);
            }
        }

        /// <summary>
        /// A null program shows placeholder texts. Otherwise a new FightProgramm is built from the
        /// given one, and only that new object is trimmed and calculated.
        /// </summary>
        public void SetProgram(FightProgramm FightProgram, bool removeType = true, int type = -1)
        {
            if (FightProgram == null)
            {
                _textProgramName.text = "PROGRAM NAME";
                _textEnergyScore.text = "0";
                _textMovesScore.text = "0";
                _textWProgramValue.text = "0";
                _textLProgramValue.text = "0";
                _textDProgramValue.text = "0";
                _chanceOFHead.text = "0%";
                _chanceOfBody.text = "0%";
            }
            else
            {
                // A type of -1 means the type comes from the player's current bird rather than
                // from a caller.
                type = (int)(type == -1 ? MM_Client.PlayerManager.GetCurrentBird.birdType : (Enumerators.BirdType)type);
                FightProgramm fp = new FightProgramm(FightProgram);
                if (removeType)
                {
                    if (type <= (int)Enumerators.BirdType.HEN)
                    {
                        // Stepping i back after RemoveAt re-checks the element that moved into the
                        // freed index. Example: [N, S, S, N] becomes [N, N] without skipping the
                        // second S.
                        for (int i = 0; i < fp.moves.Count; i++)
                        {
                            if (fp.moves[i].type == Enumerators.MoveType.Special)
                            {
                                fp.moves.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                }

                // Runs after the trim, so the move count and the totals shown below are taken from
                // the remaining moves.
                fp.CalculateProgram((Enumerators.BirdType)type);
                _textProgramName.text = fp.fpName;
                _textEnergyScore.text = fp.totalEnergyCost.ToString();
                _textMovesScore.text = fp.moves.Count.ToString();
                _textWProgramValue.text = fp.win.ToString();
                _textLProgramValue.text = fp.lose.ToString();
                _textDProgramValue.text = fp.kos.ToString();
                _chanceOFHead.text = string.Format("{0}%", fp.chanceOFHead);
                _chanceOfBody.text = string.Format("{0}%", fp.chanceOfBody);
            }
        }

        /// <summary>
        /// Transform.Find returns null for a missing path, so a prefab without any of these
        /// children throws here. The W/L/KO labels and values are given fixed positions, sizes and
        /// fonts after lookup, which overrides whatever the prefab had.
        /// </summary>
        private void FillBird(GameObject PanelBird, bool isUpgrade)
        {
            _imageBirdGridOff = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOff").gameObject;
            _imageBirdGridOn = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn").gameObject;
            if (isUpgrade)
            {
                _buttonUpgrade = PanelBird.transform.Find("Panel_Bird/Panel_Upgrade/Button_Upgrade").GetComponent<Button>();
                _buttonUpgrade.onClick.AddListener(OnClickButtonUpgrade);
            }
            _panelSponsors = PanelBird.transform.Find("Panel_Bird/Panel_Sponsors").gameObject;
            _Panel_Bird = PanelBird.GetComponent<CanvasGroup>();
            _textBirdName = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Text_BirdName").GetComponent<Text>();
            _textBirdValue = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Text_BirdValue").GetComponent<Text>();
            _textBirdScore = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Text_BirdScore").GetComponent<Text>();
            _textWBirdValue = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Text_WBirdValue").GetComponent<Text>();
            _textLBirdValue = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Text_LBirdValue").GetComponent<Text>();
            _textDBirdValue = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Text_DBirdValue").GetComponent<Text>();

            _textDBird = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Text_DBird").GetComponent<Text>();
            _textLBird = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Text_LBird").GetComponent<Text>();
            _textWBird = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Text_WBird").GetComponent<Text>();
            _textWBird.text = "W";
            _textLBird.text = "L";
            _textDBird.text = "KOs";
            _textWBirdValue.text = "0";
            _textLBirdValue.text = "0";
            _textDBirdValue.text = "0";
            _textWBird.rectTransform.localPosition = new Vector2(-90f, -123f);
            _textWBird.rectTransform.sizeDelta = new Vector2(45, 35);
            _textLBird.rectTransform.localPosition = new Vector2(-25f, -123f);
            _textLBird.rectTransform.sizeDelta = new Vector2(45, 45);
            _textDBird.rectTransform.localPosition = new Vector2(50f, -123f);
            _textDBird.rectTransform.sizeDelta = new Vector2(55.8f, 50.7f);
            _textWBirdValue.rectTransform.localPosition = new Vector2(-54.1f, -123f);
            _textWBirdValue.rectTransform.sizeDelta = new Vector2(43.6f, 45);
            _textWBirdValue.fontSize = 26;
            _textWBirdValue.resizeTextMaxSize = 26;
            _textWBirdValue.alignment = TextAnchor.MiddleLeft;
            _textLBirdValue.rectTransform.localPosition = new Vector2(6.7f, -123f);
            _textLBirdValue.rectTransform.sizeDelta = new Vector2(43.9f, 45);
            _textLBirdValue.fontSize = 26;
            _textLBirdValue.resizeTextMaxSize = 26;
            _textLBirdValue.alignment = TextAnchor.MiddleLeft;
            _textDBirdValue.rectTransform.localPosition = new Vector2(92.57f, -123f);
            _textDBirdValue.rectTransform.sizeDelta = new Vector2(41.75f, 45);
            _textDBirdValue.fontSize = 26;
            _textDBirdValue.resizeTextMaxSize = 26;
            _textDBirdValue.alignment = TextAnchor.MiddleLeft;
            _textBirdLife = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Text_BirdLife").GetComponent<Text>();
            _panelBirdImages = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Image_BirdMaskOn/Panel_BirdsImages").gameObject;
            _hPSlider = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Image_BlueSlider").GetComponent<Image>();
            _heartDamaged = PanelBird.transform.Find("Panel_Bird/Image_BirdGridOn/Image_HeartIcon/Image").GetComponent<Image>();
            // Child names are Panel_Sponsor1 to Panel_Sponsor10, stored at indices 0 to 9.
            for (int i = 1; i <= 10; i++)
            {
                Sponsor[i - 1] = new SponsorsPanel(PanelBird.transform.Find("Panel_Bird/Panel_Sponsors/Panel_Sponsor" + i).gameObject);
            }

            // The gem sprites are read from the first five sponsor slots before any SetSprite
            // call. Their prefab images therefore decide which sprite each sponsor type gets.
            _redGem = Sponsor[0].GetSprite();
            _yellowGem = Sponsor[1].GetSprite();
            _greenGem = Sponsor[2].GetSprite();
            _blueGem = Sponsor[3].GetSprite();
            _purpurGem = Sponsor[4].GetSprite();

            _birdIconsPanel = new BirdIconsPanel(_panelBirdImages);
        }

        /// <summary>
        /// Ten slots, filled by FillBird. A bird with more than ten sponsors would index past the
        /// end in SetCurrentValueOfAvaliableSponsors.
        /// </summary>
        SponsorsPanel[] Sponsor = new SponsorsPanel[10];
               
        /// <summary>
        /// Clears all slots first, so a bird with fewer sponsors than the last one shown leaves no
        /// stale gems behind. Sponsor i goes to slot i.
        /// </summary>
        private void SetCurrentValueOfAvaliableSponsors(Bird currentBird)
        {
            for (int i = 0; i < Sponsor.Length; i++)
            {
                Sponsor[i].SwitchOffAll();
            }

            for (int i = 0; i < currentBird.sponosrs.Count; i++)
            {
                Sponsor[i].SetSprite(GemTypeConverter(currentBird.sponosrs[i].type), currentBird.sponosrs[i]);
            }
        }

        /// <summary>
        /// Refreshes from the player's current bird, not necessarily the bird last passed to
        /// SetBirdStat.
        /// </summary>
        public void UpdateSponsorData()
        {
            SetCurrentValueOfAvaliableSponsors(MM_Client.PlayerManager.GetCurrentBird);
        }

        /// <summary>
        /// Any type not listed falls back to the red gem.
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

        /// <summary>
        /// Training lookups and the instant-button listener come first, then FillBird. Every card
        /// with a training panel therefore also has the bird fields.
        /// </summary>
        private void FillPanelProgramAndTraining(GameObject PanelBird, bool isUpgrade)
        {
            _panelTraining = PanelBird.transform.Find("Panel_Training").gameObject;
            _panelProgram = PanelBird.transform.Find("Panel_Program").gameObject;
            _textTime = PanelBird.transform.Find("Panel_Training/Text_Time").GetComponent<Text>();
            _textFcScore = PanelBird.transform.Find("Panel_Training/Button_Instant/Text_FcScore").GetComponent<Text>();
            _buttonInstant = PanelBird.transform.Find("Panel_Training/Button_Instant").GetComponent<Button>();
            _buttonInstant.onClick.AddListener(OnClickButtonInstant);
            FillBird(PanelBird, isUpgrade);
        }

        /// <summary>
        /// Only the program panel's texts are found here; _panelProgram itself is set in
        /// FillPanelProgramAndTraining. Label layout and fonts are fixed in the same way as in
        /// FillBird.
        /// </summary>
        private void FillOnlyPanelProgram(GameObject PanelBird)
        {
            _textProgramName = PanelBird.transform.Find("Panel_Program/Text_ProgramName").GetComponent<Text>();
            _textEnergyScore = PanelBird.transform.Find("Panel_Program/Text_EnergyScore").GetComponent<Text>();
            _textMovesScore = PanelBird.transform.Find("Panel_Program/Text_MovesScore").GetComponent<Text>();
            _textWProgramValue = PanelBird.transform.Find("Panel_Program/Text_WProgramValue").GetComponent<Text>();
            _textLProgramValue = PanelBird.transform.Find("Panel_Program/Text_LProgramValue").GetComponent<Text>();
            _textDProgramValue = PanelBird.transform.Find("Panel_Program/Text_DProgramValue").GetComponent<Text>();
            _textWProgram = PanelBird.transform.Find("Panel_Program/Text_W").GetComponent<Text>();
            _textLProgram = PanelBird.transform.Find("Panel_Program/Text_L").GetComponent<Text>();
            _textDProgram = PanelBird.transform.Find("Panel_Program/Text_D").GetComponent<Text>();
            _chanceOFHead = PanelBird.transform.Find("Panel_Program/Text_Coco1Percent").GetComponent<Text>();
            _chanceOfBody = PanelBird.transform.Find("Panel_Program/Text_Coco2Percent").GetComponent<Text>();
            _textWProgram.text = "W";
            _textLProgram.text = "L";
            _textDProgram.text = "KOs";
            _textWProgramValue.text = "0";
            _textLProgramValue.text = "0";
            _textDProgramValue.text = "0";
            _textWProgram.rectTransform.localPosition = new Vector2(-100f, -31.5f);
            _textWProgram.rectTransform.sizeDelta = new Vector2(40.8f, 43.8f);
            _textLProgram.rectTransform.localPosition = new Vector2(-26f, -31.5f);
            _textLProgram.rectTransform.sizeDelta = new Vector2(40.8f, 43.8f);
            _textDProgram.rectTransform.localPosition = new Vector2(53.5f, -31.5f);
            _textDProgram.rectTransform.sizeDelta = new Vector2(60, 45f);
            _textWProgramValue.rectTransform.localPosition = new Vector2(-60f, -30f);
            _textWProgramValue.rectTransform.sizeDelta = new Vector2(44f, 45f);
            _textWProgramValue.fontSize = 31;
            _textWProgramValue.resizeTextMaxSize = 31;
            _textWProgramValue.alignment = TextAnchor.MiddleLeft;
            _textLProgramValue.rectTransform.localPosition = new Vector2(3.85f, -30f);
            _textLProgramValue.rectTransform.sizeDelta = new Vector2(42.4f, 45f);
            _textLProgramValue.fontSize = 31;
            _textLProgramValue.resizeTextMaxSize = 31;
            _textLProgramValue.alignment = TextAnchor.MiddleLeft;
            _textDProgramValue.rectTransform.localPosition = new Vector2(103.3f, -30f);
            _textDProgramValue.rectTransform.sizeDelta = new Vector2(43.4f, 45f);
            _textDProgramValue.fontSize = 31;
            _textDProgramValue.resizeTextMaxSize = 31;
            _textDProgramValue.alignment = TextAnchor.MiddleLeft;
        }

        public void SetActive(bool value)
        {
            _panelBird.SetActive(value);
        }

        /// <summary>
        /// The price is the sum for running trainings. When the player's FC is too low, an error
        /// popup appears and nothing changes. Otherwise SpeedUpTraining is called on all four
        /// entries, the training popup checks the current bird's notification, FC is deducted, and
        /// the small-scroll popup plays its particle if it exists.
        /// </summary>
        void OnClickButtonInstant()
        {
            var neededFc = GetAllFc();

            if (neededFc > MM_Client.PlayerManager.GetPlayerData.FC)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NOT_ENOUGH_FC);
                return;
            }
            for (int i = 0; i < skillUpdating.Length; i++)
            {
                skillUpdating[i].SpeedUpTraining();
            }
            ((TrainingPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TRAINING)).CheckPushNatification(MM_Client.PlayerManager.GetCurrentBird);
            MM_Client.PlayerManager.ChangeFCCount(-neededFc);
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Large_Purchase_Tap);
            ChooseBirdSmallScrollPopUp smallScrollPopUp = (ChooseBirdSmallScrollPopUp)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL);
            if (smallScrollPopUp != null)
            {
                smallScrollPopUp.ActivateInstanceParticle();
            }
        }

        /// <summary>
        /// Starts the click animation and sound, then waits 0.2 s before changing state, so the
        /// animation is visible first.
        /// </summary>
        private void OnClickButtonUpgrade()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonUpgrade.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickUpgradeCont, null, 0.2f);
        }

        /// <summary>
        /// Changes state only if the button reference still exists when the delayed call fires.
        /// </summary>
        void OnClickUpgradeCont(object[] param)
        {
            if (_buttonUpgrade != null)
            {
                MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_TRAINING_UPGRADE);
            }
        }

        #region AdditionalVariable

        GameObject _panelProgram;
        GameObject _panelTraining;
        GameObject _imageBirdGridOff;
        GameObject _imageBirdGridOn;
        GameObject _panelBird;
        GameObject _panelBirdImages;
        GameObject _panelSponsors;
        /// <summary>
        /// The CanvasGroup on the card root whose alpha the animations step. It is only set by
        /// FillBird.
        /// </summary>
        CanvasGroup _Panel_Bird;
        Text _textProgramName;
        Text _textEnergyScore;
        Text _textMovesScore;
        Text _textWProgramValue;
        Text _textWProgram;
        Text _textLProgramValue;
        Text _textLProgram;
        Text _textDProgramValue;
        Text _textDProgram;
        Text _chanceOFHead;
        Text _chanceOfBody;
        Text _textTime;
        Text _textFcScore;
        Text _textBirdName;
        Text _textBirdValue;
        Text _textBirdScore;
        Text _textWBird;
        Text _textWBirdValue;
        Text _textLBird;
        Text _textLBirdValue;
        Text _textDBird;
        Text _textDBirdValue;
        Text _textBirdLife;
        Sprite _redGem;
        Sprite _yellowGem;
        Sprite _greenGem;
        Sprite _purpurGem;
        Sprite _blueGem;
        Image _heartDamaged;
        Image _hPSlider;
        Button _buttonInstant;
        Button _buttonUpgrade;
        /// <summary>
        /// Bird type as an int, written by both SetBirdStat(Bird ...) overloads.
        /// </summary>
        public int birdType = 0;
        /// <summary>
        /// Set by TransformPanel and cleared when SetMove or the fade-in phase finishes.
        /// </summary>
        public bool move = false;
        /// <summary>
        /// Four entries in speed, power, endurance, accuracy order. It stays null until
        /// CheckTraining or UpdateProgressTimer sees a bird in training.
        /// </summary>
        SkillUpdatingData[] skillUpdating;
        BirdIconsPanel _birdIconsPanel;

        #endregion
    }
}
