using System.Collections.Generic;
using UnityEngine;
#if UNITY_PS5 && !UNITY_EDITOR
using ProjectName.PS5;
#endif

public class PS5TrophyManager : MonoBehaviour
{
    private static PS5TrophyManager singleton;

    Dictionary<string, int> trophyIDs = new Dictionary<string, int>();

    public int UserID;

    public static string OnlineName = "";
    public static int OnlineID;
    public static int controllerID = 0;
    public static PS5TrophyManager Singleton
    {
        get
        {
            if (singleton == null)
            {
                singleton = FindObjectOfType<PS5TrophyManager>();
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
