/*
 * Integer codes for operation kinds; the explicit values fix each name's number.
 */
namespace com.selsario.services
{
  public enum ServiceOpp
  {
    SupportRequest = 0,
    StatusCheck = 1,
    SolutionCheck = 2,
    SupportChampionship = 3,
    AdvertisingInfo = 4,
  }
}
