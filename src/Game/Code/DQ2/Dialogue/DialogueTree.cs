/*
 * Stores a dialogue tree as a ScriptableObject asset: all nodes, the entry links, and the
 * localization prefix for its text. Init must run before GetNodeById, because it builds the id
 * lookup the links rely on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "DialogueTree", menuName = "DQ2/DialogueTree")]
    public class DialogueTree : ScriptableObject
    {
        public List<DialogueNode> nodes = new List<DialogueNode>();
        public List<DialogueSubNode> topNodes = new List<DialogueSubNode>();
        public string dialogueTreeTokenPrefix;
        public CutScene associatedScene;
        public DialogueTreeId dialogueTree;

        [Hide]
        public int nodeId;
        public bool imported;
        private Dictionary<int, DialogueNode> _nodeLookup;

        private List<string> _rawTokens = null;

        /// <summary>
        /// Dictionary.Add throws if two nodes share an id. Calling Init again rebuilds the lookup
        /// from the current list.
        /// </summary>
        public void Init()
        {
            _nodeLookup = new Dictionary<int, DialogueNode>();
            for (int i = 0; i < nodes.Count; i++)
            {
                DialogueNode node = nodes[i];
                _nodeLookup.Add(node.id, node);
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public DialogueNode GetNodeById(int id)
        {
            DialogueNode node = null;
            _nodeLookup.TryGetValue(id, out node);

            return node;
        }

        /// <summary>
        /// Queries the localization manager again on every call and replaces the stored list. An
        /// empty or null prefix gives an empty list.
        /// </summary>
        public List<string> GetRawTokens()
        {
            if (dialogueTreeTokenPrefix.IsNullOrEmpty() == false)
            {
                _rawTokens = LocalizationManager.GetTokensBeginningWith(dialogueTreeTokenPrefix);
            }
            else
            {
                _rawTokens = new List<string>();
            }
            
           return _rawTokens;
        }
    }
}
