/*
 * Reads and writes the player's record straight through PlayerPrefs, under keys that all begin
 * with one prefix. Apart from AppIsNewInstalled nothing is cached, so every get reads storage and
 * every set writes it. Booleans are stored as ints, the daily time as tick text and the character
 * records as a JSON list. The constructor alone records whether this is a new install, before it
 * stores the version.
 */
namespace TabTale.Zenmenia
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The player's kept record. Every value lives in PlayerPrefs, so it outlives a run.
    /// </summary>
    public class GameRecordStateModel
    {
        /// <summary>
        /// Prefixed onto each key, so these entries cannot clash with PlayerPrefs keys that lack
        /// it; HasIntKey and the other raw accessors add it too.
        /// </summary>
        const string KeyPrefix = "GameRecord.";
        const string CurrentAppVersion = "1.0";

        /// <summary>
        /// HasKey must be read before SetString writes the key, or every install would read as old.
        /// A second instance in the same run reads false, because the first already stored the
        /// version.
        /// </summary>
        public GameRecordStateModel()
        {
            // A record with no stored version is a new install; the version is stored from now on.
            AppIsNewInstalled = !PlayerPrefs.HasKey(KeyPrefix + "AppVersion");
            PlayerPrefs.SetString(KeyPrefix + "AppVersion", CurrentAppVersion);
        }

        public bool AppIsNewInstalled { get; private set; }

        public string AppVersion
        {
            get { return PlayerPrefs.GetString(KeyPrefix + "AppVersion"); }
        }

        static int GetRecordInt(string pName, int pDefault) { return PlayerPrefs.GetInt(KeyPrefix + pName, pDefault); }
        static void SetRecordInt(string pName, int pValue) { PlayerPrefs.SetInt(KeyPrefix + pName, pValue); }
        /// <summary>
        /// Any nonzero int reads as true, and a missing key reads as false through the default of
        /// 0.
        /// </summary>
        static bool GetRecordBool(string pName) { return GetRecordInt(pName, 0) != 0; }
        static void SetRecordBool(string pName, bool pValue) { SetRecordInt(pName, pValue ? 1 : 0); }

        /// <summary>
        /// The chosen character's int value; -1 until one is saved.
        /// </summary>
        public int GetCharacterRecordIndex
        {
            get { return GetRecordInt("CharacterIndex", -1); }
            set { SetRecordInt("CharacterIndex", value); }
        }

        /// <summary>
        /// Each entry is a TallenorCharacterRecordData as JSON.
        /// </summary>
        public List<string> GetCharacterRecordDataList
        {
            get
            {
                string pJson = PlayerPrefs.GetString(KeyPrefix + "CharacterRecords", string.Empty);
                // A missing or empty entry gives a fresh empty list. Each get parses anew, so
                // editing the returned list stores nothing until the whole list is assigned back.
                return string.IsNullOrEmpty(pJson) ? new List<string>() : LitJson.JsonMapper.ToObject<List<string>>(pJson);
            }
            set { PlayerPrefs.SetString(KeyPrefix + "CharacterRecords", LitJson.JsonMapper.ToJson(value)); }
        }

        public int dailyInvitationCount
        {
            get { return GetRecordInt("DailyInvitationCount", 0); }
            set { SetRecordInt("DailyInvitationCount", value); }
        }

        public bool dailyInvitationShowed
        {
            get { return GetRecordBool("DailyInvitationShowed"); }
            set { SetRecordBool("DailyInvitationShowed", value); }
        }

        /// <summary>
        /// When the next daily gift is due; DateTime.MinValue until one is set.
        /// </summary>
        public DateTime nextDailyTime
        {
            get
            {
                string pTicks = PlayerPrefs.GetString(KeyPrefix + "NextDailyTime", string.Empty);
                // Ticks are kept as text because a long does not fit PlayerPrefs' int; a stored
                // value that isn't a number makes long.Parse throw.
                return string.IsNullOrEmpty(pTicks) ? DateTime.MinValue : new DateTime(long.Parse(pTicks));
            }
            set { PlayerPrefs.SetString(KeyPrefix + "NextDailyTime", value.Ticks.ToString()); }
        }

        public int totalSessionNum
        {
            get { return GetRecordInt("TotalSessionNum", 0); }
            set { SetRecordInt("TotalSessionNum", value); }
        }

        /// <summary>
        /// Minutes played.
        /// </summary>
        public int totalTime
        {
            get { return GetRecordInt("TotalTime", 0); }
            set { SetRecordInt("TotalTime", value); }
        }

        public int totalPurchaseNum
        {
            get { return GetRecordInt("TotalPurchaseNum", 0); }
            set { SetRecordInt("TotalPurchaseNum", value); }
        }

        /// <summary>
        /// The first session is the first flow.
        /// </summary>
        public bool FirstFlow
        {
            // True for a totalSessionNum of 0 or 1, so it still holds in the session that is
            // counted first.
            get { return totalSessionNum <= 1; }
        }

        public int PermissionRequestFlag
        {
            get { return GetRecordInt("PermissionRequestFlag", 0); }
            set { SetRecordInt("PermissionRequestFlag", value); }
        }

        public bool firstMainEndRateUsUsed
        {
            get { return GetRecordBool("FirstMainEndRateUsUsed"); }
            set { SetRecordBool("FirstMainEndRateUsUsed", value); }
        }

        public bool CanShowHard
        {
            get { return GetRecordBool("CanShowHard"); }
            set { SetRecordBool("CanShowHard", value); }
        }

        public int easyRecord
        {
            get { return GetRecordInt("EasyRecord", 0); }
            set { SetRecordInt("EasyRecord", value); }
        }

        public int hardRecord
        {
            get { return GetRecordInt("HardRecord", 0); }
            set { SetRecordInt("HardRecord", value); }
        }

        /// <summary>
        /// 0 until a God or Reset button sets it.
        /// </summary>
        public int IsGodOrReset
        {
            get { return GetRecordInt("IsGodOrReset", 0); }
            set { SetRecordInt("IsGodOrReset", value); }
        }

        /// <summary>
        /// True until SetFirstEnteredScene marks the scene as entered.
        /// </summary>
        public bool firstEnterScene(GameSceneID pSceneId)
        {
            // The default of 1 makes a scene that was never recorded count as first. The key holds
            // the enum's name, as in FirstEnter_CoverPage.
            return GetRecordInt("FirstEnter_" + pSceneId, 1) != 0;
        }

        public void SetFirstEnteredScene(GameSceneID pSceneId, bool pFirst)
        {
            SetRecordInt("FirstEnter_" + pSceneId, pFirst ? 1 : 0);
        }

        /// <summary>
        /// Both Has checks test only that the key exists, whatever type was stored under it.
        /// </summary>
        public bool HasIntKey(string pKey) { return PlayerPrefs.HasKey(KeyPrefix + pKey); }
        /// <summary>
        /// A missing key reads as 0.
        /// </summary>
        public int GetInt(string pKey) { return GetRecordInt(pKey, 0); }
        public void SetInt(string pKey, int pValue) { SetRecordInt(pKey, pValue); }

        public bool HasStringKey(string pKey) { return PlayerPrefs.HasKey(KeyPrefix + pKey); }
        public void SetString(string pKey, string pValue) { PlayerPrefs.SetString(KeyPrefix + pKey, pValue); }
    }
}
