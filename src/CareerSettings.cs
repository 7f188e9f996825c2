/*
 * Holds the editor-configured career event list and the opponent speed limits as a scene
 * singleton. Awake publishes Instance and fills a lookup from map enum to scene name. GetMap uses
 * that lookup to turn a career event index into the map path that level buttons store in
 * GameSettings. Each sCareerEvent describes one event: its mode, map, difficulty, opponents, lap
 * or checkpoint counts, unlocks and prizes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CareerSettings : MonoBehaviour {
    #region BUILT_IN
    private void Awake() {
        // If several instances run Awake, the last one becomes Instance.
        CareerSettings.Instance = this;

        // Each enum value is added exactly once; Add throws an ArgumentException if a key repeats.
        dMaps = new Dictionary<eMaps, string>();
        dMaps.Add(eMaps.Greenfields,    "GreenFields");
        dMaps.Add(eMaps.Hawaii,         "Hawaii");
        dMaps.Add(eMaps.RedRock,        "RedRock3");
        dMaps.Add(eMaps.SandDunes,      "SandDunes");
    }
    #endregion

    #region PUBLIC
    public static CareerSettings Instance { get; private set; }

    [System.Serializable]
    [System.Obsolete]
    public struct sRewardedCoins {
        public int first;
        public int second;
        public int third;

        public sRewardedCoins(int first, int second, int third) {
            this.first = first;
            this.second = second;
            this.third = third;
        }
    }

    [Header("Opponents")]
    public float                min_speed_limit = 0.75f;
    public float                max_speed_limit = 0.9f;

    public enum eCareerUnlockType { CAR, MAP, GAMEMODE }
    public enum eMaps { Hawaii, Greenfields, SandDunes, RedRock }

    [System.Serializable]
    [System.Obsolete]
    public struct sCareerUnlock {
        public eCareerUnlockType Type;
        public string Value;
    }

    /// <summary>
    /// Returns the scene name for event careerId. For an out-of-range index such as -1 or
    /// Career.Length, it logs an error and returns an empty string.
    /// </summary>
    public string GetMap(int careerId) {
        if (careerId < 0 || careerId >= Career.Length) {
            Debug.LogError("Career: Invalid CareerId: " + careerId);
            return string.Empty;
        }

        CareerSettings.sCareerEvent careerEvent = Career[careerId];
        if (!dMaps.ContainsKey(careerEvent._Map)) {
            Debug.LogError("Career: Invalid Map: " + careerEvent._Map.ToString());
        }
        return dMaps[careerEvent._Map];
    }

    [System.Serializable]
    [System.Obsolete]
    public class sCareerEvent {
        [Tooltip("Felső szöveg")]
        public string       _EventName;
        [Tooltip("Alsó szöveg")]
        public string       _EventDesc;
        [Space(8)]

        [Tooltip("Eventhez tartozó kis kép")]
        public string       _EventBadge;
        /// <summary>
        /// When an event starts, Race, Knockout and ABRace read _Laps, and every other mode reads
        /// _CheckPointAmmount.
        /// </summary>
        public GameMode     _GameMode;
        public eMaps        _Map;

        /// <summary>
        /// StartRace multiplies this 0 to 2 value by 3 to set the game difficulty.
        /// </summary>
        [Tooltip("Fake adat, hogy a player tudja mire számíthat kb. 0 - easy 2 - hard"), Range(0, 2)]
        public int          _Difficulty;

        /// <summary>
        /// The opponent count plus one gives the number of drivers in the race.
        /// </summary>
        [Space(8)]
        public OpponentPlayer[]     _Opponents;

        [Space(8)]
        [Header("Jam & Collector")]
        public int                  _CheckPointAmmount;

        [Space(8)]
        [Header("Race & Knockout")]
        public int                  _Laps;
        [Tooltip("0 vagy 1")]
        public int                  _TrackNumber;

        [Space(8)]
        [Tooltip("amit kinyit, pl:\nVehicle/Custom Beetle\nVehicle/Custom Beetle/chassis_02\nSandDunes")]
        public string[]             _Unlocks;

        [Space(8)]
        [Tooltip("Event nevezési díja")]
        public int                  EventPrize = 1000;
        [Tooltip("Event kinytási díja")]
        public int                  UnlockPrize = 1000;

        [Space(8)]
        [Tooltip("Event coin rewardok")]
        public sRewardedCoins       Rewards = new sRewardedCoins(10000, 5000, 2500);

        [Range(0f, 100f)]
        public float                catchupFactor = 12f;
    }

    /// <summary>
    /// Indexed by zero-based career event; level buttons pass their 1-based number minus one.
    /// </summary>
    public sCareerEvent[] Career;

    #endregion

    #region PRIVATE

    /// <summary>
    /// Filled only in Awake and null until then, so calling GetMap earlier throws a
    /// NullReferenceException.
    /// </summary>
    private Dictionary<eMaps, string>   dMaps;
    #endregion
}
