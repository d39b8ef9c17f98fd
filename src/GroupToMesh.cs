/*
 * Merges the active mesh-bearing descendants of this object into one new combined mesh object per
 * distinct material, then removes itself. Awake first walks the hierarchy to fill the
 * index-aligned filter and renderer lists. It then groups renderers by material name, recording
 * each material, its layer and a count. Finally it builds each combined object from the sources
 * whose material name matches and deactivates those sources. The new objects become siblings of
 * this object, placed at its local position, and the original group object is destroyed at the
 * end.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroupToMesh : MonoBehaviour {

	MeshRenderer myRenderer;
	List<MeshFilter> meshFilter = new List<MeshFilter>();
	List<MeshRenderer> meshRenderer = new List<MeshRenderer>();
    List<Material> meshMaterial = new List<Material>();
    List<LayerMask> meshLayer = new List<LayerMask>();
    /// <summary>
    /// For each distinct material, one less than the number of renderers using it, because
    /// getMaterials starts each count at 0 when a material is first seen.
    /// </summary>
    int[] meshMaterialCount;
	// Use this for initialization
	void Awake () {

        getMeshComponentsInChildrens(transform);
        getMaterials();

        MeshFilter[] filters = meshFilter.ToArray();
        
        for (int i = 0; i < meshMaterial.Count; i++)
        {
            GameObject newMesh = new GameObject();
            newMesh.transform.parent = transform.parent;
            newMesh.transform.localPosition = transform.localPosition;
            newMesh.name = "grouped_mesh_" + (i + 1);

            newMesh.AddComponent<MeshFilter>();
            newMesh.GetComponent<MeshFilter>().mesh = new Mesh();
            newMesh.layer = meshLayer[i];

            // Sized count + 1 so it holds exactly the matching sources; e.g. three renderers
            // sharing a material give a count of 2 and an array of 3.
            CombineInstance[] combine = new CombineInstance[meshMaterialCount[i] + 1];
            int j = 0;
            for (int k = 0; k < filters.Length; k++)
            {
                if (meshMaterial[i].name == meshRenderer[k].material.name)
                {
                    combine[j].mesh = filters[k].sharedMesh;
                    // Vertices are placed relative to this object's world position, while rotation
                    // and scale are taken in world space rather than relative to this object.
                    combine[j].transform = Matrix4x4.TRS(new Vector3(filters[k].transform.position.x - transform.position.x, filters[k].transform.position.y - transform.position.y, filters[k].transform.position.z - transform.position.z), filters[k].transform.rotation, filters[k].transform.lossyScale);
                    filters[k].gameObject.SetActive(false);
                    j++;
                }
            }
            newMesh.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);

            newMesh.AddComponent<MeshRenderer>();
            newMesh.GetComponent<MeshRenderer>().material = meshMaterial[i];

            newMesh.GetComponent<MeshFilter>().mesh.RecalculateNormals();
            newMesh.GetComponent<MeshFilter>().mesh.RecalculateBounds();
        }
        // Destroying the group also removes the deactivated source objects beneath it.
        Destroy(gameObject);
        Destroy(this);
    }
    void getMeshComponentsInChildrens(Transform _transform)
    {
        foreach (Transform item in _transform)
        {
            MeshFilter filter = item.GetComponent<MeshFilter>();
            MeshRenderer renderer = item.GetComponent<MeshRenderer>();
            // Only active objects carrying both components are taken, so filter and renderer
            // entries stay paired at the same index. Recursion continues below every child,
            // matched or not.
            if (filter && renderer && item.gameObject.activeInHierarchy)
            {
                meshFilter.Add(filter);
                meshRenderer.Add(renderer);
            }
            getMeshComponentsInChildrens(item);
        }
    }

    void getMaterials()
    {
        List<int> cnt = new List<int>();
        for (int i = 0; i < meshRenderer.Count; i++)
        {
            bool isListed = false;
            for (int j = 0; j < meshMaterial.Count; j++)
            {
                // Materials are matched by name, not by reference; the first renderer seen with a
                // name fixes that group's material and layer.
                if(meshMaterial[j].name == meshRenderer[i].material.name)
                {
                    cnt[j]++;
                    isListed = true;
                }
            }

            if (isListed == false)
            {
                meshMaterial.Add(meshRenderer[i].material);
                meshLayer.Add(meshRenderer[i].gameObject.layer);
                cnt.Add(0);
            }
        }
        meshMaterialCount = cnt.ToArray();
    }

	// Update is called once per frame
	void Update () {
	
	}
}
