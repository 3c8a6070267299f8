namespace Abandoned.Cola.Enums
{
    /// <summary>
    /// Click goes to 1 and back, Push stays at 1, Toggle flips.
    /// </summary>
    public enum ButtonType
    {
        Click,
        Push,
        Toggle
    }
}
