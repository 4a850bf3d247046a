using UnityEngine;

/// <summary>
/// Should only be used to order events happening on different objects
/// Uses LateUpdate so everything in Update and FixedUpdate has been completed
/// </summary>
public class GlobalTimer : Singleton<GlobalTimer>
{
    private decimal _globalTimer;
    public int GlobalIntTimer
    {
        // Drops the fraction, so 3.99 seconds reads as 3.
        get { return (int)decimal.Truncate(_globalTimer); }
    }
    public float GlobalFloatTimer
    {
        get { return (float)_globalTimer; }
    }
    public decimal GlobalShortTimer
    {
        get { return TruncateDecimal(2); }
    }
    public decimal GlobalDecimalTimer
    {
        get { return _globalTimer; }
    }

    public decimal TruncateDecimal(int precision)
    {
        decimal factor = (decimal)System.Math.Pow(10, precision);
        // Truncates toward zero, not rounds: precision 2 turns 12.3456 into 1234 / 100 = 12.34.
        return System.Math.Truncate(factor * _globalTimer) / factor;
    }

    public void ResetTimer()
    {
        _globalTimer = 0; 
    }    

    private void LateUpdate()
    {
        // Each frame's float deltaTime is converted and summed as decimal, so the running total
        // does not lose small frame steps as it grows large.
        _globalTimer += (decimal)Time.deltaTime; 
    }
}
