/// <summary>
/// The kinds of store item: characters (ItemInfo.mesh) and woods (ItemInfo.woodColor).
/// </summary>
public enum TYPE {
    CHARACTER,
    WOOD
}
