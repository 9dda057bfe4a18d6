public static class RateApp {

    /// <summary>
    /// Whether the rate popup is still to be offered; closing any popup clears it.
    /// </summary>
    public static bool isNeedToShow;
}
