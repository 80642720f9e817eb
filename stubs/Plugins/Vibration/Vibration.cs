// Stand-in for the "Vibration for Unity" plug-in's static Vibration class (global namespace). A stand-in written from the
// game's calls in src/ (Vibrate(long milliseconds)), not a copy of the plug-in. A device: it keeps the last request and logs it.
using UnityEngine;

public static class Vibration
{
    /// <summary>The length in milliseconds of the last vibration asked for; 0 before any.</summary>
    public static long LastMilliseconds { get; private set; }
    /// <summary>How many vibrations have been asked for.</summary>
    public static int Count { get; private set; }

    public static void Vibrate(long milliseconds)
    {
        LastMilliseconds = milliseconds;
        Count++;
        Debug.Log("Vibration: " + milliseconds + " ms");
    }
}
