/// <summary>
/// What a click on a menu bar did.
/// </summary>
public enum ClickedResult
{
    /// <summary>
    /// Nothing the menu bar reacts to was clicked.
    /// </summary>
    None,
    OK,
    Close,
    Cancel,
    /// <summary>
    /// The bar keeps itself open.
    /// </summary>
    KeepMeClosed
}
