/*
 * Pressing Space copies the mesh of the serialized renderer onto this object's own skinned
 * renderer. It then rebuilds that renderer's bone array by matching bone names against this
 * object's hierarchy.
 */
using System;
using UnityEngine;

public class SkinnedMeshUpdater : MonoBehaviour 
{
    [SerializeField] private SkinnedMeshRenderer original;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            UpdateMeshRenderer(original);
        }
    }

    //assets have mesh asset that must have equally named bones
    public void UpdateMeshRenderer(SkinnedMeshRenderer newMeshRenderer)
    {
        SkinnedMeshRenderer currentMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        currentMeshRenderer.sharedMesh = newMeshRenderer.sharedMesh;

        Transform[] boneTransforml = transform.GetComponentsInChildren<Transform>(true);
        Transform[] boneTransformArray = new Transform[newMeshRenderer.bones.Length];
        for (int boneOrder = 0; boneOrder < newMeshRenderer.bones.Length; boneOrder++)
        {
            // Each bone is matched by name among all child transforms, including inactive ones. A
            // missing name leaves a null entry, and when names repeat the first transform found is
            // used.
            boneTransformArray[boneOrder] = Array.Find(boneTransforml, item => item.name == newMeshRenderer.bones[boneOrder].name);
        }
        currentMeshRenderer.bones = boneTransformArray;
    }
}
