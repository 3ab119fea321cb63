/*
 * Names the championship car classes; each value is written and read as a Thrift I32.
 */
namespace com.cyrevex.dragracing.protocol.championship
{
  public enum ChampionshipCarClass
  {
    Chapter1 = 11,
    Chapter2 = 12,
    Chapter3 = 13,
    Chapter4 = 14,
    Chapter5 = 15,
    Chapter6 = 16,
  }
}
