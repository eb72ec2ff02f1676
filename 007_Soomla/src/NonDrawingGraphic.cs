using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI Graphic that draws nothing: dirty marks are ignored so no mesh or material rebuild is ever
/// queued.
/// </summary>
public class NonDrawingGraphic : Graphic {
    public override void SetMaterialDirty() { return; }
    public override void SetVerticesDirty() { return; }

    /// Probably not necessary since the chain of calls `Rebuild()`->`UpdateGeometry()`->`DoMeshGeneration()`->`OnPopulateMesh()` won't happen;
    /// so here really just as a fail-safe.
    protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); return; }
}
