namespace Ixrito.UI.Menu
{
    /// <summary>
    /// PADDING is -1 so it never equals a button index.
    /// </summary>
    public enum PAGE_ITEM
    {
        PADDING = -1,
        ITEM,
        SEPERATOR
    }
}
