// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4): the component a scene holds; screens and
// events print instead of being sent.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    static GoogleAnalyticsV4 instance;

    static GoogleAnalyticsV4() { Host.Resetting += () => instance = null; }

    public static GoogleAnalyticsV4 getInstance() { return instance; }

    void Awake() { instance = this; }

    void OnDestroy() { if (instance == this) instance = null; }

    public void LogScreen(string title) { Host.Print("[ga] screen " + title); }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Host.Print("[ga] event " + eventCategory + "/" + eventAction + "/" + eventLabel + " " + value);
    }
}
