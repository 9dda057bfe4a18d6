/// <summary>
/// The game state flags the screens share.
/// </summary>
public static class GlobalData {
    public static bool isInGamePlay;
    public static bool isInGameOver;
    public static bool isInTutorial;
    public static bool isInPause;
}
