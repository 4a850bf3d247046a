public static class LayerUtils
{
    /// <summary>
    /// Layer of the objects a penguin can grab.
    /// </summary>
    public const int GRABS = 13;
}
