/*
 * Serializable message shapes for Android account flows: checking for an account by Google player
 * id, logging in with a guid and Google player id, linking a social account, and creating an
 * account with appearance choices. Requests derive from BaseServerRequest, or
 * AuthenticatedServerRequest for linking, and responses derive from BaseServerResponse. The
 * classes hold fields only, with no logic.
 */
using System;

namespace CALNEVEL
{
    [Serializable]
    public class AndroidCheckForAccountRequest : BaseServerRequest
    {
        public string googlePlayerId;
    }

    [Serializable]
    public class AndroidCheckForAccountResponse : BaseServerResponse
    {
        public bool success;
        public bool foundAccount;
        public PlayerData playerData;
        public string guid;
        public string googlePlayerId;
    }

    [Serializable]
    public class AndroidPlatformLoginRequest : BaseServerRequest
    {
        public string guid;
        public string googlePlayerId;
    }

    [Serializable]
    public class AndroidPlatformLinkSocialRequest : AuthenticatedServerRequest
    {
        /// <summary>
        /// Static, so it is shared by the type and not carried in any request's data.
        /// </summary>
        public static bool inRequest = false;
        public bool link;
        public string guid;
        public string googlePlayerId;
    }

    [Serializable]
    public class AndroidPlatformLinkSocialResponse : BaseServerResponse
    {
        public bool success;
    }

    [Serializable]
    public class AndroidPlatformLoginResponse : BaseServerResponse
    {
        public bool notFound;
        public string token;
        public PlayerData playerData;
        public string googlePlayerId;
        public bool linked;
        public bool platformAccountFound;
        public string guid;
        public bool mismatch;
    }

    [Serializable]
    public class AndroidCreateAccountRequest : BaseServerRequest
    {
        public string registerToken;
        public string gender;
        public int skinColorId;
        public int hairColorId;
        public int hairStyleId;
        public int favouriteColorId;
    }

    [Serializable]
    public class AndroidCreateAccountResponse : BaseServerResponse
    {
        public bool alreadyExists;
        public PlayerData playerData;
    }
}
