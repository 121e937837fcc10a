/*
 * Carries a blacksmith definition id inside a UI request.
 */
namespace CALNEVEL
{
  public class UIShowBlacksmithRequest : UIRequest
  {
    public int blacksmithDefId;
  }
}
