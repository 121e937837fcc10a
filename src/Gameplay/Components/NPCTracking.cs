/*
 * Tracks, per character, whether it is a resident of the town nodes, its current state and whether
 * it is newly opened. It also counts residents that are not in the Closed state. ReloadNPCTracking
 * must run first: it builds the resident lookup, sets every resident to Closed, then applies
 * states read from JSON. UpdateNPCState and VisitedResident change the lookups, and
 * PrepareAndReturnSerializedJSONString writes the non-Closed states back into npcStates for
 * saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class NPCTracking
    {
        [NonSerialized]
        private Dictionary<Character, bool> _residentLookup;
        [NonSerialized]
        private Dictionary<Character, NPCStateType> _npcStateLookup;

        [NonSerialized]
        private int _numSaved = 0;
        [NonSerialized]
        private Dictionary<Character, bool> _newNPCNodes;

        public int Population { get { return _numSaved; } }

        /// <summary>
        /// The only field JsonUtility writes or reads here; the lookups are rebuilt from it on
        /// reload.
        /// </summary>
        public NPCState[] npcStates = new NPCState[] { };

        public bool IsResident(Character character)
        {
            return _residentLookup.ContainsKey(character) ? _residentLookup[character] : false;
        }

        /// <summary>
        /// Node residents map to true and every other character value from 0 to 29 maps to false,
        /// so later lookups for those values find a key. None is never added.
        /// </summary>
        private void BuildResidentLookup()
        {
            var nodes = Game.Def.dashTownDef.nodes;
            _residentLookup = new Dictionary<Character, bool>();

            for (int i = 0; i < nodes.Count; i++)
            {
                var def = nodes[i];
                if (def.resident != Character.None && !_residentLookup.ContainsKey(def.resident))
                {
                    _residentLookup.Add(def.resident, true);
                }
            }

            for (int i = 0; i < 30; i++)
            {
                var chara = (Character)i;
                if (chara != Character.None && !_residentLookup.ContainsKey(chara))
                {
                    _residentLookup.Add(chara, false);
                }
            }
        }

        public void ReloadNPCTracking(string updatedTrackingJSON)
        {
            BuildResidentLookup();

            NPCTracking loadMe = JsonUtility.FromJson<NPCTracking>(updatedTrackingJSON);

            _numSaved = 0;
            _newNPCNodes = new Dictionary<Character, bool>();
            _npcStateLookup = new Dictionary<Character, NPCStateType>();

            for (int i = 0; i < 30; i++)
            {
                var charaKey = (Character)i;
                // Only residents get entries in the state and new-flag maps, and every reader
                // checks residency before indexing them.
                if (charaKey != Character.None && _residentLookup[charaKey])
                {
                    _npcStateLookup.Add(charaKey, NPCStateType.Closed);
                    _newNPCNodes.Add(charaKey, false);
                }
            }


            if (loadMe != null
                && !loadMe.npcStates.IsNullOrEmpty())
            {
                for (int i = 0; i < loadMe.npcStates.Length; i++)
                {
                    var state = loadMe.npcStates[i];
                    // Loaded entries for non-residents are ignored, and each loaded non-Closed
                    // entry adds one to the population.
                    if (state.npc != Character.None && _residentLookup[state.npc])
                    {
                        _npcStateLookup[state.npc] = state.state;

                        if (state.state != NPCStateType.Closed)
                        {
                            ++_numSaved;
                        }

                        // A resident is flagged new when local data holds a DashTown notification
                        // keyed by its character value.
                        if (Game.localDataInstance != null && Game.localDataInstance.CheckForNotification((int)state.npc, NotificationType.DashTown))
                        {
                            _newNPCNodes[state.npc] = true;
                        }
                    }
                }
            }
        }

        public NPCStateType GetNPCState(Character chara)
        {
            // Returns NonResident for None, for unknown characters and for non-residents.
            NPCStateType retVal = NPCStateType.NonResident;

            if (chara != Character.None && _residentLookup.ContainsKey(chara) && _residentLookup[chara])
            {
                return _npcStateLookup[chara];
            }

            return retVal;
        }

        public bool NPCIsInState(Character chara, NPCStateType state)
        {
            bool retVal = false;

            if (chara != Character.None && _residentLookup.ContainsKey(chara))
            {
                retVal = GetNPCState(chara) == state;
            }

            return retVal;
        }

        public bool IsNPCNew(Character chara)
        {
            bool retVal = false;

            if (chara != Character.None && _residentLookup.ContainsKey(chara) && _residentLookup[chara])
            {
                retVal = _newNPCNodes[chara];
            }

            return retVal;
        }

        public void UpdateNPCState(Character chara, NPCStateType state)
        {
            // chara must be a key of the resident lookup, meaning a value from 0 to 29 or a node
            // resident.
            if (chara != Character.None && _residentLookup[chara])
            {
                var oldState = _npcStateLookup[chara];

                // Only a change across the Closed boundary moves the population. Leaving Closed
                // adds one and marks the resident new, entering Closed subtracts one, and a change
                // between two non-Closed states leaves the count as is.
                if (oldState != NPCStateType.Closed && state == NPCStateType.Closed)
                {
                    --_numSaved;
                }
                else if (oldState == NPCStateType.Closed && state != NPCStateType.Closed)
                {
                    ++_numSaved;
                    _newNPCNodes[chara] = true;
                }

                _npcStateLookup[chara] = state;
            }
        }

        /// <summary>
        /// Closed residents are left out, since ReloadNPCTracking treats any resident missing from
        /// npcStates as Closed.
        /// </summary>
        public string PrepareAndReturnSerializedJSONString()
        {
            int end = 30;
            List<NPCState> newNPCStates = new List<NPCState>();
            for (int i = 0; i < end; i++)
            {
                var chara = (Character)i;
                if (chara != Character.None && _residentLookup[chara] && _npcStateLookup[chara] != NPCStateType.Closed)
                {
                    newNPCStates.Add(new NPCState
                    {
                        npc = (Character)i,
                        state = _npcStateLookup[chara]
                    });
                }
            }

            npcStates = newNPCStates.ToArray();

            return JsonUtility.ToJson(this);
        }

        public List<long> GetNewDashTownResidents()
        {
            List<long> retVal = new List<long>();
            var end = 30;
            for (int i = 0; i < end; i++)
            {
                var chara = (Character)i;
                if (chara != Character.None && _residentLookup[chara] && _newNPCNodes[chara])
                {
                    // Character values are returned as longs in ascending order.
                    retVal.Add(i);
                }
            }
            return retVal;
        }

        public void VisitedResident(Character chara)
        {
            if (chara != Character.None && _residentLookup[chara])
            {
                // Clears the new flag so the resident stops appearing in GetNewDashTownResidents.
                _newNPCNodes[chara] = false;
            }
        }
    }

    [Serializable]
    public class NPCState
    {
        public Character npc;
        public NPCStateType state;
    }
}
