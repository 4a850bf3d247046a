using System.Collections.Generic;
using UnityEngine;
#if UNITY_PS4 && !UNITY_EDITOR
using ProjectName.PS4;
#endif

public class PS4TrophyManager : MonoBehaviour
{
    private static PS4TrophyManager singleton;

    Dictionary<string, int> trophyIDs = new Dictionary<string, int>();

    public int UserID;

    public static string OnlineName = "";
    public static int OnlineID;
    public static int controllerID = 0;
    public static PS4TrophyManager Singleton
    {
        get
        {
            if (singleton == null)
            {
                singleton = FindObjectOfType<PS4TrophyManager>();
            }
            return singleton;
        }
    }

    private void Awake()
    {
        // This manager is not supported on this platform
        Destroy(this);
    }
}
