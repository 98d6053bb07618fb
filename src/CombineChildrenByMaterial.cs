/*
 * At start, merges the meshes of this object and its children into one mesh per shared material,
 * so each material draws from a single object. Each MeshFilter is wrapped in a CombineItem and
 * grouped by its renderer's material. CreateMeshes then builds a child object per group, bakes the
 * sources' world transforms into the combined mesh and disables the source renderers.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombineChildrenByMaterial : MonoBehaviour {
    private List<MeshFilter> meshes;
    private Dictionary<Material, List<CombineItem>> combiners;

    private void Start() {
        meshes = new List<MeshFilter>(GetComponentsInChildren<MeshFilter>());

        CreateCombiners();
        CreateMeshes();
    }

    private void AddToList(CombineItem ci) {
        // Meshes without a renderer show nothing, so they are left out.
        if (ci.renderer == null) {
            return;
        }
        // Multi-material renderers are not combined and keep rendering as before.
        if (ci.renderer.sharedMaterials.Length > 1) {
            Debug.LogWarning("ignoring " + ci.transform.name + ", as it has multiple materials...");
            return;
        }
        Material mat = ci.renderer.sharedMaterial;

        if (!combiners.ContainsKey(mat)) {
            combiners.Add(mat, new List<CombineItem>());
        }

        combiners[mat].Add(ci);
    }

    private void CreateCombiners() {
        combiners = new Dictionary<Material, List<CombineItem>>();
        int counter = 0;

        // counter gives each item its discovery index as sorter.
        foreach (MeshFilter mf in meshes)
            AddToList(new CombineItem(mf, counter++));
    }

    private void CreateMeshes() {
        foreach (KeyValuePair<Material, List<CombineItem>> pair in combiners) {
            GameObject go = new GameObject("combine_for_" + pair.Key.name);
            go.layer = gameObject.layer;
            go.tag = gameObject.tag;
            go.transform.parent = transform;
            // World position zero, identity rotation and the inverse of this object's lossy scale
            // let vertices already baked in world space render where the sources were.
            go.transform.position = Vector3.zero;
            go.transform.rotation = Quaternion.identity;
            go.transform.localScale = new Vector3(1 / transform.lossyScale.x, 1 / transform.lossyScale.y, 1 / transform.lossyScale.z);

            MeshFilter mesh = go.AddComponent<MeshFilter>();
            Renderer mr = go.AddComponent<MeshRenderer>();

            mr.sharedMaterial = pair.Key;

            CombineInstance[] list = new CombineInstance[pair.Value.Count];

            for (int i = 0; i < pair.Value.Count; i++) {
                list[i].mesh = pair.Value[i].mesh;
                list[i].transform = pair.Value[i].transform.localToWorldMatrix;
                pair.Value[i].renderer.enabled = false;
            }

            mesh.mesh = new Mesh();
            mesh.mesh.CombineMeshes(list);
        }
    }
}
