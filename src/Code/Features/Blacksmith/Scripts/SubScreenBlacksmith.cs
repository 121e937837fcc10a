using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace CALNEVEL
{
    // A blacksmith (BlacksmithDefs): the forges it offers at the player's level, each trading in items and gold or
    // gems for gear of its reward rarity after a while. While a forge burns, its time left and the gems to speed it up;
    // once done, Collect gives its reward.
    public class SubScreenBlacksmith : UIBase
    {
        [NonSerialized] public UISprite BGDim_UISprite;
        [NonSerialized] public Transform Main_T;
        [NonSerialized] public Transform Forges_T;
        [NonSerialized] public UILabel ForgeName_UILabel;
        [NonSerialized] public TinyLabel ForgeName_TinyLabel;
        [NonSerialized] public UISprite ForgeIcon_UISprite;
        [NonSerialized] public UISprite ForgeFrame_UISprite;
        [NonSerialized] public UILabel Requirements_UILabel;
        [NonSerialized] public UILabel RequiredLevel_UILabel;
        [NonSerialized] public UILabel TimeVal_UILabel;
        [NonSerialized] public UISprite CostIcon_UISprite;
        [NonSerialized] public UILabel CostVal_UILabel;
        [NonSerialized] public TinyButton ForgeButton_TinyButton;
        [NonSerialized] public TinyButton PrevButton_TinyButton;
        [NonSerialized] public TinyButton NextButton_TinyButton;
        [NonSerialized] public Transform Forging_T;
        [NonSerialized] public UILabel ForgingName_UILabel;
        [NonSerialized] public UILabel ForgingTime_UILabel;
        [NonSerialized] public Transform SpeedUp_T;
        [NonSerialized] public TinyButton SpeedUpButton_TinyButton;
        [NonSerialized] public UILabel SpeedUpCost_UILabel;
        [NonSerialized] public TinyButton CollectButton_TinyButton;
        [NonSerialized] public TinyButton CloseBlacksmithButton_TinyButton;
        [NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;

        BlacksmithDef _def;
        List<BlacksmithForgeDef> _forgeDefs = new List<BlacksmithForgeDef>();
        int _selected;
        bool _inRequest;
        int _level;
        int _cost;
        bool _meetsLevel;
        bool _meetsCurrency;
        List<ItemIdCountPair> _missingItems = new List<ItemIdCountPair>();

        void Awake()
        {
            InstaFindFields();
            transInPos = UIPosition.BottomCenter;
            transOutPos = UIPosition.BottomCenter;
            ForgeButton_TinyButton.clickCallback = TryForge;
            PrevButton_TinyButton.clickCallback = () => Select(_selected - 1);
            NextButton_TinyButton.clickCallback = () => Select(_selected + 1);
            SpeedUpButton_TinyButton.clickCallback = SpeedUp;
            CollectButton_TinyButton.clickCallback = Collect;
            CloseBlacksmithButton_TinyButton.clickCallback = TryClose;
        }

        public override void SetContent(UIRequest request)
        {
            base.SetContent(request);
            _def = DefManager.blacksmithDefFile.GetDef((request as UIShowBlacksmithRequest).blacksmithDefId);
            _forgeDefs.Clear();
            for (int i = 0; i < _def.enabledForgeDefIds.Count; i++)
            {
                BlacksmithForgeDef forgeDef = _def.GetForgeDef(_def.enabledForgeDefIds[i]);
                if (forgeDef != null)
                {
                    _forgeDefs.Add(forgeDef);
                }
            }
            _inRequest = false;
            UIComponents.HideSpinner(Spinner_TinyUIAnim);
            Select(0);
        }

        void Select(int index)
        {
            _selected = _forgeDefs.Count > 0 ? (index + _forgeDefs.Count) % _forgeDefs.Count : 0;
            Refresh();
        }

        void Refresh()
        {
            BlacksmithForgeInst forge = PlayerManager.GetForgeForBlacksmith(_def.id);
            Forging_T.SetActive(forge != null);
            Forges_T.SetActive(forge == null && _forgeDefs.Count > 0);
            if (forge != null)
            {
                BlacksmithForgeDef forgeDef = _def.GetForgeDef(forge.forgeDefId);
                ForgingName_UILabel.text = forgeDef.GetLocalizedName(forge.level, PlayerManager.CurrentCharacterClass);
                RefreshForgingTime(forge);
                return;
            }
            if (_forgeDefs.Count == 0)
            {
                return;
            }

            BlacksmithForgeDef selected = _forgeDefs[_selected];
            _level = PlayerManager.PlayerLevel;
            ForgeName_UILabel.text = selected.GetLocalizedName(_level, PlayerManager.CurrentCharacterClass);
            ForgeName_TinyLabel.Color = selected.rewardType.GetRarityColorType();
            ForgeIcon_UISprite.spriteName = selected.rewardType.GetIconName();
            ForgeFrame_UISprite.spriteName = selected.rewardType.GetFrameName();
            PrevButton_TinyButton.SetActive(_forgeDefs.Count > 1);
            NextButton_TinyButton.SetActive(_forgeDefs.Count > 1);

            _missingItems.Clear();
            StringBuilder requirements = new StringBuilder();
            for (int i = 0; i < selected.tradeInItems.Length; i++)
            {
                BlacksmithItemDef item = selected.tradeInItems[i];
                int needed = item.GetItemAmount(_level);
                ItemInst owned = PlayerManager.GetItemInstance(item.itemDefId);
                int ownedCount = owned != null ? owned.count : 0;
                if (ownedCount < needed)
                {
                    _missingItems.Add(new ItemIdCountPair { itemDefId = item.itemDefId, count = needed - ownedCount });
                }
                if (i > 0)
                {
                    requirements.Append('\n');
                }
                requirements.Append(DefManager.GetItemDef(item.itemDefId).LocalizedName).Append(' ').Append(ownedCount).Append('/').Append(needed);
            }
            Requirements_UILabel.text = requirements.ToString();

            _meetsLevel = selected.requiredLevel <= _level;
            RequiredLevel_UILabel.text = _meetsLevel ? string.Empty
                : LocalizationManager.GetText("ui_common_requireslevel").Replace("{LEVEL}", selected.requiredLevel.ToString());
            TimeVal_UILabel.text = TimeSpan.FromSeconds(selected.GetTradeTimeSeconds(_level)).ToHMSTimeLeftString();

            _cost = selected.GetCost(_level);
            _meetsCurrency = (selected.currencyType == CurrencyType.Gem ? PlayerManager.Gems : PlayerManager.Gold) >= _cost;
            CostIcon_UISprite.spriteName = selected.currencyType.GetIconName();
            CostVal_UILabel.text = _cost.ToCommaString();
            ForgeButton_TinyButton.SetActive(_meetsLevel);
        }

        void RefreshForgingTime(BlacksmithForgeInst forge)
        {
            int secondsLeft = ServerManager.GetSecondsUntil(forge.completeUnixTimestamp);
            bool done = secondsLeft <= 0;
            ForgingTime_UILabel.text = done ? LocalizationManager.GetText("ui_blacksmith_forge_ready")
                : ServerManager.GetTimeLeftString(forge.completeUnixTimestamp);
            SpeedUp_T.SetActive(!done && !_inRequest);
            SpeedUpCost_UILabel.text = DefManager.blacksmithDefFile.GetSpeedUpGemCost(secondsLeft).ToString();
            CollectButton_TinyButton.SetActive(done && !_inRequest);
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
            if (_def != null)
            {
                BlacksmithForgeInst forge = PlayerManager.GetForgeForBlacksmith(_def.id);
                if (forge != null)
                {
                    RefreshForgingTime(forge);
                }
            }
        }

        void TryForge()
        {
            if (_inRequest || _forgeDefs.Count == 0 || !_meetsLevel)
            {
                return;
            }
            BlacksmithForgeDef selected = _forgeDefs[_selected];
            if (_meetsCurrency && _missingItems.Count == 0)
            {
                StartForge();
            }
            else if (selected.currencyType == CurrencyType.Gem && !_meetsCurrency)
            {
                UI.ShowNotEnoughGems();
            }
            else
            {
                UI.ShowNotEnoughGoldPopup("Blacksmith", _cost, StartForge, () => UI.ShowNotEnoughGems(), new List<ItemIdCountPair>(_missingItems));
            }
        }

        void StartForge()
        {
            BlacksmithForgeDef selected = _forgeDefs[_selected];
            int level = _level;
            Send("BlacksmithService.StartForge", selected.id, response =>
            {
                PlayerManager.SetGoldAndGemsFromServer(response.goldBalance, response.gemBalance, true);
                for (int i = 0; i < selected.tradeInItems.Length; i++)
                {
                    PlayerManager.RemoveItemAmount(selected.tradeInItems[i].itemDefId, selected.tradeInItems[i].GetItemAmount(level));
                }
                PlayerManager.AddForgeInst(response.forge);
            });
        }

        void SpeedUp()
        {
            BlacksmithForgeInst forge = PlayerManager.GetForgeForBlacksmith(_def.id);
            if (_inRequest || forge == null)
            {
                return;
            }
            if (PlayerManager.Gems < DefManager.blacksmithDefFile.GetSpeedUpGemCost(ServerManager.GetSecondsUntil(forge.completeUnixTimestamp)))
            {
                UI.ShowNotEnoughGems();
                return;
            }
            Send("BlacksmithService.SpeedUpForge", forge.forgeDefId, response =>
            {
                PlayerManager.SetGoldAndGemsFromServer(response.goldBalance, response.gemBalance, true);
                PlayerManager.AddForgeInst(response.forge);
            });
        }

        void Collect()
        {
            BlacksmithForgeInst forge = PlayerManager.GetForgeForBlacksmith(_def.id);
            if (_inRequest || forge == null)
            {
                return;
            }
            Send("BlacksmithService.CollectForge", forge.forgeDefId, response =>
            {
                PlayerManager.RemoveForgeInst(forge);
                Game.HandleRewards(response.rewardData);
            });
        }

        void Send(string function, int forgeDefId, Action<BlacksmithForgeResponse> onSuccess)
        {
            _inRequest = true;
            UIComponents.ShowSpinner(Spinner_TinyUIAnim);
            BlacksmithForgeRequest request = new BlacksmithForgeRequest
            {
                function = function,
                blacksmithDefId = _def.id,
                forgeDefId = forgeDefId
            };
            ServerManager.SendRequest(request, json =>
            {
                _inRequest = false;
                UIComponents.HideSpinner(Spinner_TinyUIAnim);
                BlacksmithForgeResponse response = JsonUtility.FromJson<BlacksmithForgeResponse>(json);
                if (response.success)
                {
                    onSuccess(response);
                }
                Refresh();
            });
        }

        void TryClose()
        {
            if (!_inRequest)
            {
                Close();
            }
        }

        public override IEnumerator TransInCR()
        {
            StartCoroutine(FadeInDimCR(BGDim_UISprite));
            yield return MoveInCR(Main_T);
        }

        public override IEnumerator TransOutCR()
        {
            StartCoroutine(FadeOutDimCR(BGDim_UISprite));
            yield return MoveOutCR(Main_T);
        }
    }
}
