/*
 * Outcome codes sent as 32-bit integers inside DeviceCodeActivationResponse.
 */
namespace com.cyrevex.dragracing.protocol.championship
{
  public enum DeviceCodeActivationResult
  {
    SUCCESS = 0,
    ERROR = 1,
    CODE_NOT_EXIST = 2,
    CODE_ALLREADY_ACTIVATE = 3,
  }
}
