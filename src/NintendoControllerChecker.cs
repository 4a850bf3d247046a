using UnityEngine;

public class NintendoControllerChecker : MonoBehaviour
{
    private float lastShownTime = 0;

    void Start()
    {
        #if UNITY_SWITCH && !UNITY_EDITOR
        Nintendo.ControllerSupport.AppletController.Initialize(ShowControllerApplet);
        #endif
    }

    void OnDestroy()
    {
        #if UNITY_SWITCH && !UNITY_EDITOR
        Nintendo.ControllerSupport.AppletController.Shutdown();
        #endif
    }

    private void ShowControllerApplet(int players)
    {
        float t = Time.realtimeSinceStartup;
        if (t < lastShownTime + 3)
            return;

        #if UNITY_SWITCH && !UNITY_EDITOR
        lastShownTime = t;
         Nintendo.ControllerSupport.AppletController.ShowControllerApplet(players > 2,
         Nintendo.ControllerSupport.NpadStyles.FullKey
         | Nintendo.ControllerSupport.NpadStyles.Handheld
         | Nintendo.ControllerSupport.NpadStyles.JoyDual
         | Nintendo.ControllerSupport.NpadStyles.JoyLeft
         | Nintendo.ControllerSupport.NpadStyles.JoyRight);
        #endif
  }

}
