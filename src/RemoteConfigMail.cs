/*
 * Defines the serializable request and response shapes for claiming mail rewards, answering guild
 * invites and sending mail, plus the client-side record of one piece of mail. MailInstance pairs
 * the fields received from the server with caches that are not serialized. The attachment JSON is
 * parsed into an invite only for guild-invite mail, the mail definition is looked up once by id,
 * and the subject and body are localized and filled from templates on first access. Placeholder
 * substitution adds guild details for invites only.
 */
using System;
using UnityEngine;

namespace CALNEVEL {
    [Serializable]
    public class RetrieveMailRewardsResponse : BaseServerResponse
    {
        public bool success;
        public long mailId;
        public RewardData rewardData;  
    }

    [Serializable]
    public class RSVPToGuildInviteRequest : AuthenticatedServerRequest
    {
        public long mailId;
        public bool accept;
    }

    [Serializable]
    public class RSVPToGuildInviteResponse : BaseServerResponse
    {
        public bool success;
        public long mailId;
        public GuildData guildData;
        public GuildMemberData guildMemberData;
    }

    [Serializable]
    public class SendMailRequest : AuthenticatedServerRequest
    {
        public int mailDefId;
        public int[] playerIds;
    }

    [Serializable]
    public class SendMailResponse : BaseServerResponse
    {
        public bool success;
    }

    [Serializable]
    public class MailInstance
    {
        // Data from server
        public long id;
        public int defId;
        public MailType mailType;
        public int createdAtUnixTimestamp;

        // Unspecialized data
        public string rawJSONAttachmentData;

        // Marks if rewards and things have been filled in local version
        public bool dataManaged = false;

        // Not serialized
        [NonSerialized]
        public bool isNew = false;
        [NonSerialized]
        public bool makingServerRequest = false;
        [NonSerialized]
        private GuildInviteData _cachedInvite;
        [NonSerialized]
        private MailDef _mailDef;

        [NonSerialized]
        private string _localPreparedSubject;
        [NonSerialized]
        private string _localPreparedBody;

        // Helper to convert raw attachment JSON data if necessary
        private GuildInviteData GuildInvite
        {
            // Returns null for any mail type other than a guild invite. The JSON is parsed only
            // once and reused afterwards.
            get
            {
                if (mailType != MailType.GuildInvite) { return null; }
                if(_cachedInvite == null) {
                    _cachedInvite = JsonUtility.FromJson<GuildInviteData>(rawJSONAttachmentData);
                }
                return _cachedInvite;
            }
        }


        // Gameplay helpers

        public MailDef MailDef
        {
            get
            {
                if(_mailDef == null) {
                    _mailDef = DefManager.GetMailDefById(defId);
                }
                return _mailDef;
            }
        }

        /// <summary>
        /// Admin mail is shown in red and all other types in white.
        /// </summary>
        public UILabelColorType SubjectLabelColor
        {
            get
            {
                switch (mailType)
                {
                    case MailType.Admin:
                        return UILabelColorType.Red;
                    default:
                        return UILabelColorType.White;
                }
            }
        }
        public UILabelStrokeType SubjectStrokeColor
        {
            get
            {
                switch (mailType)
                {
                    case MailType.Admin:
                        return UILabelStrokeType.Red;
                    default:
                        return UILabelStrokeType.Brown;
                }
            }
        }
        public int SortOrder
        {
            get
            {
                // A new admin message moves halfway toward int.MaxValue. For example, 1000000000
                // becomes 2147483647 - 573741823, which is 1573741824. The result still orders by
                // creation time among admin mail.
                var ret = createdAtUnixTimestamp;
                if (mailType == MailType.Admin && isNew)
                {
                    ret = int.MaxValue - (int.MaxValue - ret) / 2; // Always make admin messages slightly more important
                }
                return ret;
            }
        }
        public string Subject
        {
            get
            {
                // The cache counts as empty when the filled text is an empty string, so such text
                // is rebuilt on every access.
                if (string.IsNullOrEmpty(_localPreparedSubject))
                {
                    _localPreparedSubject = FillMailTemplate(LocalizationManager.GetText(MailDef.subjectToken));
                }
                return _localPreparedSubject;
            }
        }
        public string Body
        {
            get
            {
                if (string.IsNullOrEmpty(_localPreparedBody))
                {
                    _localPreparedBody = FillMailTemplate(LocalizationManager.GetText(MailDef.bodyToken));
                }
                return _localPreparedBody;
            }
        }
        /// <summary>
        /// Decided by the definition's type rather than mailType. Mail that is neither an invite
        /// nor carries rewards never has an action. Otherwise the action stays available until
        /// dataManaged is set.
        /// </summary>
        public bool HasAction
        {
            get
            {
                if (MailDef.type != MailType.GuildInvite && MailDef.rewards.Length == 0)
                {
                    return false;
                }
                return !dataManaged;
            }
        }
        public string ItemIcon
        {
            get
            {
                return MailDef.iconName;
            }
        }


        // private


        private string FillMailTemplate(string toFormat)
        {
            // The player name is substituted for every mail type; guild placeholders follow for
            // invites only.
            var ret = toFormat.Replace("{PLAYERNAME}", PlayerManager.displayData.name);
            switch (mailType)
            {
                case MailType.GuildInvite:
                    return FillGuildInviteTemplate(ret);
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Reaches only invite mail through FillMailTemplate, so GuildInvite is non-null here as
        /// long as the attachment JSON parses.
        /// </summary>
        private string FillGuildInviteTemplate(string toFormat)
        {
            var ret = toFormat.Replace("{GUILDNAME}", GuildInvite.guildName);
            ret = ret.Replace("{MEMBERNAME}", GuildInvite.memberOriginName);
            ret = ret.Replace("{MEMBERRANK}", GuildInvite.memberRank.Localized());
            return ret;
        }
    }
}
