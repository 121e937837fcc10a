using UnityEngine;
namespace CALNEVEL {

  /// Request for Open Mystery Chest.
  [System.Serializable]
  public class OpenMysteryChestRequest : AuthenticatedServerRequest {
    /// <summary>
    /// Identifies the chest the server should open.
    /// </summary>
    public long id;
  }
}
