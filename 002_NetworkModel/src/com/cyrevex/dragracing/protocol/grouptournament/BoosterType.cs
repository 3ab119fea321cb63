/*
 * Booster kinds numbered 0 to 4 in declaration order.
 */
namespace com.cyrevex.dragracing.protocol.grouptournament
{
  public enum BoosterType
  {
    Nitromethane = 0,
    ImprovedNitroSystem = 1,
    StartInsurance = 2,
    Restart = 3,
    VPBooster = 4,
  }
}
