/// <summary>
/// The screen transition played around a scene change.
/// </summary>
public enum TransitionType
{
    None,
    Iris
}
