/// <summary>
/// The handle on the penguin Bread.
/// </summary>
public class Bread : PenguinHandle
{
    public static Bread Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }
}
