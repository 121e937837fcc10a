/*
 * Serializable request and response pair for loading Rydian data; the response returns a success
 * flag and RydianInstData.
 */
using CALNEVEL;

namespace CALNEVEL {
	[System.Serializable]
    public class LoadRydianDataRequest : AuthenticatedServerRequest
    {
    }


	[System.Serializable]
	public class LoadRydianDataResponse : BaseServerResponse
	{
		// RESPONSE PARAMS
		public bool success;
		public RydianInstData rydianData;
	}
	
}
