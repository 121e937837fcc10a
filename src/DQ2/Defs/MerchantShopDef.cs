using System;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class MerchantShopDef
    {
        public int id;

        public int characterType;
        public string backgroundName;
        public string counterSpriteName;
        public Vector2 counterOffset;
        public int decoreId = -1;

        public bool buysGear;
        public bool buysItems;
        public GearType[] gearFilter;
        public ItemType[] itemFilter;

        public QuestNotifier notifier = QuestNotifier.None;

        public SoundFXType buySound = SoundFXType.None;
        public SoundFXType loopingSound = SoundClipId.NONE;

        [ResPath]
        public string chatTreePath;

        [NonSerialized]
        private DialogueTree _chatTree;

        public DialogueTree ChatTree
        {
            get
            {
                if (_chatTree == null && !string.IsNullOrEmpty(chatTreePath))
                {
                    _chatTree = Game.LoadRes<DialogueTree>(chatTreePath);
                }
                return _chatTree;
            }
        }
    }
}
