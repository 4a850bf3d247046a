/*
 * Defines platform bit flags and reports the current platform, which is fixed at STANDALONE.
 */
using Rewired;
public enum Platform
{
    STANDALONE = 3,
    XBOX = 4,
    PLAYSTATION = 8,
    NINTENDO = 2
}

public class PlatformManager
{

    public static Platform currentPlatform {
        get{
            return Platform.STANDALONE;
        }
    }

    public static bool HasCurrentPlatform(Platform platformMask)
    {
        // With STANDALONE (3) current, mask STANDALONE|XBOX (7) gives 7&3=3, true; NINTENDO (2)
        // gives 2, false.
        return (platformMask & currentPlatform) == currentPlatform;
    }
}
