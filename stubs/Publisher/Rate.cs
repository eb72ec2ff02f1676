// Stand-in for the publisher's rate-prompt service (outside service; its prompt is not rebuilt): a
// request to show the prompt is logged and counted.
using Stubs;
using UnityEngine;

public class TopSkaterRate
{
    static TopSkaterRate instance;

    static TopSkaterRate() { Engine.OnReset += () => instance = null; }

    public static TopSkaterRate Instance { get { return instance ?? (instance = new TopSkaterRate()); } }

    /// <summary>How many times the prompt was asked for.</summary>
    public int PromptsAsked { get; private set; }

    public void ShowPopupOnConditions()
    {
        PromptsAsked++;
        Debug.Log("Rate prompt asked for (the publisher's prompt is not rebuilt)");
    }
}
