/*
 * Serializable messages for verifying an Android purchase: the request sends pId with the purchase
 * json and signature, and the response returns success and a PurchaseResult.
 */
using System;

namespace CALNEVEL
{	
    [Serializable]
	public class AndroidVerifyPurchasePayloadRequest : BaseServerRequest
    {
        public int pId;
        public string json;
        public string signature;
    }

    [Serializable]
    public class AndroidVerifyPurchasePayloadRespnse : BaseServerResponse
    {
        public bool success;
        public PurchaseResult purchaseResult;
    }

    [Serializable]
    public class AndroidPurchasePayload
    {
        public string json;
        public string signature;
    }
}
