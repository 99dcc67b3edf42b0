/*
 * Records gameplay, purchase, tutorial and error events, and sends each one through one private
 * helper to Unity Analytics, Fabric Answers and Firebase. One lazily created instance is shared by
 * all callers. Init sets the user id and the Firebase user properties from the server client's
 * record. Running totals (battles, time in game, gold, boxes) and the per-event counters are kept
 * in PlayerPrefs and saved after each change, so they survive restarts. Many methods bump a stored
 * counter first and also send a first_ event when it reads 1, and CustomEvent adds time in game,
 * battle count and level to every event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace Utils.Analytics
{
    public class AnalyticsManager
    {
        private static  AnalyticsManager s_manager;
        /// <summary>
        /// Creates the manager on first access and returns that same object on every later access.
        /// </summary>
        public static   AnalyticsManager Instance
        {
            get
            {
                if (s_manager == null)
                {
                    s_manager = new AnalyticsManager();
                }
                return s_manager;
            }
        }

        /// <summary>
        /// Holds Time.time, in whole seconds, as of the last OnBattleEnd. It starts at 0 for each
        /// instance, so the first battle end counts the time since app start.
        /// </summary>
        private int m_oldSynchTimeInGame;
        /// <summary>
        /// Holds the level cached by the PlayerLevel setter. PlayerLevel returns it when the server
        /// record is missing or its Xp is 0, and it stays 0 until that setter runs.
        /// </summary>
        private int m_level;
        //---------------------------
        //-----------PROP------------
        //---------------------------

        public int BattlesCount
        {
            get
            {
                // This count is raised only in OnBattleEnd.
                return PlayerPrefs.GetInt("Analytics_battleCounts", 0);
            }
        }
        public int TimeInGame
        {
            get
            {
                // Total seconds of play, added to only by OnBattleEnd.
                return PlayerPrefs.GetInt("Analytics_inGameTime", 0);
            }
        }
        public  int     CurrGoldsPerLvl
        {
            get
            {
                return  PlayerPrefs.GetInt("Analytics_goldsPerLvl", 0);
            }
            private
                set
            {
                // Setting adds rather than assigns, and the value goes into both the per-level and
                // the lifetime gold totals. With 100 and 500 stored, setting 30 leaves 130 and
                // 530.
                int scoreGolds = PlayerPrefs.GetInt("Analytics_goldsPerLvl", 0);
                scoreGolds += value;
                PlayerPrefs.SetInt("Analytics_goldsPerLvl", scoreGolds);
                int scoreGoldsFull = PlayerPrefs.GetInt("Analytics_goldsFull", 0);
                scoreGoldsFull += value;
                PlayerPrefs.SetInt("Analytics_goldsFull", scoreGoldsFull);
                PlayerPrefs.Save();
            }
        }
        public int      FullCollectedGold
        {
            get
            {
                return PlayerPrefs.GetInt("Analytics_goldsFull", 0);
            }
        }
        public int      FullCollectedBoxes
        {
            get
            {
                return PlayerPrefs.GetInt("Analytics_boxFull", 0);
            }
        }
        //-------
        public void OnIAPCompleteError(string name, Exception e)
        {
            string nameEvent = "iap_complete_error";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            // e is read directly, so a null e throws here before anything is sent.
            paramsEv.Add("source", e.Source);
            paramsEv.Add("msg", e.Message);
            paramsEv.Add("iap", name);

            CustomEvent(nameEvent, paramsEv);
        }
        public int      CurrBoxPerLvl
        {
            get
            {
                return  PlayerPrefs.GetInt("Analytics_boxPerLvl", 0);
            }
            private
                set
            {
                // Uses the same add rule as CurrGoldsPerLvl: the value is added to both the
                // per-level and the lifetime box totals.
                int scoreBox = PlayerPrefs.GetInt("Analytics_boxPerLvl", 0);
                scoreBox += value;
                PlayerPrefs.SetInt("Analytics_boxPerLvl", scoreBox);
                int scoreBoxFull = PlayerPrefs.GetInt("Analytics_boxFull", 0);
                scoreBoxFull += value;
                PlayerPrefs.SetInt("Analytics_boxFull", scoreBoxFull);
                PlayerPrefs.Save();
            }
        }
        public string PlayerLevel
        {
            get
            {
                // Prefers the level computed from the live server Xp. It falls back to m_level
                // when the client, its record or a non-zero Xp is not available. The result is a
                // string because it is sent as an event value and also becomes part of event
                // names.
                if (Reseption.RcClient.Instance == null)
                    return m_level.ToString();

                if (Reseption.RcClient.Instance.Rc == null)
                    return m_level.ToString();
                if (Reseption.RcClient.Instance.Rc.Xp == 0)
                    return m_level.ToString();
                return Core.Game.Xp2LevelId(Reseption.RcClient.Instance.Rc.Xp).ToString();
            }
            set
            {
                // Only the side effect matters here: setting recomputes m_level from the current
                // Xp, and it throws if the client or its record is null.
                m_level = Core.Game.Xp2LevelId(Reseption.RcClient.Instance.Rc.Xp);
            }
        }






        //---------------------------
        //-----------API-------------
        //---------------------------

        public void Init(string clientId)
        {
            // Everything runs inside one try. A missing client or record logs the exception and
            // leaves the later properties unset, while the user ids set before it stay in place.
            try
            {
                UnityEngine.Analytics.Analytics.SetUserId(clientId);
                Firebase.Analytics.FirebaseAnalytics.SetUserId(clientId);

                SetUserProperty("name", Reseption.RcClient.Instance.Rc.UserName);
                // Hard and soft currency are sent as range labels from MoneySigmentation, not as
                // exact amounts.
                SetUserProperty("hard", MoneySigmentation(Reseption.RcClient.Instance.Rc.Money));
                SetUserProperty("soft", MoneySigmentation(Reseption.RcClient.Instance.Rc.Golds));
                SetUserProperty("level", StaticData.Player.PlayerUtils.Xp2Level(Reseption.RcClient.Instance.Rc.Xp).ToString());
                SetUserProperty("vip", Reseption.RcClient.Instance.Rc.IsVip.ToString());
                SetUserProperty("battles", BattlesCount.ToString());

                // Caches the level through the setter, so PlayerLevel has a fallback later.
                PlayerLevel = "init";
            }
            catch (Exception ee)
            {
                Debug.LogError(ee.ToString());
            }
        }
        public void OnLike(string name)
        {
            string nameEvent = "on_likeus";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("social", name);

            CustomEvent(nameEvent, paramsEv);
        }
        public void SetUserProperty(string name, string value)
        {
            // Goes only to Firebase; Unity Analytics and Fabric get no user properties here.
            Firebase.Analytics.FirebaseAnalytics.SetUserProperty(name, value);
           
        }

        public void OnFirstStart()
        {           
            string nameEvent = "first_start";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("language", Application.systemLanguage.ToString());
            
            CustomEvent(nameEvent, paramsEv);
        }

        public void OnTutorialComplite(string name)
        {
            string nameEvent = "tutorial_complite";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("tutorial", name);

            CustomEvent(nameEvent, paramsEv);
        }
        public void OnTutorialStep(string name, int step)
        {
            string nameEvent = "tutorial_step";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("tutorial", name);
            // The step number is sent as a string.
            paramsEv.Add("step", step.ToString());

            CustomEvent(nameEvent, paramsEv);
        }

        public void OnPlayerLevelUp()
        {
            string nameEvent = "player_level_up";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("gold_full", FullCollectedGold);
            paramsEv.Add("gold_lvl", CurrGoldsPerLvl);
            paramsEv.Add("box_full", FullCollectedBoxes);
            paramsEv.Add("box_lvl", CurrBoxPerLvl);
            paramsEv.Add("language", Application.systemLanguage.ToString());

            CustomEvent(nameEvent, paramsEv);

            // Per-level totals are cleared only after the event is sent, so gold_lvl and box_lvl
            // describe the level just finished. Lifetime totals are kept.
            PlayerPrefs.SetInt("Analytics_boxPerLvl", 0);
            PlayerPrefs.SetInt("Analytics_goldsPerLvl", 0);
            PlayerPrefs.Save();
        }
        public void AddRewardGold(int golds, bool box)
        {
            // Each call adds golds to the per-level and lifetime gold totals. When box is true, it
            // also adds one box to the box totals.
            CurrGoldsPerLvl = golds;
            if (box)
                CurrBoxPerLvl = 1;
        }

        public void OnBuyBox(int boxId)
        {
            // The counter is bumped before sending, so the first purchase ever reports count 1.
            int co = GetIncrimentCounter("OnBuyBox_count");

            string nameEvent = "buy_box";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("box_id", boxId.ToString());

            paramsEv.Add("count", co);

            CustomEvent(nameEvent, paramsEv);
        }
        public void OnBuyGoldPack(int packId)
        {
            int co = GetIncrimentCounter("OnBuyGoldPack_count");

            string nameEvent = "buy_gold_pack";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("pack_id", packId.ToString());

            paramsEv.Add("count", co);

            CustomEvent(nameEvent, paramsEv);

            //-----first-------
            if (co == 1)
            {
                // Sent in addition to buy_gold_pack, and only when the stored counter was 0 before
                // this call.
                nameEvent = "first_gold_pack";
                paramsEv = new Dictionary<string, object>();
                paramsEv.Add("pack_id", packId.ToString());
                paramsEv.Add("count", co);
                CustomEvent(nameEvent, paramsEv);
            }
        }
        public void OnSpendMoney(string product, int price)
        {
            int co = GetIncrimentCounter("OnSpendMoney_count");

            string nameEvent = "spend_money";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("product", product);
            paramsEv.Add("price", price);
            paramsEv.Add("count", co);

            CustomEvent(nameEvent, paramsEv);

            //-----first-------
            if (co == 1)
            {
                nameEvent = "first_spend_money";
                paramsEv = new Dictionary<string, object>();
                paramsEv.Add("product", product);
                paramsEv.Add("price", price);
                paramsEv.Add("count", co);
                CustomEvent(nameEvent, paramsEv);
            }
        }


        public void OnTransactionComplite(string packId, double price, string isoCode)
        {
            int co = GetIncrimentCounter("OnTransactionComplite_count");

            // Here the first_ event goes out before the regular one, unlike in the other counted
            // methods.
            if (co == 1)
            {
                string nameEvent = "first_iap_complite";
                Dictionary<string, object> paramsEv = new Dictionary<string, object>();
                paramsEv.Add("packId", packId);
                // Price is narrowed to float because CustomEvent's Firebase step keeps only
                // string, float and int values.
                paramsEv.Add("price", (float)price);
                paramsEv.Add("currency", isoCode);
                CustomEvent(nameEvent, paramsEv);
            }

            string name = "iap_complite";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("packId", packId);
            param.Add("price", (float)price);
            param.Add("currency", isoCode);
            param.Add("count", co);

            CustomEvent(name, param);
        }
        public void OnStartBattle(string map, string rules)
        {
            string nameEvent = "start_battle";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("map", map);
            paramsEv.Add("rules", rules);

            CustomEvent(nameEvent, paramsEv);
        }
        public void OnOpenBoxBuyHard(int boxId, int cost)
        {
            int co = GetIncrimentCounter("OnOpenBoxBuyHard_count");

            string nameEvent = "open_box_hard";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("box_id", boxId.ToString());
            paramsEv.Add("cost", cost);
            paramsEv.Add("count", co);

            CustomEvent(nameEvent, paramsEv);

            //-----first-------
            if (co == 1)
            {
                // Unlike open_box_hard, this first_ event carries no count.
                nameEvent = "first_open_box_hard";
                paramsEv = new Dictionary<string, object>();
                paramsEv.Add("box_id", boxId.ToString());
                paramsEv.Add("cost", cost);
                CustomEvent(nameEvent, paramsEv);
            }
        }

        public void OnBuyHat(string name, int price, bool isHardPrice, bool isVip)
        {
            int money = 0;
            int golds = 0;
            // The price goes into money for hard-currency buys and into golds otherwise, with the
            // other left at 0; isHardPrice also picks the event name. The bool vip value is not
            // one of the types passed on to Firebase.
            if (isHardPrice)
                money = price;
            else
                golds = price;

            if (!isHardPrice)
            {
                string nameEvent = "buy_hat";
                Dictionary<string, object> paramsEv = new Dictionary<string, object>();
                paramsEv.Add("name", name);
                paramsEv.Add("money", money);
                paramsEv.Add("golds", golds);
                paramsEv.Add("vip", isVip);

                CustomEvent(nameEvent, paramsEv);
            }
            else
            {
                string nameEvent = "buy_hat_prem";
                Dictionary<string, object> paramsEv = new Dictionary<string, object>();
                paramsEv.Add("name", name);
                paramsEv.Add("money", money);
                paramsEv.Add("golds", golds);
                paramsEv.Add("vip", isVip);

                CustomEvent(nameEvent, paramsEv);
            }
        }
        public void OnBattleEnd(MMO.Client.Unity.World.Rules.PlayerInfo info,  int maxPing, int awPing)
        {
            int battleCounts = PlayerPrefs.GetInt("Analytics_battleCounts", 0);
            battleCounts++;
            // The battle count is stored before the first-battle check, so battleCounts == 1 marks
            // the first battle ever recorded in this device's PlayerPrefs.
            PlayerPrefs.SetInt("Analytics_battleCounts", battleCounts);
            PlayerPrefs.Save();

            int inGameTime = PlayerPrefs.GetInt("Analytics_inGameTime", 0);
            // Adds the whole seconds since the previous call. With m_oldSynchTimeInGame at 300 and
            // Time.time at 512.8, 212 is added and 512 becomes the new mark.
            inGameTime += ((int)Time.time - m_oldSynchTimeInGame);
            m_oldSynchTimeInGame = (int)Time.time;
            PlayerPrefs.SetInt("Analytics_inGameTime", inGameTime);
            PlayerPrefs.Save();


            if (battleCounts == 1)
            {
                string nameEvent = "first_battle_end";
                Dictionary<string, object> paramsEv = new Dictionary<string, object>();
                paramsEv.Add("xp", info.Xp);
                paramsEv.Add("gold", info.Golds);
                paramsEv.Add("kills", info.Kills);
                paramsEv.Add("deads", info.Deads);
                paramsEv.Add("awping", awPing);
                paramsEv.Add("maxping", maxPing);

                // session_time is the number of seconds since the app started, not the length of
                // the battle.
                paramsEv.Add("session_time", (int)Time.time);

                CustomEvent(nameEvent, paramsEv);
            }

            string name = "battle_end";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("xp", info.Xp);
            param.Add("gold", info.Golds);
            param.Add("kills", info.Kills);
            param.Add("deads", info.Deads);
            param.Add("awping", awPing);
            param.Add("maxping", maxPing);

            param.Add("session_time", (int)Time.time);

            CustomEvent(name, param);

            //----level version
            string nameLvl = "battle_end_lvl_" + PlayerLevel;
            // The name built above includes the level, for example battle_end_lvl_5. This variant
            // carries no ping values.
            param = new Dictionary<string, object>();
            param.Add("xp", info.Xp);
            param.Add("gold", info.Golds);
            param.Add("kills", info.Kills);
            param.Add("deads", info.Deads);
            param.Add("session_time", (int)Time.time);

            CustomEvent(nameLvl, param);


        }
        public void OnLobbyRestart(string name, string err)
        {
            string nameEvent = "lobby_restart";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("name", name); 
            paramsEv.Add("error", err);
            paramsEv.Add("language", Application.systemLanguage.ToString());

            CustomEvent(nameEvent, paramsEv);
        }
        public void OnBuyConsumable(string name)
        {
            string nameEvent = "buy_consumable";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("name", name);

            CustomEvent(nameEvent, paramsEv);
        }
        public void OnLogin(bool success, string internet, string err)
        {
            string nameEvent = "login";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("success", success.ToString());
            paramsEv.Add("internet", internet.ToString());
            paramsEv.Add("err", err.ToString());

            CustomEvent(nameEvent, paramsEv);
        }
        public void OnBuyWeapon(string name, string level)
        {
            string nameEvent = "buy_weapon";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("name", name);
            paramsEv.Add("level", level);

            CustomEvent(nameEvent, paramsEv);
        }
        public void OnBuyParachute(string name, int price, bool isHardPrice, bool isVip)
        {
            int money = 0;
            int golds = 0;
            if (isHardPrice)
                money = price;
            else
                golds = price;
            // Follows the same money/golds split and event choice as OnBuyHat.
            if (!isHardPrice)
            {
                string nameEvent = "buyParachute";
                Dictionary<string, object> paramsEv = new Dictionary<string, object>();
                paramsEv.Add("name", name);
                paramsEv.Add("money", money);
                paramsEv.Add("golds", golds);
                paramsEv.Add("vip", isVip);

                CustomEvent(nameEvent, paramsEv);
            }
            else
            {
                string nameEvent = "buyParachute_Prem";
                Dictionary<string, object> paramsEv = new Dictionary<string, object>();
                paramsEv.Add("name", name);
                paramsEv.Add("money", money);
                paramsEv.Add("golds", golds);
                paramsEv.Add("vip", isVip);

                CustomEvent(nameEvent, paramsEv);
            }
        }

        public void OnStartUpgrade(string itemType, string item, int level, string type, int cost)
        {
            int co = GetIncrimentCounter("OnStartUpgrade_count");

            // The event name includes itemType, so an itemType of gun gives upgrade_start_gun. One
            // counter is shared by all item types, so first_upgrade_start fires only once overall.
            string nameEvent = "upgrade_start_" + itemType;
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("item", item);
            paramsEv.Add("level", level.ToString());
            paramsEv.Add("type", type);
            paramsEv.Add("cost", cost);
            paramsEv.Add("count", co);

            CustomEvent(nameEvent, paramsEv);

            //-----first-------
            if (co == 1)
            {
                nameEvent = "first_upgrade_start";
                paramsEv = new Dictionary<string, object>();
                paramsEv.Add("item", item);
                paramsEv.Add("level", level.ToString());
                paramsEv.Add("type", type);
                paramsEv.Add("cost", cost);
                CustomEvent(nameEvent, paramsEv);
            }
        }
        public void OnEndUpgrade(string itemType, string item, byte upgrateType, int money, int level)
        {
            string nameEvent = "upgrade_end_" + itemType;
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("item", item);
            paramsEv.Add("level", level.ToString());
            // The byte is widened to int because CustomEvent's Firebase step keeps only int, float
            // and string values.
            paramsEv.Add("type", (int)upgrateType);
            paramsEv.Add("cost", money);

            CustomEvent(nameEvent, paramsEv);
        }


        public void OnRequestShowAds(string adsName)
        {
            // Counts every ad request across sessions. Unlike the purchase methods, there is no
            // first_ event here.
            int co = GetIncrimentCounter("OnRequestShowAds_count");

            string nameEvent = "request_show_ads";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("count", co);
            paramsEv.Add("networkId", adsName);
            paramsEv.Add("language", Application.systemLanguage.ToString());

            CustomEvent(nameEvent, paramsEv);
        }

        private int GetIncrimentCounter(string name)
        {
            // Reads the counter stored under "anl_" plus name, increments it, stores and saves it,
            // and returns the new value. The first call for a name therefore returns 1, and each
            // name has its own counter.
            int oldCo = PlayerPrefs.GetInt("anl_" + name, 0);
            oldCo += 1;
            PlayerPrefs.SetInt("anl_" + name, oldCo);
            PlayerPrefs.Save();
            return oldCo;
        }

        public void OnDisconnectFromBattle(string serverName)
        {
            string nameEvent = "disconnect_battle";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("server", serverName);
            paramsEv.Add("language", Application.systemLanguage.ToString());

            CustomEvent(nameEvent, paramsEv);
        }


        public void SetCurrentScreen(string screenName, string className)
        {
            Debug.Log("SetCurrentScreen: " + screenName + "." + className);
            // Logged locally and passed only to Firebase; it does not go through CustomEvent.
            Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen(screenName, className);
        }

        public void OnUpdateDb_Start()
        {
            string nameEvent = "update_db_start";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("language", Application.systemLanguage.ToString());

            CustomEvent(nameEvent, paramsEv);
        }
        public void OnUpdateDb_Error(string name, string host)
        {
            string nameEvent = "update_db_error";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("language", Application.systemLanguage.ToString());
            paramsEv.Add("error", name);
            paramsEv.Add("host", host);
            paramsEv.Add("os", SystemInfo.operatingSystem);

            CustomEvent(nameEvent, paramsEv);
        }

        public void OnUpdateDb_ErrorLoad(string name)
        {
            string nameEvent = "update_db_errorload";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("language", Application.systemLanguage.ToString());
            paramsEv.Add("error", name);
            paramsEv.Add("os", SystemInfo.operatingSystem);

            CustomEvent(nameEvent, paramsEv);
        }

        public void OnShowOurBanner()
        {
            string nameEvent = "show_our_banner";
            Dictionary<string, object> paramsEv = new Dictionary<string, object>();
            paramsEv.Add("language", Application.systemLanguage.ToString());

            CustomEvent(nameEvent, paramsEv);
        }




        //----CORE----
        private string MoneySigmentation(int count)
        {
            // Returns the label of the first upper bound that the amount is below. For example,
            // 1200 gives "< 1500" and 10000 gives "< 50k"; zero or negative amounts give "< 10",
            // and 100000 or more gives "> 100k".
            if (count < 10)
                return "< 10";
            if (count < 50)
                return "< 50";
            if (count < 100)
                return "< 100";
            if (count < 250)
                return "< 250";
            if (count < 500)
                return "< 500";
            if (count < 800)
                return "< 800";
            if (count < 1000)
                return "< 1000";
            if (count < 1500)
                return "< 1500";
            if (count < 2000)
                return "< 2000";
            if (count < 4000)
                return "< 4000";
            if (count < 8000)
                return "< 8000";
            if (count < 10000)
                return "< 10k";
            if (count < 50000)
                return "< 50k";
            if (count < 100000)
                return "< 100k";
            return "> 100k";
        }

        private void CustomEvent(string name,  Dictionary<string, object> param)
        {
            // Adds the shared context keys to the caller's own dictionary. Dictionary.Add throws
            // on a duplicate key, so callers must not use __ingame_time, __battle_counts or
            // __level themselves.
            param.Add("__ingame_time", TimeInGame);
            param.Add("__battle_counts", BattlesCount);
            param.Add("__level", PlayerLevel);

            // The Unity and Fabric calls are outside the try, so an exception from either reaches
            // the caller and the Firebase step is skipped.
            UnityEngine.Analytics.Analytics.CustomEvent(name, param);
            Fabric.Answers.Answers.LogCustom(name, param);

            try
            {
                // Firebase takes typed parameters, so each value is converted by its exact runtime
                // type: string stays string, float widens to double and int widens to long. Values
                // of any other type, such as bool or double, are left out. A null value makes
                // GetType throw, which the catch logs, and then nothing is sent to Firebase.
                List<Firebase.Analytics.Parameter> list = new List<Firebase.Analytics.Parameter>();
                foreach (KeyValuePair<string, object> pair in param)
                {    
                    if (pair.Value.GetType().Equals(typeof(string)))
                    {
                        list.Add(new Firebase.Analytics.Parameter(pair.Key, (string)pair.Value));
                    }
                    if (pair.Value.GetType().Equals(typeof(float)))
                    {
                        list.Add(new Firebase.Analytics.Parameter(pair.Key, (double)(float)pair.Value));
                    }
                    if (pair.Value.GetType().Equals(typeof(int)))
                    {
                        list.Add(new Firebase.Analytics.Parameter(pair.Key, (long)(int)pair.Value));
                    }
                }


                Firebase.Analytics.FirebaseAnalytics.LogEvent(name, list.ToArray());
            }
            catch(Exception ee)
            {
                Debug.LogError(ee.ToString());
            }
        }
    }
}
