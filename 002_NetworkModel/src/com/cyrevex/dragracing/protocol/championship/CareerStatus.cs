namespace com.cyrevex.dragracing.protocol.championship
{
  // The story level the player's career is set to, named as the level (Career<map>_<level>): the game reads the map
  // and level digits from the name. One per story level the map ships.
  public enum CareerStatus
  {
    NONE = 0,
    CAREER1_1 = 1,
    CAREER1_2 = 2,
    CAREER1_3 = 3,
    CAREER2_1 = 4,
    CAREER2_2 = 5,
  }
}
