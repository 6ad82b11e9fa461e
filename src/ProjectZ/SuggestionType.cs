namespace Cynora.ProjectZ
{
  /// <summary>
  /// The powerup suggestion waiting for the game-over screen: none, an offer to buy the powerup,
  /// or a tip on using one the player has.
  /// </summary>
  public enum SuggestionType
  {
    None,
    Purchase,
    Tip
  }
}
