/*
 * Builds a fading ribbon mesh behind the object while it rides on a ramp. Each LateUpdate drops
 * samples older than time. It adds a sample when a downward 2D raycast hits a ramp-layer collider
 * and the object has moved far enough. It then rebuilds the MeshFilter mesh from the list, two
 * vertices per sample. Samples are kept newest first in sections, and Reset empties them.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyTrailRenderer : MonoBehaviour {

    /// <summary>
    /// Ribbon width, split half above and half below each sample along its upDir.
    /// </summary>
    public float height = 0.2f; 
    /// <summary>
    /// Lifetime of a sample in seconds; also the age that maps to a full fade.
    /// </summary>
    public float time = 1.0f; 
    /// <summary>
    /// A sample is added only after the object moves more than this from the newest one; the check
    /// compares squared lengths.
    /// </summary>
    public float minDistance = 0.1f;     

    class TronTrailSection {
        public Vector3 point; 
        public Vector3 upDir; 
        public float time;
    }

    Color startColor = Color.white;
    /// <summary>
    /// End colour is white with zero alpha, so older parts of the ribbon fade out.
    /// </summary>
    Color endColor = new Color(1,1,1,0);

    private List<TronTrailSection> sections = new List<TronTrailSection>();

    bool alwaysUp;

    // Use this for initialization
    void Start() {

    }

    void LateUpdate() {
        Vector3 position = transform.position;        
        float curTime = Time.time;

        // Samples are newest first, so expired ones are removed from the end until the last one is
        // young enough.
        while (sections.Count > 0 && curTime > sections[sections.Count - 1].time + time) {
            sections.RemoveAt(sections.Count - 1);
        }        

        // While crashed or waiting no samples are added, but the ageing above still runs, so the
        // trail fades away.
        if (!GameState.Instance.board.crashed && !GameState.Instance.board.waiting) {

            bool onRamp = false;

            
            Vector2 direction = transform.TransformDirection(Vector3.up);

            Debug.DrawRay(new Vector2(transform.position.x, transform.position.y) + direction, -direction * 10, Color.blue, 1);

            // Casts from one unit along local up, back down 10 units, against the board's
            // collision mask. A hit counts as ramp when its layer bit is already in rampMask,
            // because OR-ing the bit in then leaves the mask unchanged.
            RaycastHit2D groundHit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y) + direction, -direction, 10, GameState.Instance.board.collisionMask);
            if (groundHit.collider != null) {
                direction = groundHit.normal;
                if (GameState.Instance.board.rampMask == (GameState.Instance.board.rampMask.value | 1 << groundHit.collider.gameObject.layer)) {
                    onRamp = true;

                    Debug.DrawRay(new Vector2(transform.position.x, transform.position.y) + direction, -direction * 10, Color.yellow, 1);

                } else {
                    onRamp = false;
                }
            }

            if (onRamp) {
                if (sections.Count == 0 || (sections[0].point - position).sqrMagnitude > minDistance * minDistance) {
                    TronTrailSection section = new TronTrailSection();
                    section.point = position;
                    if (alwaysUp) {
                        section.upDir = Vector3.up;
                    } else {
                        section.upDir = transform.TransformDirection(Vector3.forward);
                    }
                    section.time = curTime;
                    sections.Insert(0, section);
                }
            }
        }

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();

        // A ribbon needs at least two samples; with fewer the mesh stays cleared.
        if (sections.Count < 2)
            return;

        Vector3[] vertices = new Vector3[sections.Count * 2];
        Color[] colors = new Color[sections.Count * 2];
        Vector2[] uv = new Vector2[sections.Count * 2];

        TronTrailSection section2 = sections[0];

        // Fill vertices
        var localToWorld = transform.worldToLocalMatrix;

        // The matrix is world-to-local despite its name. Samples are stored in world space and are
        // converted into this object's space for the mesh.
        for (int i = 0; i < sections.Count; ++i) {

            section2 = sections[i];            
            float lerp = 0;
            if (i != 0) {
                // Age ratio 0..1 drives both uv.x and the colour fade, and the newest sample is
                // forced to 0. Example: a 0.5 s old sample with time 1 gets lerp 0.5 and half
                // alpha.
                lerp = Mathf.Clamp01((Time.time - section2.time) / time);
            }

            Vector3 upDir = section2.upDir;

            vertices[i * 2 + 0] = localToWorld.MultiplyPoint(section2.point - upDir * height / 2);
            vertices[i * 2 + 1] = localToWorld.MultiplyPoint(section2.point + upDir * height / 2);
            uv[i * 2 + 0] = new Vector2(lerp, 0);
            uv[i * 2 + 1] = new Vector2(lerp, 1);
            Color color = Color.Lerp(startColor, endColor, lerp);
            colors[i * 2 + 0] = color;
            colors[i * 2 + 1] = color;
        }

        // Fill triangles
        int[] triangles = new int[(sections.Count - 1) * 2 * 3];
        // Each pair of neighbouring samples forms a quad of two triangles; 3 samples give 6
        // vertices and 12 indices.
        for (int i = 0; i < triangles.Length / 6; ++i) {
            triangles[i * 6 + 0] = i * 2 + 0;
            triangles[i * 6 + 1] = i * 2 + 1;
            triangles[i * 6 + 2] = i * 2 + 2;
            triangles[i * 6 + 3] = i * 2 + 2;
            triangles[i * 6 + 4] = i * 2 + 1;
            triangles[i * 6 + 5] = i * 2 + 3;
        }

        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.uv = uv;
        mesh.triangles = triangles;
    }

    /// <summary>
    /// Drops every sample, so the next frame draws nothing.
    /// </summary>
    public void Reset() {
        while (sections.Count > 0) {
            sections.RemoveAt(sections.Count - 1);
        }
        sections.Clear();
    }
}
