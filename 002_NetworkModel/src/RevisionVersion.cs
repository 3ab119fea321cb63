public class RevisionVersion {
  /// <summary>
  /// Constants are compiled into callers, so changing them needs those callers rebuilt.
  /// </summary>
  public const string Version = "20568";
  /// <summary>
  /// чит
  /// </summary>
  public const bool Cheat = false;
  /// <summary>
  /// разработка
  /// </summary>
  public const bool Dev = false;
}
