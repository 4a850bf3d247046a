/// <summary>
/// A shape kept by BuildingBlocks through [SerializeReference].
/// </summary>
public interface IShape
{
}
