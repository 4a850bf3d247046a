namespace Extentions
{
    /// <summary>
    /// Which penguins collide with a ColoredSections section.
    /// </summary>
    public enum CollideWith
    {
        None,
        Bread,
        Fred,
        Both
    }
}
