/*
 * Drives a client-side bird fight from a precomputed BattleProgram, and holds the navigation and
 * title-income state around it. A fight is set up in order: CalculationOfTheWinner builds the
 * program and its rewards, Refresh spawns and places both bird models and hooks their animation
 * events, and StartBattle resets the playback cursors. Update then calls UpdateBattle, which
 * advances a clock, plays due operations through ActionBattle and Aiming into animator parameters
 * and projectile Moover components, and moves and turns the birds toward each other. Landed hits
 * come back through GetDamage, and CheckWiner ends the fight with destruction or a slow-motion KO
 * before WaitKO shows the result or returns to the menu. Separately, CalculateGold and the
 * timer-driven UpdateBanks grow the cash bank of titles the local player holds.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace CockFighter.Client
{
    public partial class GameManager : IGameManager, IService
    {
        /// <summary>
        /// onNextMove is raised by CheckEnergy with the index of the player's upcoming operation;
        /// onDamage is raised by Damage with the side, the damage and the ko flag.
        /// </summary>
        public event ChangeEvents onNextMove;
        public event DamageEvents onDamage;

        /// <summary>
        /// Half-width of the arena square: CheckPosition only moves a bird while both |x| and |z|
        /// of its current position are below this value, so a bird standing at x = 46 is no longer
        /// moved by the charge, lerp or walk steps.
        /// </summary>
        public static int restrictionMovement = 45;
        public Vector2 lastCoordinates { get; set; }

        public bool IsReplay { get; set; }

        public bool IsFight{ get; set; }

        public bool IsOpenCash { get; set; }

        //lock slide for unlock globe
        public bool isLockSwipeForGlobe { get; set; }

        public bool IsUpgradeEvent { get; set; }

        /// <summary>
        /// Until the player's tutorial is complete, the getter ignores the stored value and returns
        /// 0, so every colony lookup made through it during the tutorial, including those in
        /// CalculationOfTheWinner, uses colony 0.
        /// </summary>
        public int EnteredColonyID
        {
            get
            {
                if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                    return ententerColonyID;
                else
                    return 0;
            }
            set
            {
                ententerColonyID = value;
            }
        }

        /// <summary>
        /// Pages for ShowLastPages to show again, in order. The list is created in Init, so
        /// SetLastPages, ClearLastState and GetLastPagesCount need Init to have run first.
        /// </summary>
        public List<Enumerators.UIElementEnum> lastPage;
        /// <summary>
        /// Application state that ChangeLastState returns to; ClearLastState resets it to NONE.
        /// </summary>
        public Enumerators.ApplicationState lastState;

        private int ententerColonyID  ;

        public Enumerators.ApplicationState GetLastState()
        {
            return lastState;
        }

        public int GetLastPagesCount() 
        {
            return lastPage.Count ;
        }

        /// <summary>
        /// Like EnteredColonyID, this returns a fixed title index, 8, while the tutorial is
        /// incomplete and the stored value afterwards. That index must exist in the colony's titles
        /// array, or the lookups in CalculationOfTheWinner throw.
        /// </summary>
        public int EnteredTitle
        {
            get 
            {
                if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                    return enteredTitle;
                else
                    return 8;
            }
            set
            {
                enteredTitle = value;
            }
        }

        private int enteredTitle;

        /// <summary>
        /// Precomputed fight script. Refresh, ActionBattle, CheckEnergy and CheckWiner all
        /// dereference it, so CalculationOfTheWinner or the BattleProgram setter must set it before
        /// Refresh runs.
        /// </summary>
        private BattleProgram _battleProgram;

        /// <summary>
        /// Bird shown on the player side. Refresh picks which of the program's two birds goes here,
        /// and ActionBattle sends an operation to this side when its bird field equals this bird's
        /// ownerName.
        /// </summary>
        private Bird _birdPlayer;
        private Bird _birdOpponent;

        /// <summary>
        /// Refresh fills both values from maxHealth. Damage reads the value for the side that was
        /// hit to form the fraction shown with the hit text.
        /// </summary>
        private int _playerHealth;
        private int _oppHealth;

        /// <summary>
        /// Battle camera. Refresh replaces it with the object at Camera/Pivot/CameraBattle, and
        /// MoveCameraToKO re-parents it for the KO view.
        /// </summary>
        public GameObject cameraGO;
        Transform _cameraTarget;

        public Animator animatorPlayer;
        public Animator animatorOpponent;

        /// <summary>
        /// True while operations are being played back. StartBattle sets it, and CheckWiner and the
        /// timeout in UpdateBattle clear it.
        /// </summary>
        private bool _isFightStart = false;
        /// <summary>
        /// Index of the next operation ActionBattle will execute. It advances only when the
        /// operation's time has come and its bird is not stunned, and reaching operations.Count
        /// starts the idle countdown in UpdateBattle.
        /// </summary>
        private int i = 0;
        /// <summary>
        /// Look-ahead cursor that CheckEnergy uses for the opponent's next operation. ActionBattle
        /// steps it past the player's operations and past already-due operations, up to two steps
        /// per frame.
        /// </summary>
        private int j = 0;
        /// <summary>
        /// Same look-ahead as j, but for the player's operations; CheckEnergy passes this index to
        /// onNextMove.
        /// </summary>
        private int g = 0;
        /// <summary>
        /// Seconds since StartBattle, scaled by Time.timeScale, compared against each operation's
        /// timeActivate and timeActivateEnergy.
        /// </summary>
        private float _time = 0;

        /// <summary>
        /// Number of times CheckWiner has run its draw branch. The first draw call only counts; the
        /// second ends the fight with a double KO.
        /// </summary>
        private int _drawCount = 0;

        /// <summary>
        /// Set by Aiming when a melee operation with a non-miss first hit starts, which lets
        /// CheckPosition close to 2 units instead of 6. Damage clears it when a hit with the small
        /// bird's melee damage lands.
        /// </summary>
        private bool playerMeleeHit = false;
        private bool oppMeleeHit = false ;

        /// <summary>
        /// Non-null only during a KO finish. CheckKO treats it as the signal to ramp Time.timeScale
        /// back up, and MoveCameraToKO parents the camera under its KO camera point.
        /// </summary>
        private ParticlesTransform koBirdParticles = null;
        /// <summary>
        /// Seconds spent after every operation has been executed; more than 5 ends the fight
        /// through CheckWiner.
        /// </summary>
        public float waitTimer = 0;

        /// <summary>
        /// Targets handed to MoveTo on dodges and hits; CheckPosition lerps each bird toward its
        /// target. StartBattle sets both to the birds' start positions, so nothing moves at first.
        /// </summary>
        Vector3 opponentMoveTo = new Vector3();
        Vector3 playerMoveTo = new Vector3();

        /// <summary>
        /// CheckPosition writes the bird's position here when it stops within targetDistance of the
        /// other bird; StartBattle seeds both with the start positions.
        /// </summary>
        Vector3 opponentMoveToPlayer = new Vector3();
        Vector3 playerMoveToOpponent = new Vector3();

        float _speed = 0;

        /// <summary>
        /// Every Rigidbody and Collider under each bird's animator, collected in Refresh.
        /// DestroyBird enables the colliders, and WaitDestruction releases the rigidbodies one per
        /// call.
        /// </summary>
        List<Rigidbody> _playerDestructionRigids;
        List<Rigidbody> _opponentDestructionRigids;

        List<Collider> _playerDestructionColliders;
        List<Collider> _opponentDestructionColliders;

        /// <summary>
        /// Seconds each bird has been stunned. CalculateStun ends the stun once the count reaches
        /// BattleProgram.stunTime, and Damage restarts it at 0 on a new stun.
        /// </summary>
        private float stunTimerP = 0;
        private float stunTimerO = 0;

        /// <summary>
        /// While a stun flag is set, ActionBattle holds back that bird's next operation, MoveBirds
        /// stops turning it, and CheckPosition stops walking it.
        /// </summary>
        private bool isStunPlayer;
        private bool isStunOpponent;

        public Bird[] birdsForWager { get; set; }
        public Bird enemyBirdForFight { get; set; }
        public BattleProgram BattleProgram
        {
            get
            {
                return _battleProgram;
            }
            set
            {
                _battleProgram = value;
            }
        }

        public Bird BirdPlayer
        {
            get
            {
                return _birdPlayer;
            }
            set
            {
                _birdPlayer = value;
            }
        }

        public Bird BirdOpponent
        {
            get
            {
                return _birdOpponent;
            }
            set
            {
                _birdOpponent = value;
            }
        }

        public int PlayerHealth
        {
            get
            {
                return _playerHealth;
            }

            set
            {
                _playerHealth = value;
            }
        }

        public int OppHealth
        {
            get
            {
                return _oppHealth;
            }

            set
            {
                _oppHealth = value;
            }
        }

        public GameObject BirdObject
        {
            get;
            set;
        }

        public GameObject BirdOpponentObject
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the GameObject of animatorPlayer; reading it before any animator is assigned
        /// throws a NullReferenceException.
        /// </summary>
        public GameObject AnimatopPlayer
        {
            get
            {
                return this.animatorPlayer.gameObject;
            }
        }

        public GameObject AnimatopOpponent
        {
            get
            {
                return this.animatorOpponent.gameObject;
            }
        }

        public bool IsFighting
        {
            get
            {
                return _isFightStart;
            }
            set
            {
                _isFightStart = value;
            }
        }

        public float BattleTimer
        {
            get;
            set;
        }

        /// <summary>
        /// Object two levels above the battle camera, found in Refresh. CheckWiner disables its
        /// CameraOrbit and ProtectCameraFromWallClip components when a fight ends.
        /// </summary>
        public Transform CameraTarget
        {
            get
            {
                return _cameraTarget;
            }
        }

        public bool haveSwipe { get; set; }

        public bool IsStunPlayer
        {
            get
            {
                return isStunPlayer;
            }
            set
            {
                isStunPlayer = value;
            }
        }

        public bool IsStunOpponent
        {
            get
            {
                return isStunOpponent;
            }
            set
            {
                isStunOpponent = value;
            }
        }

        public bool isPlayer {get;set;}
        public bool isDestroy{get;set;}

        /// <summary>
        /// Camera pose that MoveCameraToKO saves before moving the camera to the KO view.
        /// </summary>
        private Vector3 CameraPos;
        private Vector3 CameraRot;

        public PressP FirstPressPos { get; set; }

        private bool isGame;
        public bool IsGame
        {
            get
            {
                return isGame;
            }
            set
            {
                isGame = value;
            }
        }

        public string MessageTournamentCache { get; set; }

        /// <summary>
        /// Raises Event_ChangeTitleHolder only when something has subscribed, since invoking a null
        /// event throws.
        /// </summary>
        public void ChangeTitle(PlayerLight oldHolder, PlayerLight newHolder)
        {
            if (Event_ChangeTitleHolder != null)
            {
                Event_ChangeTitleHolder(oldHolder, newHolder);
            }
        }

        public event ChangeHolder Event_ChangeTitleHolder;

        /// <summary>
        /// Same guarded pattern as ChangeTitle, for onChangeBird.
        /// </summary>
        public void ChangeBird(Bird bird)
        {
            if (onChangeBird != null)
            {
                onChangeBird(bird);
            }
        }

        public event ChangeBirdEvent onChangeBird;

        /// <summary>
        /// Copies the given pages into the field's own list instead of keeping the caller's list.
        /// With isClear false they are appended after the stored ones, so stored [A] plus [B, C]
        /// gives [A, B, C].
        /// </summary>
        public void SetLastPages(List<Enumerators.UIElementEnum> lastPage, Enumerators.ApplicationState lastState ,  bool isClear = true)
        {
            if (isClear)
            {
                this.lastPage.Clear();
            }
            foreach(Enumerators.UIElementEnum el in lastPage)
            {
                this.lastPage.Add(el);
            }
            this.lastState = lastState;
        }

        public void ClearLastState()
        {
            lastPage.Clear();
            lastState = Enumerators.ApplicationState.NONE;
        }

        /// <summary>
        /// Restores the saved navigation. When the app is in another state it switches to
        /// lastState; otherwise it shows the saved pages again. Either way, the saved pages and
        /// state are cleared afterwards.
        /// </summary>
        public void ChangeLastState()
        {
            if (MM_Client.StateManager.AppState != lastState)
                MM_Client.StateManager.ChangeApplicationState(lastState);
            else
                MM_Client.GameManager.ShowLastPages();
            ClearLastState();
        }

        /// <summary>
        /// Hides every UI element first so the saved pages reappear alone, shows each one as a
        /// popup in saved order, then forgets them.
        /// </summary>
        public void ShowLastPages()
        {
            MM_Client.UIManager.HideElements();
            foreach (Enumerators.UIElementEnum el in lastPage)
            {
                MM_Client.UIManager.ShowPopup(el);
            }
            ClearLastState();
        }

        public void GetColonyInformation()
        {

        }

        /// <summary>
        /// dates is indexed like Colonies[i].titles[j], with a parseable time string per title or
        /// an empty one to skip that title. It must be at least as large in both dimensions, or the
        /// indexing throws.
        /// </summary>
        public void CalculateGold(List<List<string>> dates)
        {
            for (int i = 0; i < MM_Client.PlayerManager.GetPlayerData.Colonies.Length; i++)
            {
                for (int j = 0; j < MM_Client.PlayerManager.GetPlayerData.Colonies[i].titles.Length; j++)
                {
                    Title t = MM_Client.PlayerManager.GetPlayerData.Colonies[i].titles[j];
                    if (string.IsNullOrEmpty(dates[i][j]))
                        continue;

                    // Hours of income to credit: counted from lastCalculatedTime when it has been
                    // set, otherwise from the time in dates, in which case lastCalculatedTime is
                    // also stamped with the current server time.
                    float count = 0;
                    if (t.lastCalculatedTime != DateTime.MinValue)
                        count = (float)(MM_Client.TimerManager.ServerTime - t.lastCalculatedTime).TotalHours;
                    else
                    {
                        // DateTime.Parse reads the string with the current culture and throws on
                        // text it cannot parse.
                        count = (float)(MM_Client.TimerManager.ServerTime - DateTime.Parse(dates[i][j])).TotalHours;
                        t.lastCalculatedTime = MM_Client.TimerManager.ServerTime;
                    }


                    // Only titles whose holder name matches the local player's name earn into the
                    // bank.
                    if (string.Equals(t.titleHolder.playerName, MM_Client.PlayerManager.GetPlayerData.playerName))
                    {
                        // The bank is capped at 24 hours of income. With income 10 the cap is 240,
                        // so a bank of 200 plus 6 hours (60) reaches 260 and is cut back to 240. A
                        // bank already at or above 240 is set to exactly 240.
                        if (t.cashBank < t.income * 24)
                        {
                            t.cashBank += t.income * count;
                            if (t.cashBank > t.income * 24)
                                t.cashBank = t.income * 24;
                        }
                        else
                            t.cashBank = t.income * 24;
                    }
                }
            }
        }

        public Transform GetBattleCamera()
        {
            return cameraGO.transform;
        }

        /// <summary>
        /// Adds income/3600 to each title the local player holds, so 3600 calls add one full
        /// income. Init registers it with TimerManager using a 1f value, and it does nothing while
        /// NetworkManager's IsUpdateAllPlayerData is false.
        /// </summary>
        public void UpdateBanks(object[] param)
        {
            if (MM_Client.PlayerManager != null && MM_Client.PlayerManager.GetPlayerData != null && MM_Client.NetworkManager.IsUpdateAllPlayerData)
            {
                foreach (var c in MM_Client.PlayerManager.GetPlayerData.Colonies)
                {
                    foreach (var t in c.titles)
                    {
                        if (string.Equals(t.titleHolder.playerName, MM_Client.PlayerManager.GetPlayerData.playerName))
                            t.cashBank += ((float)t.income / (float)3600);
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once until Refresh sets isGame, and again once WaitKO clears it. Energy cues,
        /// operations and bird movement only run while the fight is on.
        /// </summary>
        public void UpdateBattle()
        {
            if (!isGame)
                return;

            if (_isFightStart)
            {
                _time += Time.deltaTime;
                BattleTimer -= Time.deltaTime;

                CheckEnergy();

                ActionBattle();
                MoveBirds();
				
                // waitTimer grows only after ActionBattle has executed the last operation; any
                // frame with operations left resets it to 0.
                if (_battleProgram.operations.Count == i)
                    waitTimer += Time.deltaTime;
                else
                    waitTimer = 0;

                // The fight ends when BattleTimer (91 after Refresh) runs out or after 5 idle
                // seconds past the last operation. Passing check = true makes CheckWiner skip the
                // destruction and KO sequences and call WaitKO at once.
                if (BattleTimer <= 0 || waitTimer > 5)
                {
                    _isFightStart = false;
                    CheckWiner(false, true);
                }

                // Stun timers advance only while the fight is running.
                if(isStunPlayer)
                {
                    CalculateStun(ref stunTimerP, ref isStunPlayer, animatorPlayer, _battleProgram.birdPlayer.birdType);
                }
                if (isStunOpponent)
                {
                    CalculateStun(ref stunTimerO, ref isStunOpponent, animatorOpponent, _battleProgram.birdOpponent.birdType);
                }
            }

            // This sits outside the fight block because CheckWiner clears _isFightStart before a
            // KO, and the time-scale ramp in CheckKO must keep running afterwards.
            CheckKO();
        }

        /// <summary>
        /// Called each frame a bird is stunned. Once stunTimer reaches BattleProgram.stunTime, it
        /// restores the animator's Speed to 1 and drops layer 3's weight to 0. If the base layer is
        /// in a state tagged "Fire", it resumes the weapon effect matching AttackType 5, 0, 7 or 1.
        /// It then calls Activ on the bird's ParticlesTransform and resets the timer.
        /// </summary>
        private void CalculateStun(ref float stunTimer, ref bool isStun, Animator animator, Enumerators.BirdType birdType)
        {
            stunTimer += Time.deltaTime;
			if (stunTimer >= BattleProgram.stunTime)
            {
                isStun = false;
                animator.SetFloat("Speed", 1);
                animator.SetLayerWeight(3, 0);
                if (animator.GetInteger("AttackType") == 5)
                {
                    if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Fire"))
                    {
                        animator.GetComponent<ParticlesTransform>().Special.StunOff();
                    }
                }
                if (animator.GetInteger("AttackType") == 0)
                {
                    if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Fire"))
                    {
                        animator.GetComponent<ParticlesTransform>().machineGun.StunOff();
                    }
                }
                if (animator.GetInteger("AttackType") == 7)
                {
                    if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Fire"))
                    {
                        animator.GetComponent<ParticlesTransform>().ShieldActivateDisactivate(1);
                    }
                }
                if (animator.GetInteger("AttackType") == 1)
                {
                    if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Fire"))
                    {
                        animator.GetComponent<ParticlesTransform>().gatlingGun.StunOff();
                    }
                }
                animator.GetComponent<ParticlesTransform>().Activ();
                stunTimer = 0;
            }
        }

        // KO

        void CheckKO()
        {
            // Only the KO branches of CheckWiner set koBirdParticles, and those branches also set
            // Time.timeScale to 0.
            if (koBirdParticles != null)
            {
                if (Time.timeScale < 1)
                {
                    // Uses unscaled time because scaled deltaTime is 0 at timeScale 0. At 0.2 per
                    // real second, the scale reaches 0.2 after about one second and 1 after about
                    // five.
                    Time.timeScale += Time.unscaledDeltaTime * 0.2f;
                }
                // The fight panel is hidden once the slow motion passes 0.2 while the camera still
                // hangs under the object named "Pivot", where Refresh found it.
                if (Time.timeScale > 0.2f && cameraGO.transform.parent.name == "Pivot")
                {
                    FightPage p = (FightPage)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.PAGE_FIGHT);
                    p.HidePanel();
                }
            }
        }

        /// <summary>
        /// Stores the current camera pose in CameraPos and CameraRot, then re-parents the camera to
        /// the KO bird's KOCameraPos with zero local offset and rotation. koBirdParticles must
        /// already have been set by a KO in CheckWiner. For the model named "Boss_4", it first
        /// disables the grandparent Animator and moves the parent to local z = -20.
        /// </summary>
        public void MoveCameraToKO()
        {
            CameraPos = cameraGO.transform.position;
            CameraRot = cameraGO.transform.eulerAngles;

            if (koBirdParticles.gameObject.name == "Boss_4")
            {
                koBirdParticles.transform.parent.parent.GetComponent<Animator>().enabled = false;
                koBirdParticles.transform.parent.localPosition = new Vector3(0, 0, -20);
            }
            cameraGO.transform.SetParent(koBirdParticles.KO.KOCameraPos.transform);
            cameraGO.transform.localPosition = Vector3.zero;
            cameraGO.transform.localEulerAngles = Vector3.zero;
        }
        // KO

        void MoveBirds()
        {
            // Each bird is positioned against the other bird's transform. The player side passes
            // t1 and the opponent side passes t as CheckPosition's per-bird timer.
            CheckPosition(BirdObject, animatorPlayer, BirdOpponentObject.transform, ref playerMoveTo, ref playerMoveToOpponent, playerMeleeHit, ref t1, IsStunPlayer);
            if(!IsStunPlayer)
                RotationBird(BirdObject, BirdOpponentObject.transform.position);

            CheckPosition(BirdOpponentObject, animatorOpponent, BirdObject.transform, ref opponentMoveTo, ref opponentMoveToPlayer, oppMeleeHit, ref t, IsStunOpponent);
            if(!IsStunOpponent)
                RotationBird(BirdOpponentObject, BirdObject.transform.position);
        }

        /// <summary>
        /// Turns the bird toward the other bird with Lerp factor Time.deltaTime. At 60 fps each
        /// frame covers about 1/60 of the remaining angle, so the turn eases out instead of
        /// snapping.
        /// </summary>
        void RotationBird(GameObject objTransform, Vector3 oppTransform)
        {
            Vector3 dir = oppTransform - objTransform.transform.position;
            Quaternion rotOrg = Quaternion.LookRotation(dir);
            objTransform.transform.rotation = Quaternion.Lerp(objTransform.transform.rotation, rotOrg, Time.deltaTime);
        }

        /// <summary>
        /// Collider gap above which a bird with Move set keeps walking forward. Refresh starts the
        /// birds at x = -15 and x = 15, 30 units apart.
        /// </summary>
        public int targetDistance = 15;

		float t = 0;
		float t1 = 0;

        /// <summary>
        /// Decides one bird's movement for this frame. During AttackType 4 it charges; otherwise it
        /// first finishes any lerp toward moveTo, and only when it has settled within 0.1 of that
        /// point does it walk toward the other bird. The melee flag changes only where the charge
        /// stops.
        /// </summary>
        void CheckPosition(GameObject objTransform, Animator objAnim, Transform oppTransform, ref Vector3 moveTo, ref Vector3 moveToOpp, bool meleeHit, ref float t, bool isStun)
        {
            float minDistance;
            // Gap between the two box colliders at which a charge stops: 2 while this bird's melee
            // hit is pending, 6 otherwise.
            if (meleeHit)
                minDistance = 2;
            else
                minDistance = 6;
            // AttackType holds the current operation's MoveType as an int, set in ActionBattle, or
            // -1 after onFinishMove.
            if (objAnim.GetInteger("AttackType") == 4)
            {
				t += Time.deltaTime;

                    // Distance between the closest points of the two BoxColliders, so body size
                    // does not count toward the gap. Both moved objects need a BoxCollider.
                    float dist = Vector3.Distance(objTransform.GetComponent<BoxCollider>().ClosestPoint(oppTransform.transform.position), oppTransform.GetComponent<BoxCollider>().ClosestPoint(objTransform.transform.position));
                    // Charges at 40 units per second along the bird's facing, inside the arena
                    // bounds, until the gap falls to minDistance.
                    if (dist > minDistance)
                    {
                        if (Mathf.Abs(objTransform.transform.position.x) < restrictionMovement && Mathf.Abs(objTransform.transform.position.z) < restrictionMovement)
                            objTransform.transform.position += objTransform.transform.forward * Time.deltaTime * 40;
                    }
                    // Returning here skips the lerp and walking logic for this frame.
                    return;
                }
			 // The charge timer restarts whenever the bird is not in AttackType 4.
			 t = 0;
                // A pending dodge or hit target is worked off first. Each frame covers deltaTime*5
                // of the remaining distance, about 8% at 60 fps, and the walk flag stays cleared
                // meanwhile.
                if (Vector3.Distance(objTransform.transform.position, moveTo) > 0.1f)
                {
                    if (Mathf.Abs(objTransform.transform.position.x) < restrictionMovement && Mathf.Abs(objTransform.transform.position.z) < restrictionMovement)
                        objTransform.transform.position = Vector3.Lerp(objTransform.transform.position, moveTo, Time.deltaTime * 5);
                    objAnim.SetBool("Move", false);
                }
                else
                {
                    // A stunned bird stays where the lerp left it.
                    if(!isStun)
                    {
                        float dist = Vector3.Distance(objTransform.GetComponent<BoxCollider>().ClosestPoint(oppTransform.transform.position), oppTransform.GetComponent<BoxCollider>().ClosestPoint(objTransform.transform.position));
                        // Farther than targetDistance, the bird walks forward at 10 units per
                        // second while the animator's Move flag (set in CheckEnergy) is on. moveTo
                        // follows the bird so the lerp branch above does not pull it back.
                        if (dist > targetDistance)
                        {
                            if (objAnim.GetBool("Move"))
                            {
                                if (Mathf.Abs(objTransform.transform.position.x) < restrictionMovement && Mathf.Abs(objTransform.transform.position.z) < restrictionMovement)
                                    objTransform.transform.position += objTransform.transform.forward * Time.deltaTime * 10;
                                moveTo = objTransform.transform.position;
                            }
                        }
                        else
                        {
                            // Within range, the bird stops and records its position in moveToOpp.
                            objAnim.SetBool("Move", false);
                            moveToOpp = objTransform.transform.position;
                        }
                    }
                }
        }

        // Тут описан порядок действий
        Vector2 left = new Vector2(15f, -90f);
        /// <summary>
        /// left and right each hold a start x position and a yaw. Refresh puts the player at x =
        /// -15 with yaw 90 and the opponent at x = 15 with yaw -90, so they start facing each other
        /// across 30 units.
        /// </summary>
        Vector2 right = new Vector2(-15f, 90f);



        /// <summary>
        /// Last cursor values CheckEnergy acted on, so each cue fires once per operation.
        /// StartBattle resets them to -1 so index 0 can fire.
        /// </summary>
        int n = -1;
        int s = -1;
        /// <summary>
        /// Executes at most one operation per frame: the one at i, once _time has reached its
        /// timeActivate and its bird is not stunned. A stunned bird's operation waits, and every
        /// later operation waits behind it.
        /// </summary>
        void ActionBattle()
        {
            if (_battleProgram.operations.Count > i)
            {
                if (_battleProgram.operations[i].timeActivate <= _time)
                {
                    if (_battleProgram.operations[i].bird == _birdPlayer.ownerName && !isStunPlayer)
                    {
                        if (_battleProgram.operations[i].type == Enumerators.MoveType.Dodge)
                        {
                            // A dodge flips the Side flag before Aiming reads it, so consecutive
                            // dodges alternate sides.
                            animatorPlayer.SetBool("Side", !animatorPlayer.GetBool("Side"));
                        }
                        // The onFinishMove handlers set AttackType back to -1.
                        animatorPlayer.SetInteger("AttackType", (int)_battleProgram.operations[i].type);
                        // The tag passed is the receiving side's tag: "Enemy" when the player acts
                        // and "Player" when the opponent acts, matching GetDamage.
                        Aiming(_battleProgram.operations[i].type, i, animatorPlayer.gameObject, animatorOpponent.gameObject, "Enemy", _birdPlayer.birdType);
                        i++;
                    }
                    else if (_battleProgram.operations[i].bird == _birdOpponent.ownerName && !isStunOpponent)
                    {
                        if (_battleProgram.operations[i].type == Enumerators.MoveType.Dodge)
                        {
                            animatorOpponent.SetBool("Side", !animatorOpponent.GetBool("Side"));
                        }
                        animatorOpponent.SetInteger("AttackType", (int)_battleProgram.operations[i].type);
                        Aiming(_battleProgram.operations[i].type, i, animatorOpponent.gameObject, animatorPlayer.gameObject, "Player", _birdOpponent.birdType);
                        i++;
                    }
                }
            }

            // The g and j advances below are independent of i: each cursor skips one operation of
            // the other side and one already-due operation per frame. With operations P at 1 s, O
            // at 1.5 s and P at 3 s, g stays 0 until 1 s, becomes 1, and reaches 2 on the next
            // frame, where CheckEnergy waits for the third operation's energy time.
            if (_battleProgram.operations.Count > g && _battleProgram.operations[g].bird != _birdPlayer.ownerName)
                g++;

            if (_battleProgram.operations.Count > g && _battleProgram.operations[g].timeActivate <= _time)
                g++;

            if (_battleProgram.operations.Count > j && _battleProgram.operations[j].bird == this._birdPlayer.ownerName)
                j++;

            if (_battleProgram.operations.Count > j && _battleProgram.operations[j].timeActivate <= this._time)
                j++;
        }

        /// <summary>
        /// Turns one operation into effects on objActivate's ParticlesTransform and projectiles
        /// aimed at objGetAction. k walks through the operation's hit array, one entry per
        /// projectile, so hit needs at least as many entries as the projectiles launched.
        /// </summary>
        void Aiming(Enumerators.MoveType type, int i, GameObject objActivate, GameObject objGetAction, string tag , Enumerators.BirdType bActivateType)
        {
            int k = 0;

            switch (type)
            {
                case Enumerators.MoveType.MachineGun:
                    MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.MachineGun_Deploy, false, null, 0f, false);
                    objActivate.GetComponent<ParticlesTransform>().machineGun.SetShots();
                    // Each loop fires one right and one left shot, using hit[k] and then hit[k+1].
                    // A hit array of 6 gives 3 pairs and uses all six entries, while an odd length
                    // leaves the last hit unused. ShotsR and ShotsL need at least hit.Length/2
                    // entries.
                    for (int l = 0; l < _battleProgram.operations[i].hit.Length / 2; l++)
                    {
                        Moover shellMove = objActivate.GetComponent<ParticlesTransform>().machineGun.ShotsR[l].GetComponent<Moover>();

                        // The shell is deactivated before LookTo sets it up; the last argument l
                        // passes the pair index.
                        shellMove.gameObject.SetActive(false);
                        shellMove.LookTo(objActivate.GetComponent<ParticlesTransform>().machineGun,
                            GetAim(objGetAction.GetComponent<ParticlesTransform>().point, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].aim),
                            tag, shellMove.gameObject, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].damage, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].aim, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].hit[k].ko, _battleProgram.operations[i].hit[k].stun, l);
                        k++;

                        Moover shellMoveLeft = objActivate.GetComponent<ParticlesTransform>().machineGun.ShotsL[l].GetComponent<Moover>();

                        shellMoveLeft.gameObject.SetActive(false);
                        shellMoveLeft.LookTo(objActivate.GetComponent<ParticlesTransform>().machineGun,
                            GetAim(objGetAction.GetComponent<ParticlesTransform>().point, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].aim),
                            tag, shellMoveLeft.gameObject, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].damage, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].aim, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].hit[k].ko, _battleProgram.operations[i].hit[k].stun, l);
                        k++;
                    }
                    break;
                case Enumerators.MoveType.GattlingGun:
                    MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.GatlingGun_Deploy, false, null, 0f, false);
                    // The gatling gun receives the whole operation and the target's
                    // ParticlesTransform, so that component handles its hits instead of a loop
                    // here.
                    objActivate.GetComponent<ParticlesTransform>().gatlingGun.ActivateFire(tag , i , objGetAction.GetComponent<ParticlesTransform>() , _battleProgram.operations[i]);
                   
                    break;
                case Enumerators.MoveType.Missiles:
                    MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.MissileDeploy, false, null, 0f, false);

					// Reset before the per-shell loop. Each missile shell takes the next hit entry
					// and receives its index k.
					objActivate.GetComponent<ParticlesTransform>().missile.SetToZero();

                    foreach (GameObject shell in objActivate.GetComponent<ParticlesTransform>().missile.shell)
                    {
                        shell.gameObject.SetActive(false);
                        Moover shellMove = shell.GetComponentInChildren<Moover>();
                        shellMove.LookTo(objActivate.GetComponent<ParticlesTransform>().missile,
                                GetAim(objGetAction.GetComponent<ParticlesTransform>().point, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].aim),
                                tag, shell, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].damage, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].aim, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].hit[k].ko, _battleProgram.operations[i].hit[k].stun, k);
                        k++;
                    }
                    break;
                case Enumerators.MoveType.Cannon:
                    MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cannon_Deploy, false, null, 0f, false);
                    // Cannon shells take one hit entry each, like missiles, but get no index
                    // argument.
                    objActivate.GetComponent<ParticlesTransform>().cannon.SetToZero();

                    foreach (GameObject shell in objActivate.GetComponent<ParticlesTransform>().cannon.cannonFireOneShot)
                    {
                        shell.gameObject.SetActive(false);
                        Moover shellMove = shell.GetComponentInChildren<Moover>();
                        shellMove.LookTo(objActivate.GetComponent<ParticlesTransform>().cannon,
                            GetAim(objGetAction.GetComponent<ParticlesTransform>().point, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].aim),
                            tag, shell, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].damage, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].aim, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].hit[k].ko, _battleProgram.operations[i].hit[k].stun);
                        k++;
                    }

                    break;
                case Enumerators.MoveType.Melee:
                    // Melee uses only the first hit. A miss sends nothing to the melee effect and
                    // leaves the melee flags untouched.
                    if (!_battleProgram.operations[i].hit[k].miss)
                    {
                        // "Enemy" means the player is attacking, so the player's flag is raised
                        // and CheckPosition lets the player close to 2 units.
                        if (tag == "Enemy")
                            playerMeleeHit = true;
                        else
                            oppMeleeHit = true;
                        objActivate.GetComponent<ParticlesTransform>().melee.SetInfo(tag, _battleProgram.operations[i].hit[k].damage, _battleProgram.operations[i].hit[k].side,
                            GetAim(objGetAction.GetComponent<ParticlesTransform>().point, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].side,
                            _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].aim).position, _battleProgram.operations[i].hit[k].ko, _battleProgram.operations[i].hit[k].stun);
                    }
                    break;
                case Enumerators.MoveType.Special:
                        if (bActivateType == Enumerators.BirdType.Boss1)   // затычка для киллера робина
                        {
                            // Boss1 shells also receive the target's ParticlesTransform; the other
                            // Special branches pass null.
                            foreach (GameObject shell in objActivate.GetComponent<ParticlesTransform>().Special.shell)
                            {
                                shell.gameObject.SetActive(false);
                                Moover shellMove = shell.GetComponentInChildren<Moover>();
                                shellMove.LookTo(objActivate.GetComponent<ParticlesTransform>().Special,
                                    GetAim(objGetAction.GetComponent<ParticlesTransform>().point, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].aim),
                                    tag, shell, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].damage, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].aim, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].hit[k].ko, _battleProgram.operations[i].hit[k].stun, -1, objGetAction.GetComponent<ParticlesTransform>(), true);
                                    
                                k++;
                            }
                        }
                        else if (bActivateType == Enumerators.BirdType.Boss5)
                        {
                            // For Boss5, every shell flies at one aim transform computed before
                            // the shell loop, while damage, miss and the other values still come
                            // per shell from hit[k].
                            Transform aim = GetAim(objGetAction.GetComponent<ParticlesTransform>().point, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[0].side, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[0].aim);
                            for (int c = 0; c < objActivate.GetComponent<ParticlesTransform>().Special.shell.Length; c++)
                            {
                                if (!_battleProgram.operations[i].hit[c].miss)
                                {
                                    aim = GetAim(objGetAction.GetComponent<ParticlesTransform>().point, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].aim);
                                    break;
                                }
                            }
                            foreach (GameObject shell in objActivate.GetComponent<ParticlesTransform>().Special.shell)
                            {
                                shell.gameObject.SetActive(false);
                                Moover shellMove = shell.GetComponentInChildren<Moover>();
                                shellMove.LookTo(objActivate.GetComponent<ParticlesTransform>().Special,
                                    aim,
                                    tag, shell, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].damage, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].aim, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].hit[k].ko, _battleProgram.operations[i].hit[k].stun, -1, null, true);

                                k++;
                            }
                        }
                        else
                        {
                            foreach (GameObject shell in objActivate.GetComponent<ParticlesTransform>().Special.shell)
                            {
                                shell.gameObject.SetActive(false);
                                Moover shellMove = shell.GetComponentInChildren<Moover>();
                                shellMove.LookTo(objActivate.GetComponent<ParticlesTransform>().Special,
                                    GetAim(objGetAction.GetComponent<ParticlesTransform>().point, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].aim),
                                    tag, shell, _battleProgram.operations[i].target, _battleProgram.operations[i].hit[k].damage, _battleProgram.operations[i].hit[k].miss, _battleProgram.operations[i].hit[k].aim, _battleProgram.operations[i].hit[k].side, _battleProgram.operations[i].hit[k].ko, _battleProgram.operations[i].hit[k].stun, -1, null, true);

                                k++;
                            }
                        }
                    break;
                case Enumerators.MoveType.Dodge:
                    // A dodge passes the actor's own target point (playerMoveTo or
                    // opponentMoveTo), 20, and the Side flag just flipped in ActionBattle to
                    // MoveTo. CheckPosition then lerps the bird toward that point.
                    if (tag == "Enemy")
                    {
                        MoveTo(ref playerMoveTo, 20, objActivate.GetComponent<Animator>().GetBool("Side"), true);
                    }
                    else
                    {
                        MoveTo(ref opponentMoveTo, 20, objActivate.GetComponent<Animator>().GetBool("Side"), false);
                    }
                    break;
                case Enumerators.MoveType.Shield:
                    MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Shield_Deploy, false, null, 0f, false);
					objActivate.GetComponent<Animator>().SetBool("Move", false);
                    objActivate.GetComponent<Animator>().SetBool("StopShield", false);
                    // target is cast to int to choose the shield position. StopShield runs after
                    // timeDuration, with true for the player's animator and false for the
                    // opponent's.
                    objActivate.GetComponent<ParticlesTransform>().shield.ShieldMoveTo((int)_battleProgram.operations[i].target);
                    if (tag == "Enemy")
                        MM_Client.TimerManager.AddTimer(StopShield, new object[] { true}, _battleProgram.operations[i].timeDuration, false, false);
                    else
                        MM_Client.TimerManager.AddTimer(StopShield, new object[] { false }, _battleProgram.operations[i].timeDuration, false, false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Picks the transform a projectile or hit flies to. HEAD uses the head arrays and ignores
        /// side; BODY and every other target use the body arrays, left when side is false and right
        /// when true. miss selects the miss arrays. An aim at or past the array length falls back
        /// to index 0, so aim 5 on a 3-entry array gives entry 0.
        /// </summary>
        public Transform GetAim(ParticlesTransform.ParticlePoint point, bool miss, bool side, Enumerators.TargetType target, int aim)
        {
            if (target == Enumerators.TargetType.HEAD)
            {
                if (miss)
                {
                    return point.pointsMissHead[aim >= point.pointsMissHead.Length ? 0 : aim].transform;
                }
                else
                {
                    return point.pointsHead[aim >= point.pointsHead.Length ? 0 : aim].transform;
                }
            }
            else if (target == Enumerators.TargetType.BODY)
            {
                if (miss)
                {
                    if (!side)
                    {
                        return point.pointsMissLeftBody[aim >= point.pointsMissLeftBody.Length ? 0 : aim].transform;
                    }
                    else
                    {
                        return point.pointsMissRightBody[aim >= point.pointsMissRightBody.Length ? 0 : aim].transform;
                    }
                }
                else
                {
                    if (!side)
                    {
                        return point.pointsBodyLeft[aim >= point.pointsBodyLeft.Length ? 0 : aim].transform;
                    }
                    else
                    {
                        return point.pointsBodyRight[aim >= point.pointsBodyRight.Length ? 0 : aim].transform;
                    }
                }
            }
            else
            {
                if (miss)
                {
                    if (!side)
                    {
                        return point.pointsMissLeftBody[aim >= point.pointsMissLeftBody.Length ? 0 : aim].transform;
                    }
                    else
                    {
                        return point.pointsMissRightBody[aim >= point.pointsMissRightBody.Length ? 0 : aim].transform;
                    }
                }
                else
                {
                    if (!side)
                    {
                        return point.pointsBodyLeft[aim >= point.pointsBodyLeft.Length ? 0 : aim].transform;
                    }
                    else
                    {
                        return point.pointsBodyRight[aim >= point.pointsBodyRight.Length ? 0 : aim].transform;
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for landed hits, keyed by the receiving side's tag as set in ActionBattle.
        /// "Enemy" damages the opponent and "Player" damages the player; any other tag does
        /// nothing. Each call passes the attacker's melee flag so a landed melee hit can clear it.
        /// </summary>
        public void GetDamage(string tag, int damage, bool side, Vector3 aimPos, bool ko , bool stun, bool chill)
        {
            if (tag == "Enemy")
            {
                Damage(damage, side, aimPos, ko, stun, chill, animatorOpponent, ref playerMeleeHit, ref stunTimerO, ref isStunOpponent, ref _oppHealth, ref opponentMoveTo, BattleProgram.birdOpponent.maxHealth, false);
            }
            if (tag == "Player")
            {
                Damage(damage, side, aimPos, ko, stun, chill, animatorPlayer, ref oppMeleeHit, ref stunTimerP, ref isStunPlayer, ref _playerHealth, ref playerMoveTo, BattleProgram.birdPlayer.maxHealth, true);
                
                
            }
        }

        /// <summary>
        /// Applies the visual and timing effects of one hit to one side. health is read to decide
        /// whether the reactions play and to form the fraction for the hit text.
        /// </summary>
        private void Damage(int damage, bool side, Vector3 aimPos, bool ko, bool stun, bool chill, Animator animator, ref bool meleeHit, ref float stunTimer, ref bool isStun, ref int health, ref Vector3 moveTo, int maxHealth, bool player)
        {
            // A hit whose damage equals the small bird's melee DamagePerHit counts as the melee
            // hit landing. It clears the attacker's melee flag, so the next charge stops at 6
            // units again.
            if (damage == Move.GetMoveType(Enumerators.MoveType.Melee.ToString(), Enumerators.BirdType.SmallBird).DamagePerHit)
                meleeHit = false;
            // Chill takes precedence over stun, and neither applies to a zero-damage hit. Chill
            // freezes the whole animator with speed 0, while stun uses layer 3 and the Speed
            // parameter, which CalculateStun undoes after stunTime.
            if (chill && damage != 0)
            {
                animator.speed = 0;
                animator.GetComponent<ParticlesTransform>().Special.Stun();
                animator.GetComponent<ParticlesTransform>().Chill(player);
            }
            else if (stun && damage != 0)
            {
                stunTimer = 0;
                isStun = true;
                animator.SetFloat("Speed", 0);
                animator.Play("Stun", 3);
                animator.SetLayerWeight(3, 1);
                animator.GetComponent<ParticlesTransform>().Special.Stun();
                animator.GetComponent<ParticlesTransform>().BirdStun();
            }
            if (health > 0)
            {
                // Hit reactions are skipped during AttackType 4 or 7 and for stun or chill hits,
                // and only positive damage plays one.
                if (animator.GetInteger("AttackType") != 4 && animator.GetInteger("AttackType") != 7 && !stun && !chill)
                {

                    if (damage > 0)
                        PlayAnimationHit(ref moveTo, animator, damage, side, player);
                }
                if (onDamage != null)
                {
                    onDamage(player , damage , ko);
                }

                // Both values are cast to float before dividing, so 30 of 120 gives 0.25 instead
                // of integer 0.
                animator.GetComponent<ParticlesTransform>().textHit.Activate(aimPos, damage, (float)health / (float)maxHealth, ko);
                
            }
            // When this hit would take health below zero, for example 5 damage at 3 health, both
            // birds stop walking.
            if (health - damage < 0)
            {
                animatorOpponent.SetBool("Move", false);
                animatorPlayer.SetBool("Move", false);
            }
        }

        /// <summary>
        /// Picks the hit animation on layer 2 by damage: 10 or more plays the Max clip, 2 to 9 the
        /// Med clip, and 1 or less the Min clip, using Right or Left by side. It then passes pos,
        /// damage, side and player to MoveTo.
        /// </summary>
        private void PlayAnimationHit(ref Vector3 pos, Animator anim, int damage, bool side, bool player)
        {
            if (damage >= 10)
            {
                if (side)
                    anim.Play("RightMax", 2);
                else
                    anim.Play("LeftMax", 2);
            }
            else if(damage > 1)
            {
                if (side)
                    anim.Play("RightMed", 2);
                else
                    anim.Play("LeftMed", 2);
            }
            else
            {
                if (side)
                    anim.Play("RightMin", 2);
                else
                    anim.Play("LeftMin", 2);
            }
            MoveTo(ref pos, damage, side, player);
        }

        /// <summary>
        /// Starts walking the bird that owns the next upcoming operation once that operation's
        /// timeActivateEnergy has come. For the player it also raises onNextMove with the operation
        /// index. n and s limit each cue to once per index.
        /// </summary>
        private void CheckEnergy()
        {
            if (_battleProgram.operations.Count > g && _battleProgram.operations[g].bird == _birdPlayer.ownerName && _battleProgram.operations[g].timeActivateEnergy <= _time && n != g)
            {
                animatorPlayer.SetBool("Move", true);
                n = g;
                if(onNextMove != null)
                    onNextMove(g);
            }
            if (_battleProgram.operations.Count > j && _battleProgram.operations[j].bird != this._birdPlayer.ownerName && _battleProgram.operations[j].timeActivateEnergy <= this._time )
            {
                if (s != j)
                {
                    s = j;
                    animatorOpponent.SetBool("Move", true);
                }
            }
        }

        /// <summary>
        /// Timer callback from the shield case in Aiming; param[0] is true for the player's
        /// animator. The null checks let it run after an animator has been cleared or destroyed.
        /// </summary>
        void StopShield(object[] param)
        {
            if ((bool)param[0])
            {
                if (animatorPlayer != null)
                    animatorPlayer.SetBool("StopShield", true);
            }
            else
            {
                if (animatorOpponent != null)
                    animatorOpponent.SetBool("StopShield", true);
            }
        }

        public Replay Replay
        {
            get;
            set;
        }

        public string CacheMsgStr
        {
            get;
            set;
        }

        /// <summary>
        /// Must run before any last-page method, since it creates the lastPage list. It also
        /// registers UpdateBanks with TimerManager.
        /// </summary>
        public void Init()
        {
            lastPage = new List<Enumerators.UIElementEnum>();
            MM_Client.TimerManager.AddTimer(UpdateBanks, null, 1f, true, true);
        }

        /// <summary>
        /// While the tutorial is incomplete, the globe swipe lock is forced on every call, and
        /// nothing here turns it back off. UpdateBattle then returns at once outside a fight.
        /// </summary>
        public void Update()
        {
            if(MM_Client.PlayerManager.GetPlayerData!=null && MM_Client.PlayerManager.GetPlayerData.isTutorComplete == false)
            {
                this.isLockSwipeForGlobe = true;
            }
            UpdateBattle();
        }

        public void FixedUpdate() { }

        /// <summary>
        /// Call after Refresh, since it reads BirdObject and animatorOpponent. It resets the
        /// playback cursors and clock, and puts every move target on the birds' current positions
        /// so CheckPosition starts without a lerp.
        /// </summary>
        public void StartBattle()
        {
            _isFightStart = true;
            i = 0;
            j = 0;
            g = 0;

            n = -1;
            s = -1;
            _time = 0;

            playerMoveTo = BirdObject.transform.position;
            opponentMoveTo = animatorOpponent.transform.position;

            playerMoveToOpponent = BirdObject.transform.position;
            opponentMoveToPlayer = animatorOpponent.transform.position;
        }

        /// <summary>
        /// Builds the BattleProgram for the entered colony and title, sets its rewards, and hands
        /// it to PlayerManager.TitleFight. The reward is 12 hours of title income for a boss fight
        /// and 6 hours otherwise, so income 50 gives 600 or 300.
        /// </summary>
        public void CalculationOfTheWinner()
        {
            // Both birds go through Parser.Parse with MODE_FULL before the program is built.
            // EnteredColonyID is read through its getter, so it is 0 during the tutorial.
            _battleProgram = new BattleProgram(Parser.Parse<Bird>(MM_Client.PlayerManager.GetCurrentBird, Parser.MODE_FULL), Parser.Parse<Bird>(MM_Client.GameManager.enemyBirdForFight, Parser.MODE_FULL), MM_Client.GameManager.EnteredColonyID);
            if (string.Equals(MM_Client.GameManager.enemyBirdForFight.ownerName, "BOSS"))
            {
                _battleProgram.SetRewardData((int)MM_Client.PlayerManager.GetPlayerData.Colonies[EnteredColonyID].titles[EnteredTitle].income * 12, 0, _battleProgram.GetEnergyReward(), new Sponsor((Enumerators.SponsorType)EnteredColonyID, 3), EnteredColonyID, -1, Enumerators.BattleType.PVP);
            }
            else
            {
                // The wager pays double the holder's stake only when accepted, so a stake of 100
                // gives 200. The flag is then cleared, so a later call for the same title gets 0
                // unless the flag is set again.
                int wager = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].isWagerAccepted ? MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].titleHolder.wager * 2 : 0;

                _battleProgram.SetRewardData((int)MM_Client.PlayerManager.GetPlayerData.Colonies[EnteredColonyID].titles[EnteredTitle].income * 6, wager, _battleProgram.GetEnergyReward(), new Sponsor((Enumerators.SponsorType)EnteredColonyID, 1), EnteredColonyID, EnteredTitle, Enumerators.BattleType.PVP);
                MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].isWagerAccepted = false;
            }

            // The local player's entry for TitleFight, with the current bird and 0 as the last
            // argument.
            PlayerLight playerLght = new PlayerLight(MM_Client.PlayerManager.GetPlayerData.playerName, MM_Client.PlayerManager.GetPlayerData.uniqID, MM_Client.PlayerManager.GetCurrentBird, 0);
            //Proverka na sponsorskie clana
            if (_battleProgram.birdPlayer.sponosrs.Count > 0)
            {
                // Each sponsor of a bird adds its winValue to winnerSponsorReward when that bird
                // is the non-draw winner, and otherwise adds its loseValue to loserSponsorReward.
                // In a draw, both birds' sponsors feed the loser total.
                for (int k = _battleProgram.birdPlayer.sponosrs.Count - 1; k >= 0; k--)
                {
                    if (_battleProgram.winer == _battleProgram.birdPlayer.ownerName && _battleProgram.draw == false)
                    {
                        _battleProgram.battleReward.winnerSponsorReward += _battleProgram.birdPlayer.sponosrs[k].winValue;                        
                    }
                    else
                    {
                        _battleProgram.battleReward.loserSponsorReward += _battleProgram.birdPlayer.sponosrs[k].loseValue;
                    }
                }
            }

            if (_battleProgram.birdOpponent.sponosrs.Count > 0)
            {
                for (int k = _battleProgram.birdOpponent.sponosrs.Count - 1; k >= 0; k--)
                {
                    if (_battleProgram.winer == _battleProgram.birdOpponent.ownerName && _battleProgram.draw == false)
                    {
                        _battleProgram.battleReward.winnerSponsorReward += _battleProgram.birdOpponent.sponosrs[k].winValue;  
                    }
                    else
                    {
                        _battleProgram.battleReward.loserSponsorReward += _battleProgram.birdOpponent.sponosrs[k].loseValue;
                    }
                }
            }

            // A boss fight uses the colony's boss as title holder, with an empty uniqID and title
            // index -1.
            if (enemyBirdForFight.ownerName == "BOSS")
            {
                PlayerLight holderTitle = new PlayerLight(MM_Client.PlayerManager.GetPlayerData.Colonies[EnteredColonyID].boss.ownerName, string.Empty, MM_Client.PlayerManager.GetPlayerData.Colonies[EnteredColonyID].boss, 0);

                MM_Client.PlayerManager.TitleFight(EnteredColonyID, -1, _battleProgram, playerLght, holderTitle , false);
            }
            else
            {
                PlayerLight holderTitle = MM_Client.PlayerManager.GetPlayerData.Colonies[EnteredColonyID].titles[EnteredTitle].titleHolder;
                MM_Client.PlayerManager.TitleFight(EnteredColonyID, EnteredTitle, _battleProgram, playerLght, holderTitle, false);
            }
        }

        public void OffEvents()
        {
            animatorPlayer.GetComponent<AnimEvent>().onFinishMove -= delegate { animatorPlayer.SetInteger("AttackType", -1); };
            animatorOpponent.GetComponent<AnimEvent>().onFinishMove -= delegate { animatorOpponent.SetInteger("AttackType", -1); };
        }


        /// <summary>
        /// Cancels any pending WaitKO timer before the particles are switched off, so only the
        /// timer CheckWiner adds afterwards remains.
        /// </summary>
        public void OffParticles()
        {
            MM_Client.TimerManager.StopTimer(WaitKO);
            animatorOpponent.GetComponent<ParticlesTransform>().DisActivate();
            animatorPlayer.GetComponent<ParticlesTransform>().DisActivate();
        }

        /// <summary>
        /// Ends or continues the fight from the program's result. With check false, a draw needs
        /// two calls: the first keeps the fight running with BattleTimer at 90 minus the whole
        /// seconds of battleTime (60.4 gives 30), and the second plays KO on both birds and
        /// schedules WaitKO after 8. A win or loss either breaks the loser apart and waits 4, or,
        /// with ko, freezes time for the KO and waits 8.
        /// </summary>
        public void CheckWiner( bool ko = false, bool check = false)
        {
            MM_Client.PlayerManager.WaitGame = false;
            // The fight and camera orbit stop here for a decided result or a repeated draw; a
            // first draw keeps both running.
            if (!_battleProgram.draw)
            {
                _isFightStart = false;
                _cameraTarget.GetComponent<CameraOrbit>().enabled = false;
                _cameraTarget.GetComponent<ProtectCameraFromWallClip>().enabled = false;
            }
            else if (_drawCount > 0)
            {
                _isFightStart = false;
                _cameraTarget.GetComponent<CameraOrbit>().enabled = false;
                _cameraTarget.GetComponent<ProtectCameraFromWallClip>().enabled = false;
            }

            if (!_battleProgram.draw || check)
            {
                OffEvents();
            }

            // check false takes the animated ending; check true ends at once without KO or
            // destruction.
            if (!check)
            {
                BattleTimer = 90 - (int)_battleProgram.battleTime;


                OffParticles();

                if (_battleProgram.draw)
                {
                    if (_drawCount > 0)
                    {
                        OffEvents();
                        animatorOpponent.Play("KO", 0);
                        animatorOpponent.SetBool("Dead", true);
                        animatorPlayer.Play("KO", 0);
                        animatorPlayer.SetBool("Dead", true);
                        MM_Client.TimerManager.AddTimer(WaitKO, null, 8f);
                    }
                    // Counted after the check, so the first draw call finds 0 and the second finds
                    // 1.
                    _drawCount++;
                }
                else if (_battleProgram.winer == _birdPlayer.ownerName)
                {
                    // isPlayer tells DestroyBird which side to break apart; false means the
                    // opponent, which lost here.
                    isPlayer = false;
                    if (!ko)
                    {
                        DestroyBird();
                        MM_Client.TimerManager.AddTimer(WaitKO, null, 4f);
                    }
                    else
                    {
                        animatorOpponent.Play("KO", 0);
                        animatorOpponent.SetBool("Dead", true);
                        // Time stops fully for the KO, and CheckKO ramps it back up because
                        // koBirdParticles is now set.
                        Time.timeScale = 0;
                        koBirdParticles = animatorOpponent.GetComponent<ParticlesTransform>();
                        MM_Client.TimerManager.AddTimer(WaitKO, null, 8f);
                    }
                }
                else
                {
                    isPlayer = true;
                    if (!ko)
                    {
                        DestroyBird();
                        MM_Client.TimerManager.AddTimer(WaitKO, null, 4f);
                    }
                    else
                    {
                        animatorPlayer.Play("KO", 0);
                        animatorPlayer.SetBool("Dead", true);
                        Time.timeScale = 0;
                        koBirdParticles = animatorPlayer.GetComponent<ParticlesTransform>();
                        MM_Client.TimerManager.AddTimer(WaitKO, null, 8f);
                    }
                }
            }
            else
            {
                // Stops pending particle timers on both birds before WaitKO shows the result.
                animatorPlayer.GetComponent<ParticlesTransform>().OffTimers();
                animatorOpponent.GetComponent<ParticlesTransform>().OffTimers();
                WaitKO(null);
            }
        }

        #region Destruction

        /// <summary>
        /// Freezes time and disables the losing bird's animator so physics can take over its parts.
        /// It enables all that bird's colliders and schedules WaitDestruction through TimerManager
        /// with the rigidbody list and the bird's transform, passing rigids.Count - 1 as a further
        /// argument. destructId restarts at 0 for the new sequence.
        /// </summary>
        void DestroyBird()
        {
            isDestroy = true;
            _time = 0;
            Time.timeScale = 0;
            
            List<Rigidbody> rigids = null;
            List<Collider> colliders = null;

  
            if (isPlayer)
            {
                animatorPlayer.enabled = false;
                animatorPlayer.GetComponent<ParticlesTransform>().ActivateDestruction();
                rigids = _playerDestructionRigids;
                colliders = _playerDestructionColliders;

                foreach (Collider coll in colliders)
                {
                    coll.enabled = true;
                }

                destructId = 0;
                MM_Client.TimerManager.AddTimer(WaitDestruction, new object[] { rigids, animatorPlayer.transform }, 0.01f, false, false, 0, rigids.Count - 1);
            }
            else
            {
                animatorOpponent.enabled = false;
                animatorOpponent.GetComponent<ParticlesTransform>().ActivateDestruction();
                rigids = _opponentDestructionRigids;
                colliders = _opponentDestructionColliders;

                foreach (Collider coll in colliders)
                {
                    coll.enabled = true;
                }
                destructId = 0;
                MM_Client.TimerManager.AddTimer(WaitDestruction, new object[] { rigids, animatorOpponent.transform }, 0.01f, false, false, 0, rigids.Count - 1);
            }
        }

        int destructId;


        /// <summary>
        /// Releases the next rigidbody on each call: it unparents it, makes it non-kinematic and
        /// pushes it along -(forward - up/2) of the bird, that is backward and upward. The
        /// acceleration is between 500 and 1199, because Random.Range with ints excludes the
        /// maximum. Calls past the end of the list only advance destructId.
        /// </summary>
        public void WaitDestruction(object[] param)
        {
            Transform parent = (Transform)param[1];

            // Stops when the bird's transform has been destroyed before the timer fires.
            if (parent == null)
                return;

            List<Rigidbody> rigids = (List<Rigidbody>)param[0];
            

            if (rigids.Count > destructId)
            {
                rigids[destructId].transform.SetParent(null);
                rigids[destructId].isKinematic = false;
                rigids[destructId].AddForce((-(parent.forward - parent.up / 2)) * UnityEngine.Random.Range(500, 1200), ForceMode.Acceleration);
            }
            destructId++;
        }

        #endregion

        /// <summary>
        /// In a replay no popup is shown; the game goes back to the menu instead.
        /// </summary>
        public void Win()
        {
            if (!IsReplay)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_VICTORY_SCREEN);
            }
            else
            {
                ChangeStateToMenu();
            }
        }

        void Lose()
        {
            if (!IsReplay)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_LOSS);
            }
            else
            {
                ChangeStateToMenu();
            }
        }

        /// <summary>
        /// A draw shows the same victory popup as a win.
        /// </summary>
        void Draw()
        {
            if (!IsReplay)
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_VICTORY_SCREEN);
            else
            {
                ChangeStateToMenu();
            }
        }

        /// <summary>
        /// Restores normal time and sound pitch and shows the loading popup. After 0.1 it switches
        /// state: to the wager result screen when CacheMsgStr holds a message, otherwise to the
        /// victory menu state.
        /// </summary>
        public void ChangeStateToMenu()
        {
            Time.timeScale = 1;
            MM_Client.SoundManager.SetCurrentPitch(Time.timeScale);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_LOADING);
            if (!string.IsNullOrEmpty(CacheMsgStr))
            {
                MM_Client.TimerManager.AddTimer(WaitLoadWagerResult, null, 0.1f);
            }
            else
            {
                MM_Client.TimerManager.AddTimer(WaitLoad, null, 0.1f);
            }
        }

        void WaitLoadWagerResult(object[] param)
        {
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_WAGER_MESSAGE_RESULT);
        }

        void WaitLoad(object[] param)
        {
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_VICTORY);
        }



        /// <summary>
        /// Final step of a finished fight. It clears isGame so UpdateBattle stops, restores time
        /// and pitch, then picks the result by comparing the program's winner with the local
        /// player's name, not with the bird on the player side.
        /// </summary>
        void WaitKO(object[] param)
        {
            isGame = false;
            Time.timeScale = 1;
            MM_Client.SoundManager.SetCurrentPitch(Time.timeScale);
            if (_battleProgram.draw)
            {
                Draw();
            }
            else if (_battleProgram.winer == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                Win();
            }
            else
            {
                Lose();
            }
        }

        #region Start Battle
        /// <summary>
        /// Prepares a fight scene from _battleProgram; call it after the program is set and before
        /// StartBattle. It resets flags, health, timers and the camera, hides the globe menu birds,
        /// spawns both models, hooks their finish-move events, places them and collects their
        /// destruction parts.
        /// </summary>
        public void Refresh()
        {
            isGame = true;
            isDestroy = false;
            isStunPlayer = false;
            isStunOpponent = false;
            haveSwipe = false;
            playerMeleeHit = false;
            oppMeleeHit = false;
            #region init bool
            // The local player's bird goes on the player side whichever slot it holds in the
            // program. When neither bird belongs to the local player, the program's winner goes on
            // the player side.
            if (_battleProgram.birdPlayer.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                _birdPlayer = _battleProgram.birdPlayer;
                _birdOpponent = _battleProgram.birdOpponent;
            }
            else if (_battleProgram.birdOpponent.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                _birdOpponent = _battleProgram.birdPlayer;
                _birdPlayer = _battleProgram.birdOpponent;
            }
            else
            {

                if (_battleProgram.winer == _battleProgram.birdPlayer.ownerName)
                {
                    _birdPlayer = _battleProgram.birdPlayer;
                    _birdOpponent = _battleProgram.birdOpponent;
                }
                else
                {
                    _birdOpponent = _battleProgram.birdPlayer;
                    _birdPlayer = _battleProgram.birdOpponent;
                }
            }
            #endregion

            // Both sides start at full health.
            _playerHealth = _birdPlayer.maxHealth;
            _oppHealth = _birdOpponent.maxHealth;

            _drawCount = 0;

            // One second more than the 90 that CheckWiner uses when it resets the timer after a
            // first draw.
            BattleTimer = 91;
            stunTimerO = 0;
            stunTimerP = 0;

            _time = 0;

            Transform BirdsGlobeMenu = GameObject.Find("Main").transform.Find("3DModels/Birds");

            // The camera is found by hierarchy path. Its parent, named Pivot, is what CheckKO
            // checks, and its grandparent becomes the camera target.
            cameraGO = GameObject.Find("Camera/Pivot/CameraBattle");
            _cameraTarget = cameraGO.transform.parent.parent;
            cameraGO.GetComponent<Camera>().fieldOfView = 60;

            // Cleared so CheckKO does not ramp time for a previous KO.
            koBirdParticles = null;
            
            FirstPressPos = new PressP();
            // Hides every sibling of the globe menu's Birds object, Birds included, so only the
            // spawned fight models are shown.
            for (int i = 0; i < BirdsGlobeMenu.transform.parent.childCount; i++)
            {
                BirdsGlobeMenu.transform.parent.GetChild(i).gameObject.SetActive(false);
            }

            BirdsModels models = BirdsGlobeMenu.GetComponent<BirdsModels>();

            // Models and materials are indexed by the BirdType value, so those arrays must follow
            // that enum's order.
            GameObject playerObj = MonoBehaviour.Instantiate(models.BirdModels[(int)_birdPlayer.birdType]);
            GameObject opponentObj = MonoBehaviour.Instantiate(models.BirdModels[(int)_birdOpponent.birdType]);

            // Each model's animator sits in its first child's hierarchy; the object moved in
            // battle is the Animator two levels above it.
            animatorPlayer = playerObj.transform.GetChild(0).GetComponentInChildren<Animator>();
            animatorOpponent = opponentObj.transform.GetChild(0).GetComponentInChildren<Animator>();

            ParticlesTransform playerParticle = animatorPlayer.GetComponent<ParticlesTransform>();
            ParticlesTransform opponentParticle = animatorOpponent.GetComponent<ParticlesTransform>();
            playerParticle.player = true;
            opponentParticle.player = false;

            // Particles are activated and the hit text emptied for both birds before their
            // materials are applied.
            playerParticle.Activ();
            opponentParticle.Activ();

            playerParticle.textHit.Activate(string.Empty);
            opponentParticle.textHit.Activate(string.Empty);

            animatorPlayer.SetBool("Dead", false);
            animatorOpponent.SetBool("Dead", false);    

            PlayerManager.SetMaterial(models.BirdMaterials[(int)_birdPlayer.birdType].player[0], playerParticle, _birdPlayer.mainColor, _birdPlayer.secondaryColor, _birdPlayer.skinType);
            PlayerManager.SetMaterial(models.BirdMaterials[(int)_birdOpponent.birdType].opponent[0], opponentParticle, _birdOpponent.mainColor, _birdOpponent.secondaryColor, _birdOpponent.skinType);

            // At the end of each player move, this clears AttackType and counts the player's
            // operations from i onward. If none remain while the fight runs and operations are
            // still left, it calls the fight page's MovesOfOut. For example, i = 4 of 6 with both
            // remaining operations belonging to the opponent gives q = 0 and triggers it.
            animatorPlayer.GetComponent<AnimEvent>().onFinishMove += delegate {
                animatorPlayer.SetInteger("AttackType", -1);
                int q = 0;
                for (int z = this.i; z < this._battleProgram.operations.Count; z++)
                {
                    if (this._battleProgram.operations[z].bird == this._birdPlayer.ownerName)
                    {
                        q++;
                    }
                }
                if (q <= 0 && this.IsFighting && this.i < this._battleProgram.operations.Count)
                {
                    FightPage p = (FightPage)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.PAGE_FIGHT);
                    p.MovesOfOut();
                }
            };
            animatorOpponent.GetComponent<AnimEvent>().onFinishMove += delegate
            {
                animatorOpponent.SetInteger("AttackType", -1);
            };

            BirdObject = animatorPlayer.transform.parent.parent.GetComponent<Animator>().gameObject;
            BirdOpponentObject = animatorOpponent.transform.parent.parent.GetComponent<Animator>().gameObject;

            BirdObject.SetActive(true);
            BirdOpponentObject.SetActive(true);



            // Both birds stand at height 3.5 on the z = 0 line.
            BirdObject.transform.position = new Vector3(right.x, 3.5f, 0);
            BirdOpponentObject.transform.position = new Vector3(left.x, 3.5f, 0);

            BirdObject.transform.eulerAngles = new Vector3(0, right.y, 0);
            BirdOpponentObject.transform.eulerAngles = new Vector3(0, left.y, 0);

            // New lists on each Refresh, so a previous fight's parts are not reused.
            _playerDestructionRigids = new List<Rigidbody>();
            _opponentDestructionRigids = new List<Rigidbody>();

            _opponentDestructionColliders = new List<Collider>();
            _playerDestructionColliders = new List<Collider>();

            Rigidbody[] playerRigid = animatorPlayer.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody rig in playerRigid)
            {
                _playerDestructionRigids.Add(rig);
            }

            Rigidbody[] oppRigid = animatorOpponent.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody rig in oppRigid)
            {
                _opponentDestructionRigids.Add(rig);
            }

            Collider[] playerCollider = animatorPlayer.GetComponentsInChildren<Collider>();
            foreach (Collider collider in playerCollider)
            {
                _playerDestructionColliders.Add(collider);
            }

            Collider[] oppCollider = animatorOpponent.GetComponentsInChildren<Collider>();
            foreach (Collider collider in oppCollider)
            {
                _opponentDestructionColliders.Add(collider);
            }
        }
        #endregion

        /// <summary>
        /// Takes the SpriteGetter from FightPage during STATE_GAME and from
        /// ProgramAFightNewPopUp/Sprites otherwise, then indexes SpriteWeapon by the MoveType
        /// value. Both name lookups need those objects under a root named Canvas.
        /// </summary>
        public static Sprite GetSpriteWeapon(Enumerators.MoveType weapon)
        {
            GameObject Canvas = GameObject.Find("Canvas");
            SpriteGetter sg;
            if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_GAME)
                sg = Canvas.transform.Find("FightPage").GetComponent<SpriteGetter>();
            else
                sg = Canvas.transform.Find("ProgramAFightNewPopUp/Sprites").GetComponent<SpriteGetter>();
            return sg.SpriteWeapon[(int)weapon];
        }

        /// <summary>
        /// Same lookup as GetSpriteWeapon, indexing SpriteTarget by the TargetType value.
        /// </summary>
        public static Sprite GetSpriteTarget(Enumerators.TargetType target)
        {
            GameObject Canvas = GameObject.Find("Canvas");
            SpriteGetter sg;
            if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_GAME)
                sg = Canvas.transform.Find("FightPage").GetComponent<SpriteGetter>();
            else
                sg = Canvas.transform.Find("ProgramAFightNewPopUp/Sprites").GetComponent<SpriteGetter>();
            return sg.SpriteTarget[(int)target];
        }
    }
}
