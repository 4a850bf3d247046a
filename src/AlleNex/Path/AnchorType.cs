namespace AlleNex.Path
{
    /// <summary>
    /// How an anchor's two control points follow each other. ALIGNED keeps them collinear, each at
    /// its own distance; MIRRORED keeps them collinear at the same distance; BROKEN lets them move
    /// independently.
    /// </summary>
    public enum AnchorType
    {
        ALIGNED,
        MIRRORED,
        BROKEN
    }
}
