namespace EVVONEX.Effects.Audio
{
    /// <summary>
    /// How an AudioObject varies when played; Terrain's name is also the FMOD parameter name.
    /// </summary>
    public enum SoundVariations
    {
        None,
        Terrain
    }
}
