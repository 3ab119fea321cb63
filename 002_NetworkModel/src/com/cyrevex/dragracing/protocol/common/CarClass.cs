/*
 * Chapter classes numbered 1 to 6; the default value 0 matches no member.
 */
namespace com.cyrevex.dragracing.protocol.common
{
  public enum CarClass
  {
    Chapter1 = 1,
    Chapter2 = 2,
    Chapter3 = 3,
    Chapter4 = 4,
    Chapter5 = 5,
    Chapter6 = 6,
  }
}
