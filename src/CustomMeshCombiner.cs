/*
 * For each assigned target, builds a sibling object under the same parent whose single mesh merges
 * every mesh below that target, baked in world space. The sibling gets a renderer set from the
 * inspector fields below and an occlusion area. When singleMaterial is on, every combined object
 * takes the materials of the first MeshRenderer found under the first target. Errors and counts go
 * to the console as errors.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CustomMeshCombiner : MonoBehaviour 
{
	[Header("TARGET RESOURCES")]
	public GameObject[] targetPrefabs;
	private GameObject newGameObject;
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;

	[Header("MESH RENDERER SETTINGS")]
	public bool singleMaterial = true;
	public ShadowCastingMode castingShadow;
	public bool receivedShadow;
	public bool useLightProbes;
	public ReflectionProbeUsage useReflectProbes;
	
	/// <summary>
	/// Targets are handled one by one; a null slot only logs and the loop goes on.
	/// </summary>
	public void CombineMultiMesh () 
	{
		for (int i = 0; i < targetPrefabs.Length; i++)
		{
			if (targetPrefabs[i] != null)
			{
				newGameObject = new GameObject(targetPrefabs[i].name);
				// Assigning transform.parent keeps the world pose, so the new object stays at the
				// world origin, where the world-space vertices below line up.
				newGameObject.transform.parent = targetPrefabs[i].transform.parent;
				meshFilter = newGameObject.AddComponent<MeshFilter>();
				newGameObject.AddComponent<OcclusionArea>();
				meshRenderer = newGameObject.AddComponent<MeshRenderer>();
				meshRenderer.shadowCastingMode = castingShadow;
				meshRenderer.receiveShadows = receivedShadow;
				meshRenderer.useLightProbes = useLightProbes;
				meshRenderer.reflectionProbeUsage = useReflectProbes;
				
				if (singleMaterial)
					meshRenderer.materials = targetPrefabs[0].GetComponentInChildren<MeshRenderer>().materials;
				
				// This moves the combiner's own object, not the new one.
				transform.rotation = Quaternion.identity; 
				transform.position = Vector3.zero;
				
				MeshFilter[] meshFilters = targetPrefabs[i].GetComponentsInChildren<MeshFilter>();
				Debug.LogError("TOTAL MESH FILTERS OF "+newGameObject.name+": "+meshFilters.Length);
				CombineInstance[] combine = new CombineInstance[meshFilters.Length];

				for (int j = 0; j < meshFilters.Length; j++) 
				{
					if (meshFilters[j].transform == newGameObject.transform) continue;

					combine[j].subMeshIndex = 0;
					combine[j].mesh = meshFilters[j].sharedMesh;
					// localToWorldMatrix bakes each piece's world position, rotation and scale
					// into the merged vertices.
					combine[j].transform = meshFilters[j].transform.localToWorldMatrix;
				}
				
				Mesh mesh = new Mesh();
				// With default arguments the pieces merge into one submesh.
				mesh.CombineMeshes(combine);
				meshFilter.sharedMesh = mesh;
				
				Debug.LogError("TOTAL VERTICES OF "+newGameObject.name+": "+mesh.vertices.Length);
			}
			else Debug.LogError("PLEASE ASSIGN A TARGET PARENT OF ALL THE MESH FILTER!");
		}
	}

	/// <summary>
	/// Only logs; nothing is removed.
	/// </summary>
	public void DeleteMultiMesh()
	{
		Debug.LogError("Deleting the combined mesh!");
	}
}
