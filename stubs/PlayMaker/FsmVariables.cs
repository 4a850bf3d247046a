// Stand-in for PlayMaker's FSM variables (FsmInt, FsmFloat, FsmBool, FsmString, FsmEnum, FsmArray): a value kept and read back.
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Unlike PlayMaker's, these variables have no name and never bind to a shared FSM variable.
    /// </summary>
    public class FsmInt
    {
        public int Value { get; set; }
        public static implicit operator FsmInt(int value) => new FsmInt { Value = value };
    }

    public class FsmFloat
    {
        public float Value { get; set; }
        public static implicit operator FsmFloat(float value) => new FsmFloat { Value = value };
    }

    public class FsmBool
    {
        public bool Value { get; set; }
        public static implicit operator FsmBool(bool value) => new FsmBool { Value = value };
    }

    public class FsmString
    {
        public string Value { get; set; } = "";
        public static implicit operator FsmString(string value) => new FsmString { Value = value };
    }

    public class FsmEnum
    {
        public Enum Value { get; set; }
    }

    public class FsmArray
    {
        public object[] Values { get; set; } = new object[0];
    }
}
