using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What we see better and better is that we end up with: 1) polymorphically persisted collections whose polymorphism gets lost, i.e. List<BaseClass> or List<object> /// SOLUTION: SerializeReference
/// </summary>
[ExecuteInEditMode]
public class BuildingBlocks : MonoBehaviour
{
    /// <summary>
    /// SerializeReference keeps each element's concrete type, so a Cube stays a Cube rather than
    /// being reduced to IShape.
    /// </summary>
    [SerializeReference] public List<IShape> inventory;
    [SerializeReference] public object bin;
    [SerializeReference] public List<object> bins;

    private void OnEnable()
    {
        // Also runs in edit mode, so defaults fill only null fields and keep edited values.
        if (inventory == null)
            inventory = new List<IShape>() { new Cube() { size = new Vector3(1, 1, 1) } };
        if (bins == null)
            bins = new List<object>() { new Cube(), new Thing() };
        var test = bin;
    }
}

[System.Serializable]
public class Cube : IShape
{
    public Vector3 size;
}

[System.Serializable]
public class Thing
{
    public int weight;
}
