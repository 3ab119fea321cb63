/*
 * Holds a mesh as separately encoded byte streams and rebuilds it into a new Mesh on this
 * GameObject's MeshFilter. Decompress decodes positions first, because the color and texcoord
 * decoders size their arrays from mesh.vertexCount. It decodes indices last, so the triangles
 * refer to vertices already present.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CompactMesh : MonoBehaviour
{
	public byte[] vertices = new byte[0];
	public byte[] indices  = new byte[0];
	public byte[] uv0      = new byte[0];
	public byte[] uv1      = new byte[0];
	public byte[] colors   = new byte[0];
	public byte[] normals  = new byte[0];
	public int vertexCount;
	public int instanceID = -1;
	public int originalSize;
	public int compressedSize;
	/// <summary>
	/// Must equal the bounds used when the vertices stream was encoded, since PositionCodec.Decode
	/// rebuilds its ranges from it.
	/// </summary>
	public Bounds _bounds;

	public CompactMesh()
	{
	}

	void Awake()
	{
	}

	public void Clear()
	{
		vertices = new byte[0];
		indices = new byte[0];
		uv0 = new byte[0];
		uv1 = new byte[0];
		colors = new byte[0];
		normals = new byte[0];
	}

	public void Decompress()
	{
		Mesh mesh = new Mesh();
		mesh.name = "decompressed";
		mesh.hideFlags = HideFlags.HideAndDontSave;

		PositionCodec.Decode(mesh, vertices, _bounds);
		TexcoordCodec.Decode(mesh, 0, uv0);
		TexcoordCodec.Decode(mesh, 1, uv1);
		ColorsCodec.Decode(mesh, colors);
		NormalsCodec.Decode(mesh, normals);
		IndexCodec.Decode(mesh, indices);

		mesh.UploadMeshData(true);

		MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
		meshFilter.sharedMesh = mesh;
	}

	void OnDestroy()
	{
		MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
		if (meshFilter != null && meshFilter.sharedMesh != null) {
			DestroyImmediate(meshFilter.sharedMesh);
		}
	}
}
