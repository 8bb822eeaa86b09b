// Stand-in for the Google Analytics v4 plugin for Unity: GoogleAnalyticsV4 and EventHitBuilder.
// Nothing is sent anywhere; each hit is written as one line to the console (UnityEngine.Debug.Log).
using UnityEngine;

public class EventHitBuilder
{
    public string EventCategory { get; private set; }
    public string EventAction { get; private set; }
    public string EventLabel { get; private set; }
    public long EventValue { get; private set; }

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        EventCategory = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        EventAction = eventAction;
        return this;
    }

    public EventHitBuilder SetEventLabel(string eventLabel)
    {
        EventLabel = eventLabel;
        return this;
    }

    public EventHitBuilder SetEventValue(long eventValue)
    {
        EventValue = eventValue;
        return this;
    }
}

/// <summary>
/// Unlike the plugin's component, this one has no tracking-code fields and no session setup; its
/// log methods work on any instance.
/// </summary>
public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void LogScreen(string title)
    {
        Debug.Log("GA screen: " + title);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Debug.Log("GA event: " + builder.EventCategory + "/" + builder.EventAction + "/" + builder.EventLabel + "/" + builder.EventValue);
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Debug.Log("GA timing: " + timingCategory + "/" + timingName + "/" + timingLabel + " " + timingInterval + " ms");
    }
}
