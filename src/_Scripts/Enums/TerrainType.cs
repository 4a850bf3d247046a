namespace _Scripts.Enums
{
    /// <summary>
    /// Ground types for footstep sounds. The value is sent as the FMOD "Terrain" parameter, so the
    /// order follows that parameter's labels.
    /// </summary>
    public enum TerrainType
    {
        SNOW,
        PLATFORM,
        DIRT,
        MOVABLE,
        ICE,
        TRONCHO,
        LAB_PLATFORM,
        BELL_HOUSE,
        WORKSHOP,
        LAB,
        LAB_PLATFORM2,
        LAB2
    }
}
