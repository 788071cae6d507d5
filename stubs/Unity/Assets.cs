// Stand-in for the Unity engine (UnityEngine, UnityEngine.Rendering): meshes, materials and
// textures, and WWW downloads. Images are decoded with StbImageSharp and encoded with
// StbImageWriteSharp; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On }
	public enum ReflectionProbeUsage { Off, BlendProbes }
}

namespace UnityEngine
{
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];

		/// <summary>Merges the parts into this mesh, each part's vertices moved by its matrix.</summary>
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> mergedVertices = new List<Vector3>();
			List<int> mergedTriangles = new List<int>();
			foreach (CombineInstance part in combine.Where(part => !(part.mesh is null)))
			{
				int offset = mergedVertices.Count;
				mergedVertices.AddRange(part.mesh.vertices.Select(part.transform.MultiplyPoint3x4));
				mergedTriangles.AddRange(part.mesh.triangles.Select(index => index + offset));
			}
			vertices = mergedVertices.ToArray();
			triangles = mergedTriangles.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public class Material : Object { }
	public class MeshFilter : Component { public Mesh sharedMesh; }
	public class OcclusionArea : Component { }
	public class MeshRenderer : Component
	{
		public Rendering.ShadowCastingMode shadowCastingMode;
		public bool receiveShadows;
		public bool useLightProbes;
		public Rendering.ReflectionProbeUsage reflectionProbeUsage;
		public Material[] materials = new Material[0];
	}

	public class Texture : Object
	{
		public int width, height;
	}

	/// <summary>Pixels as RGBA bytes, top row first.</summary>
	public class Texture2D : Texture
	{
		internal byte[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new byte[width * height * 4]; }

		public byte[] EncodeToJPG()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
				return stream.ToArray();
			}
		}
	}

	/// <summary>Loads a file:// or http:// address in the background; isDone tells when it ended.</summary>
	public class WWW
	{
		private static readonly HttpClient http = new HttpClient();
		private volatile bool done;
		private byte[] bytes;

		public WWW(string url)
		{
			Task.Run(() =>
			{
				try { bytes = url.StartsWith("file:") ? File.ReadAllBytes(new Uri(url).LocalPath) : http.GetByteArrayAsync(url).Result; }
				catch (Exception failure) { Debug.LogError("WWW " + url + ": " + failure.Message); }
				done = true;
			});
		}

		public bool isDone { get { return done; } }

		/// <summary>The loaded image, or null when nothing or no image was loaded.</summary>
		public Texture2D texture
		{
			get
			{
				if (bytes == null) return null;
				try
				{
					ImageResult image = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
					return new Texture2D(image.Width, image.Height) { pixels = image.Data };
				}
				catch (Exception) { return null; }
			}
		}
	}
}
