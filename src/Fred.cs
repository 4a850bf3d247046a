/// <summary>
/// The handle on the penguin Fred.
/// </summary>
public class Fred : PenguinHandle
{
    public static Fred Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }
}
