/*
 * Drives the in-battle HUD. Start hooks game and settings events and OnDestroy removes each of
 * them; in between, connection, weapon, damage, score and end-of-game callbacks switch child
 * widgets on and off. Update polls the local player every frame for health drops and network
 * trouble. Coroutines animate the blood effects and refresh the ping readout every half second.
 * Score and round time come in through SetTeamScores and SetRoundTimer and go out to listeners
 * through onChangeScore and onTimer. At game end it builds the final dialog, reports the ping
 * statistics gathered so far and zeroes the virtual joystick inputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using GooglePlayGames.BasicApi;
using LevelObjects;
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using UnityEngine;

namespace UI.Battle
{
    public class BattleUi : MonoBehaviour
    {
        public GameFinalDlg         m_finalDlgPref;
        public UnityEngine.UI.Button m_videorecordBtn;
        public BattleMenuDlg        m_battleMenu;

        public UnityEngine.UI.Text     m_textPing;
        public UnityEngine.Transform   m_gameControlls;
        public UnityEngine.Transform   m_map;
        public UnityEngine.Transform   m_inGameGui;
        public UnityEngine.UI.Image    m_blood;
        public UnityEngine.Transform   m_attackButton;
        public UnityEngine.Transform   m_reticle;
        public UnityEngine.Transform   m_sniperReticle;
        public UnityEngine.UI.Image    m_bloodTarget;
        public UnityEngine.Transform   m_connectionLostDlg;
        public UnityEngine.UI.Image    m_autoAttackDisable;
        public UnityEngine.UI.Image    m_autoAttackEnable;
        public UnityEngine.Canvas      m_damageViewCanvas;
        public HitText                 m_hitPrefab;
        public TeamListDlg             m_teamListDlg;
        public XpInfoView              m_xpInfoView;
        public UnityEngine.Transform   m_networkProblems;
        
        public int                  EnemyTeamScore { get; private set; }
        public int                  MyTeamScore { get; private set; }

        /// <summary>
        /// Raised by SetRoundTimer with the time sent by the server; RulesInfoView subscribes to
        /// it.
        /// </summary>
        public Action<int>          onTimer;
        public Action<int, int>     onChangeScore;

        private float m_fStartBattleTime;
        /// <summary>
        /// Smoothed ping in milliseconds, updated by UpdatePingTime and reported to analytics when
        /// the game ends.
        /// </summary>
        private int m_iAccumPing;
        /// <summary>
        /// Highest ping seen since UpdatePingTime started; it starts at the ping read when the
        /// coroutine begins.
        /// </summary>
        private int m_iMaxPing;
        private int m_iAccumFps;
        private int m_iMinFps;
        private Coroutine m_animBlood;
        /// <summary>
        /// Health fraction used as the baseline for the blood flash; it starts at full health (1).
        /// </summary>
        private float m_oldPlayerHp = 1f;
        
        private Coroutine m_animBloodTarget;
        /// <summary>
        /// The local player's entry from the end-of-game list. It stays at its earlier value, null
        /// at first, if the list has no entry for the local player's item id.
        /// </summary>
        private MMO.Client.Unity.World.Rules.PlayerInfo m_gameResult;

        /// <summary>
        /// Sets the menu's back reference before showing it; Update also calls this when Escape is
        /// pressed.
        /// </summary>
        public void OnShowBattleMenu()
        {
            m_battleMenu.BattleUi = this;
            m_battleMenu.gameObject.SetActive(true);
        }

        private void Start()
        {
            EntryPoint.AppEntry.Instance.EnableSound = false;
            m_inGameGui.gameObject.SetActive(false);
            m_fStartBattleTime = Time.time;
            Utils.Analytics.AnalyticsManager.Instance.SetCurrentScreen("Battle", "Battle:MAIN");
            Application.targetFrameRate = 60;
            
            // Each handler hooked in Start, including the settings and connecting-result ones
            // below, is removed again in OnDestroy. A handler left on the shared Game instance
            // would keep this object referenced.
            Game.Instance.OnGameEndResult += OnGameEndResult;
            Game.Instance.OnLocalPlayerDeath += OnLocalPlayerDeath;
            Game.Instance.OnConnectPlayer += OnConnectPlayer;
            StartCoroutine(UpdatePingTime());
            
            var p = new Dictionary<string, object>();
            p.Add("ping", Game.Instance.NetGame.PingTime);
            UnityEngine.Analytics.Analytics.CustomEvent("BattleStart", p);
            // The controls and in-game GUI stay hidden, as set at the top of Start, until the
            // local player has connected.
            Game.Instance.WaitPlayerConnected(OnLocalPlayerConnected);
            // The manual attack button and the two indicator images mirror the auto-attack
            // setting; OnChangeAutoAttack repeats this when the setting changes.
            m_attackButton.gameObject.SetActive(!GameSettings.AutoAttackEnable);
            m_autoAttackDisable.gameObject.SetActive(!GameSettings.AutoAttackEnable);
            m_autoAttackEnable.gameObject.SetActive(GameSettings.AutoAttackEnable);
            GameSettings.onChangeAutoAttack += OnChangeAutoAttack;
            Game.Instance.OnConnectingResult += OnConnectingResult;
            
            // Hit numbers spawned by OnPlayerDamageInfo come from this pool, so it is parented to
            // the damage canvas and given 20 instances up front.
            LevelObjects.Factory.Instance.UiPool.ParentObj = m_damageViewCanvas.transform;
            LevelObjects.Factory.Instance.UiPool.ReservePool(m_hitPrefab, 20);
        }

        private void OnConnectingResult(bool connect)
        {
            // A failed connection is reported to analytics with the last server and shows the
            // connection-lost dialog; a successful one changes nothing here.
            if (!connect)
            {
                Utils.Analytics.AnalyticsManager.Instance.OnDisconnectFromBattle(Core.Game.Instance.NetGame.LastServer);
                m_connectionLostDlg.gameObject.SetActive(true);
            }
        }

        public void OnPressGameExit()
        {
            Application.LoadLevel("Start");
            Game.Instance.EndGame();
            if (Reseption.RcClient.Instance != null)
            {
                Reseption.RcClient.Instance.Disconnect();
            }
        }

        private void OnChangeAutoAttack()
        {
            m_attackButton.gameObject.SetActive(!GameSettings.AutoAttackEnable);            
            m_autoAttackDisable.gameObject.SetActive(!GameSettings.AutoAttackEnable);
            m_autoAttackEnable.gameObject.SetActive(GameSettings.AutoAttackEnable);
        }

        private void OnLocalPlayerConnected(MMO.Client.Unity.Item localPlayer)
        {
            localPlayer.PropertyChanged += Item_LocalPlayetPropChanged;
            m_gameControlls.gameObject.SetActive(true);
            m_inGameGui.gameObject.SetActive(true);
        }

        public void OnCreatePlayer(Player pl)
        {
            // Hooks the weapon-change callback so the reticle follows the player's active weapon.
            pl.onChangeActiveWeapon += OnLPChangeActiveWeapon;
        }

        void Item_LocalPlayetPropChanged(MMO.Client.Unity.Item item, string property, object value)
        {
        }

        void OnLPChangeActiveWeapon()
        {
            // A weapon with reticle_zoom above 1 gets the sniper reticle and camera sniper mode
            // only in first-person camera mode, and the normal reticle in third person. Any other
            // weapon, or none, gets the normal reticle with sniper mode off. Example: zoom 4 in
            // FPS mode shows only the sniper reticle.
            if (Game.Instance.Rules.LocalPlayer.ActiveWeapon != null && Game.Instance.Rules.LocalPlayer.ActiveWeapon.WeaponRecord.reticle_zoom.Value > 1f)
            {
                m_reticle.gameObject.SetActive(!Game.Instance.Rules.LocalPlayer.FPSCamMode);
                m_sniperReticle.gameObject.SetActive(Game.Instance.Rules.LocalPlayer.FPSCamMode);
                
                if (Game.Instance.Rules.LocalPlayer.Camera3d != null)
                {
                    Game.Instance.Rules.LocalPlayer.Camera3d.SetSniperMode(Game.Instance.Rules.LocalPlayer.FPSCamMode);
                }
            }
            else
            {
                m_reticle.gameObject.SetActive(true);
                m_sniperReticle.gameObject.SetActive(false);
                
                if (Game.Instance.Rules.LocalPlayer.Camera3d != null)
                {
                    Game.Instance.Rules.LocalPlayer.Camera3d.SetSniperMode(false);
                }
            }
        }

        private void Update()
        {
            // U deactivates the whole UI object; in Unity that also stops its Update and every
            // coroutine it started, including the ping readout.
            if (Input.GetKeyDown(KeyCode.U))
            {
                gameObject.SetActive(false);
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnShowBattleMenu();
            }

            if (Game.Instance.Rules != null && Game.Instance.Rules.LocalPlayer != null)
            {
                // Flashes only when health fell by more than 0.01 below the baseline. Smaller
                // drops leave the baseline as it is, so they add up: going 1.0, then 0.995, then
                // 0.985 triggers on the second step (a drop of 0.015). A rise only moves the
                // baseline up.
                if (m_oldPlayerHp - Game.Instance.Rules.LocalPlayer.HpProgress > 0.01f)
                {
                    m_oldPlayerHp = Game.Instance.Rules.LocalPlayer.HpProgress;
                    m_blood.gameObject.SetActive(true);
                    if (m_animBlood != null)
                    {
                        StopCoroutine(m_animBlood);
                    }
                    // Stopping the running fade first makes a new hit restart the flash at full
                    // opacity.
                    m_animBlood = StartCoroutine(AnimBlood());
                }
                else if (Game.Instance.Rules.LocalPlayer.HpProgress > m_oldPlayerHp)
                {
                    m_oldPlayerHp = Game.Instance.Rules.LocalPlayer.HpProgress;
                }
                
                // The warning follows the movement controller's NetworkProblems flag every frame.
                if (Game.Instance.Rules.LocalPlayer.MovementCtrl.NetworkProblems)
                {
                    m_networkProblems.gameObject.SetActive(true);
                }
                else
                {
                    m_networkProblems.gameObject.SetActive(false);
                }                
            }
        }

        /// <summary>
        /// Fades the blood overlay by 0.05 alpha every 0.05 seconds: about twenty steps, roughly
        /// one second, after which the overlay is hidden. The colour channels other than alpha are
        /// kept.
        /// </summary>
        IEnumerator AnimBlood()
        {
            float alpha = 1f;
            m_blood.color = new Color(m_blood.color.r, m_blood.color.g, m_blood.color.b, alpha);
            
            while (true)
            {
                yield return new WaitForSeconds(0.05f);
                alpha -= 0.05f;
                if (alpha < 0f)
                {
                    m_blood.gameObject.SetActive(false);
                    break;
                }
                m_blood.color = new Color(m_blood.color.r, m_blood.color.g, m_blood.color.b, alpha);
                m_blood.gameObject.SetActive(true);
            }
        }

        private void OnLocalPlayerDeath()
        {
        }

        public void StartVideoRecord()
        {
            // Runs only where Play Games video capture is supported. The overlay opens when the
            // asynchronous availability check succeeds and reports capture available; otherwise
            // the reason is logged.
            if (GooglePlayGames.PlayGamesPlatform.Instance.Video.IsCaptureSupported())
            {
                GooglePlayGames.PlayGamesPlatform.Instance.Video.IsCaptureAvailable(VideoCaptureMode.File, (ResponseStatus status, bool isAvailable) => {
                    if (GooglePlayGames.BasicApi.CommonTypesUtil.StatusIsSuccess(status)) {
                        if (isAvailable) {
                            GooglePlayGames.PlayGamesPlatform.Instance.Video.ShowCaptureOverlay();
                        }
                        else {
                            Debug.Log("Video capture is unavailable. Is the overlay already open?");
                        }
                    } else {

                        Debug.Log("Error: " + status.ToString());
                    }
                });
            }
        }

        private void OnDestroy()
        {
            Game.Instance.OnConnectingResult -= OnConnectingResult;
            Game.Instance.OnConnectPlayer -= OnConnectPlayer;
            Game.Instance.OnLocalPlayerDeath -= OnLocalPlayerDeath;
            Game.Instance.OnGameEndResult -= OnGameEndResult;
            GameSettings.onChangeAutoAttack -= OnChangeAutoAttack;
        }

        void OnConnectPlayer(MMO.Client.Unity.Item item)
        {
            m_teamListDlg.OnConnectPlayer(item);
        }

        
        
        IEnumerator UpdateFrameTime()
        {
            m_iAccumFps = (int)(1f / Time.deltaTime);
            m_iMinFps = m_iAccumFps;
            while(true)
            {
                yield return new WaitForSeconds(0.5f);
                int iFps = (int)(1f / Time.deltaTime);
                m_iAccumFps += iFps;
                if(iFps < m_iMinFps)
                {
                    m_iMinFps = iFps;
                }
            }
        }

        /// <summary>
        /// Every half second it shows the current ping and the rate of the latest frame (1 /
        /// deltaTime, so 0.02 s gives 50), then updates the smoothed and maximum ping.
        /// </summary>
        IEnumerator UpdatePingTime()
        {
            m_iMaxPing = Game.Instance.NetGame.PingTime;
            m_iAccumPing = 0;
            while(true)
            {
                yield return new WaitForSeconds(0.5f);
                m_textPing.text = "Ping: " + Game.Instance.NetGame.PingTime + "ms | fps:" + ((int)(1f / Time.deltaTime)).ToString();
                // Moves a tenth of the way toward the current ping, using integer division.
                // Starting from 0 with a steady 85 ms it goes 8, then 15, and it stops moving once
                // within 9 ms of the current value.
                m_iAccumPing += (Game.Instance.NetGame.PingTime - m_iAccumPing) / 10;
                if(Game.Instance.NetGame.PingTime > m_iMaxPing)
                {
                    m_iMaxPing = Game.Instance.NetGame.PingTime;
                }
            }
        }

        public void DumpStats()
        {
        }

        public void SetRoundTimer(int timeFromSv)
        {
            // With no listener subscribed the server time is dropped.
            if(onTimer != null)
            {
                onTimer(timeFromSv);
            }
        }

        public void SetTeamScores(int myScore, int enemyScore)
        {
            // The properties are set before listeners run, so a listener reading MyTeamScore or
            // EnemyTeamScore sees the new values.
            MyTeamScore = myScore;
            EnemyTeamScore = enemyScore;
            
            if(onChangeScore != null)
            {
                onChangeScore(myScore, enemyScore);
            }
        }

        

        public void OnShowCommandsInfoDlg()
        {
            // Toggles on activeInHierarchy, so a dialog hidden only because a parent is inactive
            // counts as closed and is shown.
            if (!m_teamListDlg.gameObject.activeInHierarchy)
            {
                m_teamListDlg.Show(true);
            }
            else
            {
                m_teamListDlg.Show(false);
            }
        }
        
        public void OnHoldSprintBtn()
        {
            // Sets the virtual joystick's sprint input to one; OnGameEndResult sets it, and jump,
            // back to zero.
            Utils.Joystick.Joystick.SetValue("sprint", Vector4.one);
        }

        public void OnPressReload()
        {
            // Asks the server to put the active weapon into the reload state; the local player is
            // expected to have an active weapon.
            Cl2Sv_ChangeWeaponState.SendRequest(MMO.Client.Unity.NetGame.Instance, Game.Instance.Rules.LocalPlayer.ActiveWeapon.Id,
                (byte) Game.Instance.Rules.LocalPlayer.ActiveWeapon.Slot.Type, EWeaponState.Reload,
                null);
        }

        public void OnChangeViewBtn()
        {
            Game.Instance.Rules.LocalPlayer.OnChangeViewMode();
            // The reticle check runs after the view switch so it reads the new FPSCamMode.
            OnLPChangeActiveWeapon();
        }

        public void OnPressShowMap()
        {
            m_map.gameObject.SetActive(true);
        }

        public void OnPressAutoAttack()
        {
            // Flips the stored auto-attack flag between 0 and 1, with a missing key counting as 0.
            // It writes the flag under both the settings key and the same key prefixed with
            // "OptionsDlg", saves, and then applies the setting.
            int currentValue = PlayerPrefs.GetInt(GameSettings.PlayerPrefs_AutoAttack, 0);
            currentValue = 1 - currentValue;
            PlayerPrefs.SetInt(GameSettings.PlayerPrefs_AutoAttack, currentValue);
            PlayerPrefs.SetInt("OptionsDlg" + GameSettings.PlayerPrefs_AutoAttack, currentValue);
            PlayerPrefs.Save();
            GameSettings.ApplyAutoAttack();
        }

        public void OnHoldJumpBtn()
        {
            Utils.Joystick.Joystick.SetValue("jump", Vector4.one);
        }
        
        public void OnPlayerDamageInfo(MMO.Client.Unity.Item caster, Sv2Cl_DamageInfo data)
        {
            // A null caster is ignored. When the local player is the caster, the dealt damage is
            // shown as a pooled floating number and in the XP view; for any other caster the
            // blood-direction image turns toward the source of the hit.
            if (caster == null)
            {
                return;
            }
            
            if (caster.Id == Game.Instance.Rules.LocalPlayer.Item.Id)
            {
                // The number is placed 40 units in front of the camera and 2 units up.
                Vector3 pos = Game.Instance.Rules.LocalPlayer.Camera3d.Camera.transform.position + 40f * Game.Instance.Rules.LocalPlayer.Camera3d.Camera.transform.forward + Vector3.up * 2f;

                var hitPr = Factory.Instance.UiPool.Instantiate(m_hitPrefab).GetComponent<HitText>();
                hitPr.SetText(pos, data.damage.ToString());
                hitPr.SetNoUse(5f);
                
                m_xpInfoView.ShowDamageInfo(data);
            }
            else
            {
                Vector3 forward = Game.Instance.Rules.LocalPlayer.transform.forward;
                // Points from the caster to the player and is flattened below; Vector3.Angle does
                // not need it renormalised.
                Vector3 toEnemy = (Game.Instance.Rules.LocalPlayer.transform.position - caster.Position).normalized;
                forward.y = 0f;
                toEnemy.y = 0f;

                float scale = 0f;
                // The vertical sign of the cross product tells which side of forward the vector
                // lies on, turning the unsigned angle into a signed one.
                if (Vector3.Dot(Vector3.Cross(forward, toEnemy), Vector3.up) > 0f)
                {
                    scale = 1f;
                }
                else
                {
                    scale = -1f;
                }
                // Worked cases: a caster straight behind gives toEnemy along forward, angle 0,
                // rotation 180. A caster straight ahead gives angle 180, rotation 0 or 360, which
                // is the same orientation.
                m_bloodTarget.transform.rotation = Quaternion.Euler(0f, 0f, 180f - scale * Vector3.Angle(forward, toEnemy));

                if (m_animBloodTarget != null)
                {
                    StopCoroutine(m_animBloodTarget);
                }

                m_animBloodTarget = StartCoroutine(AnimateBloodTarget());
            }
        }

        /// <summary>
        /// Shows the direction image, then lowers its alpha by the frame time each frame, so it
        /// fades over about one second at any frame rate before being hidden.
        /// </summary>
        IEnumerator AnimateBloodTarget()
        {
            m_bloodTarget.gameObject.SetActive(true);
            float alpha = 1f;
            
            while (true)
            {
                yield return null;
                m_bloodTarget.color = new Color(m_bloodTarget.color.r, m_bloodTarget.color.g, m_bloodTarget.color.b, alpha);
                alpha -= Time.deltaTime;
                if (alpha < 0f)
                {
                    break;
                }
            }
            m_bloodTarget.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Formats seconds as H:MM:SS when there is at least an hour, otherwise as M:SS with
        /// unpadded minutes; for non-negative input the seconds always get two digits. Examples:
        /// 3725 gives "1:02:05", 605 gives "10:05" and 5 gives "0:05".
        /// </summary>
        public static string Time2Str(int iTime)
        {
            int iSec = 0;
            int iMin = 0;
            int iHr = 0;
            int tmp = iTime;
            if(tmp >= 3600)
            {
                iHr = tmp / 3600;
                tmp = tmp % 3600;
            }
            if(tmp >= 60)
            {
                iMin = tmp / 60;
                tmp = tmp % 60;
            }
            iSec = tmp;
            string sRet = string.Empty;
            if(iHr > 0)
            {
                sRet = iHr.ToString() + ":";
            }
            if(iMin < 10 && iHr > 0)
            {
                sRet = sRet + "0" + iMin.ToString() + ":";
            }
            else
            {
                sRet = sRet + iMin.ToString() + ":";
            }
            if (iSec < 10 && (iMin > 0 || iHr > 0))
            {
                sRet = sRet + "0" + iSec.ToString();
            }
            else if(iSec < 10)
            {
                sRet = sRet + "0" + iSec.ToString();
            }
            else
            {
                sRet += iSec.ToString();
            }
            return sRet;
        }

        private void OnGameEndResult(int iWinnerTeam, List<MMO.Client.Unity.World.Rules.PlayerInfo> arInfo)
        {
            DumpStats();
            // Matches the local player's entry by item id; every entry is checked, so the last
            // match wins.
            foreach(var itInfo in arInfo)
            {
                if(itInfo.AvatarId == Game.Instance.Rules.LocalPlayer.Item.Id)
                {
                    m_gameResult = itInfo;
                }
            }
            m_inGameGui.gameObject.SetActive(false);
            // The final dialog is created as a child of this object without keeping world
            // position, so it lays out inside this canvas.
            GameFinalDlg dlg = Instantiate(m_finalDlgPref);
            dlg.transform.SetParent(transform, false);
            dlg.Init(iWinnerTeam, arInfo);

            int mainId = Game.Instance.NetGame.Avatar.Id;
            // Reports the result together with the maximum and smoothed ping gathered by
            // UpdatePingTime.
            Utils.Analytics.AnalyticsManager.Instance.OnBattleEnd(m_gameResult, m_iMaxPing, m_iAccumPing);
            // Zeroes the sprint, jump, attack and move inputs, so no value set during play stays
            // in the virtual joystick.
            Utils.Joystick.Joystick.SetValue("sprint", Vector4.zero);
            Utils.Joystick.Joystick.SetValue("jump", Vector4.zero);
            Utils.Joystick.Joystick.SetValue("attack", Vector4.zero);
            Utils.Joystick.Joystick.SetValue("move", Vector4.zero);
        }
    }
}
