using UnityEngine;
namespace CALNEVEL {

  /// Response for Open Mystery Chest.
  [System.Serializable]
  public class OpenMysteryChestResponse : BaseServerResponse {
    /// <summary>
    /// Keeps false and 0 unless the response fills them in.
    /// </summary>
    public bool success = false;
    public long newGoldBalance = 0;
  }
}
