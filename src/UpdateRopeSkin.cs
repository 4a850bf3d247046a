/// <summary>
/// Named only by an alias in PlayerManager.
/// </summary>
public class UpdateRopeSkin
{
    public class AddRopeSkin
    {
    }
}
