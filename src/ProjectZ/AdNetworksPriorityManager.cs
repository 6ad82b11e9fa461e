/*
 * Turns the 'adPriorities' section of the general config into two ordered lists of networks, one
 * for interstitials and one for reward videos. The constructor and later config updates both go
 * through UpdatePriorities. That method validates the config first and leaves the current lists
 * untouched when validation fails.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cynora.ProjectZ {
    public class AdNetworksPriorityManager {
        public AdNetworksPriorityManager(Hashtable config) {
            UpdatePriorities(config);
        }

        #region Priorities Management

        private ReadOnlyCollection<AdNetworkId> interstitialPriorities;
        private ReadOnlyCollection<AdNetworkId> rewardAdPriorities;

        public ReadOnlyCollection<AdNetworkId> InterstitialPriorities { get; private set; }
        public ReadOnlyCollection<AdNetworkId> RewardAdVideosPriorities { get; private set; }

        public void UpdatePriorities(Hashtable config) {
            if(!ValidateConfig(config)) {
                Debug.LogError("Invalid config for Ad network priorities. Ignoring updated config");
                return;
            }

            // Narrows to the adPriorities table. Its 'interstitials' and 'rewardAdVideos' entries
            // each map a network id to a priority number.
            config = config["adPriorities"] as Hashtable;
            UpdateInterstitialsPriorities(config);
            UpdateRewardAdVideosPriorities(config);
        }

        private void UpdateInterstitialsPriorities(Hashtable config) {
            Hashtable ipsConfig = config["interstitials"] as Hashtable;
            InterstitialPriorities = BuildPriorityList(ipsConfig);
        }

        private void UpdateRewardAdVideosPriorities(Hashtable config) {
            Hashtable ravsConfig = config["rewardAdVideos"] as Hashtable;
            RewardAdVideosPriorities = BuildPriorityList(ravsConfig);
        }

        private static bool ValidateConfig(Hashtable config) {
            if(!config.ContainsKey("adPriorities")) {
                Debug.LogError("Config does not contain adPriorities.");
                return false;
            }

            Hashtable adPriorities = config["adPriorities"] as Hashtable;
            if(!adPriorities.ContainsKey("interstitials")) {
                Debug.LogError("adPriorities does not contain interstitials.");
                return false;
            }

            if(!adPriorities.ContainsKey("rewardAdVideos")) {
                Debug.LogError("adPriorities does not contain rewardAdVideos.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lower positive numbers come first, because SortedDictionary keeps its keys in ascending
        /// order. Example: {adMob: 2, chartboost: 1, heyzap: 0} gives [Chartboost, AdMob]; heyzap
        /// is left out as disabled, and networks with no entry are left out too. When two networks
        /// share a priority, the one met first in AdNetworkId registration order keeps the slot.
        /// </summary>
        private static ReadOnlyCollection<AdNetworkId> BuildPriorityList(Hashtable prioritiesConfig) {
            SortedDictionary<uint, AdNetworkId> sortedIPs = new SortedDictionary<uint, AdNetworkId>();
            foreach(AdNetworkId network in AdNetworkId.GetAllAdNetworkIds()) {
                if(prioritiesConfig.ContainsKey(network.Id)) {
                    int priority = Convert.ToInt32(prioritiesConfig[network.Id]);

                    // Only enabled networks (priority higher than 0)
                    if(priority > 0) {
                        uint key = (uint) priority;

                        if(sortedIPs.ContainsKey(key)) {
                            Debug.LogWarningFormat("Multiple ad networks found for priority {0}. Using {1}", key, sortedIPs[key].Id);
                        } else {
                            sortedIPs.Add((uint) priority, network);
                        }
                    }
                }
            }

            // Wrapped read-only so callers cannot reorder or edit the priorities.
            List<AdNetworkId> prioritiesList = new List<AdNetworkId>(sortedIPs.Values);
            return new ReadOnlyCollection<AdNetworkId>(prioritiesList);
        }

        #endregion

    }
}
