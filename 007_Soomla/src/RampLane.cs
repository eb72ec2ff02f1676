// The game's own lane class (missing from the first commit, written from its callers in Board.cs and
// MainCamera.cs): one depth of the halfpipe, with its copings and its 2D colliders.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One lane of the ramp. Its depth is transform.position.z. Profile A is the lane's own solid
/// colliders; profileColliderB (may be null) holds an alternate collider set at its own depth.
/// </summary>
public class RampLane : MonoBehaviour
{
    public Transform[] edges;//copings, the tops of the walls
    public GameObject profileColliderB;

    Collider2D[] profileA, others;//solid colliders of profile A; trigger zones and profile B's colliders
    bool on = true;

    /// <summary>
    /// Toggles between profile A and profile B.
    /// </summary>
    public void SwapProfile()
    {
        if (profileColliderB == null)
            return;
        profileColliderB.SetActive(!profileColliderB.activeSelf);
        SetColliders(on);
    }

    // Back to profile A (Ramp.Init).
    internal void ResetProfile()
    {
        if (profileColliderB != null)
            profileColliderB.SetActive(false);
    }

    // Enables or disables every 2D collider of the lane; profile A's stay off while B is in use.
    internal void SetColliders(bool enable)
    {
        Collect();
        on = enable;
        bool b = profileColliderB != null && profileColliderB.activeSelf;
        foreach (Collider2D c in profileA)
            c.enabled = enable && !b;
        foreach (Collider2D c in others)
            c.enabled = enable;
    }

    // Sorts the colliders under the lane (and under profile B) as they are now.
    void Collect()
    {
        List<Collider2D> b = new List<Collider2D>();
        if (profileColliderB != null)
            b.AddRange(profileColliderB.GetComponentsInChildren<Collider2D>(true));
        List<Collider2D> a = new List<Collider2D>(), rest = new List<Collider2D>(b);
        foreach (Collider2D c in GetComponentsInChildren<Collider2D>(true))
        {
            if (b.Contains(c))
                continue;
            if (c.isTrigger)
                rest.Add(c);
            else
                a.Add(c);
        }
        profileA = a.ToArray();
        others = rest.ToArray();
    }
}
