public class CONSTRAIN {

    /// <summary>
    /// The score that earns the one-time share popup.
    /// </summary>
    public const int SCORE_TO_SHOW_WOW = 50;

}
