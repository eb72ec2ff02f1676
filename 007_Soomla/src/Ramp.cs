// The game's own level class (missing from the first commit, written from its callers in Board.cs and
// MainCamera.cs): the halfpipe of a location, its lanes, the bounds the camera works with and the
// points where coins appear.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The halfpipe. Lanes are ordered by depth; only the active lane's colliders are on. Each pair of
/// copings of a lane (left to right) makes one pipe, whose bounds boxes are built once in Awake.
/// </summary>
public class Ramp : MonoBehaviour
{
    public RampLane[] lanes;
    public Transform laneChangeHeight;

    // Tuning.
    static readonly Vector2 minPipeSize = new Vector2(6f, 3f);//smallest pipe box, for flat or missing geometry
    const float cameraWidth = 0.5f;//camera box: this share of the pipe's width, centred
    const float cameraHeight = 0.5f;//and this share of its height, at the top
    static readonly float[] spawnHeights = { 1f, 2.5f, 4f };//coins above a coping
    const float floorOffset = 0.5f;//coin over the middle of the floor
    const int boundsLayer = 2;//"Ignore Raycast": the boxes are triggers outside Board.collisionMask

    class Pipe
    {
        public Bounds area;
        public Vector3 leftCoping;
        public BoxCollider2D rampBox, cameraBox;
    }

    List<Pipe>[] pipes;//per lane, left to right
    List<Vector3> spawns;

    void Awake()
    {
        Build();
    }

    /// <summary>
    /// Every lane back to profile A, only the given lane's colliders on.
    /// </summary>
    public void Init(int activeLane)
    {
        foreach (RampLane lane in lanes)
            lane.ResetProfile();
        SwitchLane(activeLane);
    }

    public void SwitchLane(int lane)
    {
        for (int i = 0; i < lanes.Length; i++)
            lanes[i].SetColliders(i == lane);
    }

    /// <summary>
    /// The left coping at the lane's depth.
    /// </summary>
    public Vector3 GetStartingPoint(int lane)
    {
        Vector3 p = Pipes(lane)[0].leftCoping;
        return new Vector3(p.x, p.y, LaneZ(lane));
    }

    public BoxCollider2D GetClosestCameraBounds(Vector3 pos, int lane)
    {
        return Closest(pos, lane).cameraBox;
    }

    public BoxCollider2D GetClosestRampBounds(Vector3 pos, int lane)
    {
        return Closest(pos, lane).rampBox;
    }

    public Vector2 GetRandomSpawnPos()
    {
        Build();
        return spawns[Random.Range(0, spawns.Count)];
    }

    public Vector3 GetFurthestSpawnPos(Vector3 from)
    {
        Build();
        Vector3 best = spawns[0];
        foreach (Vector3 s in spawns)
            if (((Vector2)s - (Vector2)from).sqrMagnitude > ((Vector2)best - (Vector2)from).sqrMagnitude)
                best = s;
        return best;
    }

    float LaneZ(int lane)
    {
        return lanes.Length > 0 ? lanes[Mathf.Clamp(lane, 0, lanes.Length - 1)].transform.position.z : transform.position.z;
    }

    List<Pipe> Pipes(int lane)
    {
        Build();
        return pipes[Mathf.Clamp(lane, 0, pipes.Length - 1)];
    }

    // The lane's pipe whose box is nearest pos in the 2D plane.
    Pipe Closest(Vector3 pos, int lane)
    {
        List<Pipe> list = Pipes(lane);
        Pipe best = list[0];
        float bestDist = float.MaxValue;
        foreach (Pipe p in list)
        {
            Vector3 c = p.area.ClosestPoint(new Vector3(pos.x, pos.y, p.area.center.z));
            float dist = ((Vector2)c - (Vector2)pos).sqrMagnitude;
            if (dist < bestDist)
            {
                best = p;
                bestDist = dist;
            }
        }
        return best;
    }

    // Pipes, boxes and coin points of every lane, from the colliders and copings as they are now.
    void Build()
    {
        if (pipes != null)
            return;
        pipes = new List<Pipe>[lanes.Length > 0 ? lanes.Length : 1];
        spawns = new List<Vector3>();
        for (int i = 0; i < pipes.Length; i++)
            pipes[i] = BuildLane(i < lanes.Length ? lanes[i] : null);
    }

    List<Pipe> BuildLane(RampLane lane)
    {
        Transform t = lane != null ? lane.transform : transform;
        float z = t.position.z;
        List<Vector3> copings = new List<Vector3>();
        if (lane != null && lane.edges != null)
            foreach (Transform e in lane.edges)
                if (e != null)
                    copings.Add(e.position);
        if (copings.Count == 0)
            copings.Add(t.position);
        copings.Sort((a, b) => a.x.CompareTo(b.x));
        List<Collider2D> colliders = new List<Collider2D>(lane != null ? lane.GetComponentsInChildren<Collider2D>(true) : new Collider2D[0]);

        List<Pipe> list = new List<Pipe>();
        for (int k = 0; k < copings.Count; k += 2)
        {
            Vector3 left = copings[k], right = copings[k + 1 < copings.Count ? k + 1 : k];
            float top = Mathf.Max(left.y, right.y), middle = (left.x + right.x) / 2f;
            // the floor: the lane's first solid surface below the middle of the pipe
            float floorY = float.MinValue;
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(new Vector2(middle, top + 1f), Vector2.down, 1000f, -1))
                if (hit.collider != null && !hit.collider.isTrigger && colliders.Contains(hit.collider) && hit.point.y > floorY)
                    floorY = hit.point.y;
            bool floor = floorY > float.MinValue && floorY < top;
            float width = Mathf.Max(right.x - left.x, minPipeSize.x), height = Mathf.Max(floor ? top - floorY : 0f, minPipeSize.y);
            float bottom = top - height;

            Pipe p = new Pipe();
            p.leftCoping = left;
            p.area = new Bounds(new Vector3(middle, bottom + height / 2f, z), new Vector3(width, height, 0f));
            p.rampBox = Box("RampBounds", p.area.center, new Vector2(width, height));
            p.cameraBox = Box("CameraBounds", new Vector3(middle, top - height * cameraHeight / 2f, z),
                new Vector2(width * cameraWidth, height * cameraHeight));
            list.Add(p);

            foreach (float h in spawnHeights)
            {
                spawns.Add(new Vector3(left.x, left.y + h, z));
                spawns.Add(new Vector3(right.x, right.y + h, z));
            }
            if (floor)
                spawns.Add(new Vector3(middle, floorY + floorOffset, z));
        }
        return list;
    }

    // A trigger box on its own object under the ramp (not under a lane, so lane switches leave it on).
    BoxCollider2D Box(string name, Vector3 center, Vector2 size)
    {
        GameObject go = new GameObject(name);
        go.layer = boundsLayer;
        go.transform.position = center;
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = size;
        go.transform.SetParent(transform, true);
        return box;
    }
}
