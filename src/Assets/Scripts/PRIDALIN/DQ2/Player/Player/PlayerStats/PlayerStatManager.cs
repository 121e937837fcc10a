/*
 * Keeps lifetime and per-battle totals of player stats, keyed by the integer value of PlayerStat,
 * plus the perks announced in the current battle. InitializeStats must run first because it
 * creates all three dictionaries. IncrementStat then adds to both totals and rechecks perk
 * thresholds, and GetCurrentBattleStats hands out the battle totals and clears them along with the
 * announced perks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL {
    [System.Serializable]
    public class PlayerStatInst {
        public int stat;
        public long amount;
    }

    public static class PlayerStatManager {
        private static Dictionary<int, long> _currentBattleStats;
        /// <summary>
        /// Used only as a set: it stops a perk from being announced twice before the battle totals
        /// are collected.
        /// </summary>
        private static Dictionary<int, bool> _currentUnlockedPerks;
        private static Dictionary<int, long> _stats;

        /// <summary>
        /// Replaces all earlier totals; a repeated stat id in the input makes Dictionary.Add throw.
        /// </summary>
        public static void InitializeStats(PlayerStatInst[] stats) {
            _stats = new Dictionary<int, long>();
            _currentBattleStats = new Dictionary<int, long>();
            _currentUnlockedPerks = new Dictionary<int, bool>();
            for (int i = 0; i < stats.Length; i++) {
                PlayerStatInst playerStat = stats[i];
                _stats.Add(playerStat.stat, playerStat.amount);
            }
        }

        /// <summary>
        /// A stat never recorded reads as 0.
        /// </summary>
        public static long GetStatValue(PlayerStat stat) {
            int stat0 = (int) stat;
            long value = 0;
            if (_stats.TryGetValue(stat0, out value)) {
                return value;
            }

            return 0;
        }

        public static void IncrementStat(PlayerStat stat, long amount = 1) {
            bool disabled = false;
            // A stat missing from the disabled table leaves disabled false, so it is counted.
            DefManager.disabledStats.TryGetValue(stat, out disabled);
            if (!disabled) {
                AddToStat(_stats, stat, amount);
                AddToStat(_currentBattleStats, stat, amount);
                // The HUD animation and perk check run on every counted increment, even when
                // amount is 0.
                ScreenHUD.PlayPerkProgressAnim();
                CheckForPlayerPerkUnlocks();
            }
        }

        private static void AddToStat(Dictionary<int, long> stats, PlayerStat stat, long amount) {
            int intStat = (int) stat;
            if (stats.ContainsKey(intStat)) {
                stats[intStat] += amount;
            } else {
                stats.Add(intStat, amount);
            }
        }

        /// <summary>
        /// Snapshots the battle totals into an array, then starts a fresh battle. For example, two
        /// increments of 5 to one stat return a single entry with amount 10, and a following call
        /// returns an empty array.
        /// </summary>
        public static PlayerStatInst[] GetCurrentBattleStats() {
            List<PlayerStatInst> returnValue = new List<PlayerStatInst>();
            List<int> keys = new List<int>(_currentBattleStats.Keys);
            for (int i = 0; i < keys.Count; i++) {
                int key = keys[i];
                PlayerStatInst inst = new PlayerStatInst() {
                    stat = key,
                    amount = _currentBattleStats[key]
                };
                returnValue.Add(inst);
            }

            _currentBattleStats = new Dictionary<int, long>();
            _currentUnlockedPerks = new Dictionary<int, bool>();
            return returnValue.ToArray();
        }

        /// <summary>
        /// Perks the player already owns and perks announced this battle are skipped. Each
        /// remaining perk compares the lifetime total to its threshold; for example, an amount of
        /// 100 unlocks when the stat goes from 99 to 100. An unlock updates achievement progress,
        /// and it shows an on-screen notice only while the HUD exists.
        /// </summary>
        public static void CheckForPlayerPerkUnlocks() {
            List<PlayerPerkDef> playerPerks = DefManager.GetAllPlayerPerkDefs();
            for (int i = 0; i < playerPerks.Count; i++) {
                PlayerPerkDef perkDef = playerPerks[i];
                PlayerPerkInst perk = PlayerManager.GetPlayerPerkInstance(perkDef.id);
                if (perk == null) {
                    if (!_currentUnlockedPerks.ContainsKey(perkDef.id)) {
                        long statAmount = GetStatValue(perkDef.stat);
                        if (statAmount >= perkDef.amount) {
                            _currentUnlockedPerks.Add(perkDef.id, true);
                            PlayerManager.playerAchievements.ModProgress(Achieve.KeenAdvantage);
                            if (ScreenHUD.instance != null) {
                                string prefix = LocalizationManager.GetText("ui_player_perk_unlocked");
                                UI.QueueEventOnScreen(prefix, perkDef.LocalizedName, UIAnimationType.PlayerPerkIcon,
                                    3);
                            }
                        }
                    }
                }
            }
        }
    }
}
