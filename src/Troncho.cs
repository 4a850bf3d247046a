using UnityEngine;

/// <summary>
/// A trunk of the boss area (the arena door, the fail trunk). Its animator plays "TurnOn" when it
/// is powered and "TurnOff" when the power goes.
/// </summary>
public class Troncho : ElectricObject
{
    [SerializeField] private Animator _animator;

    public override void TurnOn()
    {
        _hasElectricity = true;
        _animator.Play("TurnOn");
    }

    public override void TurnOff()
    {
        _hasElectricity = false;
        _animator.Play("TurnOff");
    }
}
