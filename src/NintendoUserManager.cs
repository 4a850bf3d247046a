using System;
using System.Runtime.InteropServices;

public class NintendoUserManager
{
#if UNITY_SWITCH && !UNITY_EDITOR
#region
    [DllImport("__Internal")]
    public static extern IntPtr NIN_GetUserId();
    [DllImport("__Internal")]
    public static extern IntPtr NIN_GetUserNickname();
    [DllImport("__Internal")]
    public static extern int NIN_GetUserIndex();
    [DllImport("__Internal")]
    public static extern bool NIN_IsUserLoggedIn();
#endregion
#endif
}
