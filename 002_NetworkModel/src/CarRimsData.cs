/*
 * Splits a combined wheels mesh into a separate rims mesh, and later merges such a rims mesh back
 * into the wheels object's shared mesh. Both directions assume the same layout: the first
 * wheelsVertexCount vertices are the tires, every later vertex is the rims, and the rim triangles
 * are in the last submesh. ExtractStockRimsData returns data marked as stock, and ApplyRimsData
 * rewrites the target mesh in place. CleanUp destroys the mesh an instance holds and unloads its
 * material asset only for non-stock data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CarRimsData
{
    public Mesh             mesh;
    public MaterialSetuperAsset   materialSettingsAsset;

    /// <summary>
    /// Copies the rim part of the wheels mesh into a new mesh, where vertex i is source vertex i +
    /// wheelsVertexCount. With 1000 source vertices and wheelsVertexCount 600, the result has 400
    /// vertices, and source triangle index 650 becomes 50.
    /// </summary>
    public static CarRimsData ExtractStockRimsData(GameObject wheelsGameObject, int wheelsVertexCount)
    {
        Mesh srcMesh = wheelsGameObject.GetComponent<MeshFilter>().sharedMesh;

        Mesh mesh = new Mesh();
        mesh.name = "StockRims";

        // wheelsVertexCount must not exceed the source vertex count, or this size is negative.
        int size = srcMesh.vertexCount - wheelsVertexCount;

        Vector3[] vertices = new Vector3[size];

        Vector3[] srcVertices = srcMesh.vertices;

        for (int i = 0; i < size; ++i)
        {
            vertices[i] = srcVertices[i + wheelsVertexCount];
        }

        mesh.vertices = vertices;

        Vector3[] normals = new Vector3[size];

        Vector3[] srcNormals = srcMesh.normals;

        for (int i = 0; i < size; ++i)
        {
            normals[i] = srcNormals[i + wheelsVertexCount];
        }

        mesh.normals = normals;

        // uv

        Vector2[] uv = new Vector2[size];

        Vector2[] srcUv = srcMesh.uv;

        for (int i = 0; i < size; ++i)
        {
            uv[i] = srcUv[i + wheelsVertexCount];
        }

        mesh.uv = uv;

        // colors32

        Color32[] colors = new Color32[size];

        Color32[] srcColors = srcMesh.colors32;

        // Colors are optional on the source: if it has none, the result gets no color channel
        // rather than an array of zeros.
        if (srcColors.Length > 0)
        {
            for (int i = 0; i < size; ++i)
            {
                colors[i] = srcColors[i + wheelsVertexCount];
            }

            mesh.colors32 = colors;
        }

        // triangles

        int [] srcTriangles = srcMesh.GetTriangles(srcMesh.subMeshCount - 1);
        // Only the last submesh is read because it holds the rim triangles, and its indices are
        // shifted down to match the trimmed vertex arrays.
        int[] triangles = new int[srcTriangles.Length];

        for (int i = 0; i < triangles.Length; ++i)
        {
            triangles[i] = srcTriangles[i] - wheelsVertexCount;
        }

        mesh.triangles = triangles;

        // isStock keeps CleanUp from unloading a material asset, which this stock data never sets.
        return new CarRimsData()
        {
            mesh = mesh,
            isStock = true
        };
    }

    /// <summary>
    /// Writes rim vertices, normals, uvs and colors into the wheels mesh arrays from slot
    /// wheelsVertexCount onward. It then rebuilds the mesh with the rim triangles as its last
    /// submesh and keeps the earlier submeshes. Each rim vertex picks its wheel from the integer
    /// part of its uv.y, which indexes wheelScales, so that part must lie in 0..3 for the
    /// four-entry arrays used here.
    /// </summary>
    public void ApplyRimsData(GameObject wheelsGameObject, int wheelsVertexCount, Vector3[] wheelScales)
    {
        Mesh carRimsMesh = mesh;
        Mesh wheelsMesh = wheelsGameObject.GetComponent<MeshFilter>().sharedMesh;

        int totalSize = wheelsVertexCount + carRimsMesh.vertexCount;

        var wheelsVertices = wheelsMesh.vertices;
        var normals = wheelsMesh.normals;
        var uvs = wheelsMesh.uv;
        var colors32 = wheelsMesh.colors32;

        // A null scale array means no scaling, so all four wheels use Vector3.one.
        if (wheelScales == null)
        {
            wheelScales =
                new Vector3[] {
                Vector3.one,
                Vector3.one,
                Vector3.one,
                Vector3.one
                };
        }

        var rimsUvs = carRimsMesh.uv;

        var vertices = carRimsMesh.vertices;
        wheelsVertices = wheelsVertices.Resize(totalSize);

        for (int i = 0; i < vertices.Length; ++i)
        {
            // Example: a uv.y of 2.4 truncates to wheel 2, so the vertex is scaled component by
            // component by wheelScales[2].
            int wheelIndex = (int)(rimsUvs[i].y);

            wheelsVertices[i + wheelsVertexCount].x = vertices[i].x * wheelScales[wheelIndex].x;
            wheelsVertices[i + wheelsVertexCount].y = vertices[i].y * wheelScales[wheelIndex].y;
            wheelsVertices[i + wheelsVertexCount].z = vertices[i].z * wheelScales[wheelIndex].z;
        }

        // Normals of a surface scaled per axis transform by the inverse scale, so the reciprocal
        // of each wheel scale is computed once here.
        Vector3 wheelScaleInverseVector0 = new Vector3(1f / wheelScales[0].x, 1f / wheelScales[0].y, 1f / wheelScales[0].z);
        Vector3 wheelScaleInverseVector1 = new Vector3(1f / wheelScales[1].x, 1f / wheelScales[1].y, 1f / wheelScales[1].z);
        Vector3 wheelScaleInverseVector2 = new Vector3(1f / wheelScales[2].x, 1f / wheelScales[2].y, 1f / wheelScales[2].z);
        Vector3 wheelScaleInverseVector3 = new Vector3(1f / wheelScales[3].x, 1f / wheelScales[3].y, 1f / wheelScales[3].z);

        Vector3[] wheelScaleInverseVectors = new Vector3[]
        {
            wheelScaleInverseVector0,
            wheelScaleInverseVector1,
            wheelScaleInverseVector2,
            wheelScaleInverseVector3
        };

        Vector3[] wheelsNormals = carRimsMesh.normals;
        normals = normals.Resize(totalSize);
        for (int i = 0; i < wheelsNormals.Length; ++i)
        {
            int wheelIndex = (int)(rimsUvs[i].y);

            var n = wheelsNormals[i];

            var x = n.x * wheelScaleInverseVectors[wheelIndex].x;
            var y = n.y * wheelScaleInverseVectors[wheelIndex].y;
            var z = n.z * wheelScaleInverseVectors[wheelIndex].z;

            // Renormalizes after the inverse scaling. For example, normal (1,0,0) under scale
            // (2,1,1) becomes (0.5,0,0) and is brought back to (1,0,0).
            float mult = 1.0f / Mathf.Sqrt(x * x + y * y + z * z);

            normals[i + wheelsVertexCount].x = x * mult;
            normals[i + wheelsVertexCount].y = y * mult;
            normals[i + wheelsVertexCount].z = z * mult;
        }

        // Rim uvs are copied unchanged, so the wheel index in uv.y is still there in the rebuilt
        // mesh.
        uvs = uvs.Resize(totalSize);

        // uv
        rimsUvs.CopyTo(uvs, wheelsVertexCount);

        if (colors32.Length > 0)
        {
            colors32 = colors32.Resize(totalSize);

            // colors32
            carRimsMesh.colors32.CopyTo(colors32, wheelsVertexCount);
        }

        // The earlier submeshes' triangles are read before Clear, which discards them.
        List<int[]> submeshes = new List<int[]>();

        // Get all submeshes but last one
        for (int submeshIndex = 0; submeshIndex < wheelsMesh.subMeshCount - 1; submeshIndex++)
        {
            submeshes.Add(wheelsMesh.GetTriangles(submeshIndex));
        }

        // save last bounds
        Bounds bounds = wheelsMesh.bounds;

        // Clear and setup
        wheelsMesh.Clear(true);
        // The submesh count must be set before SetTriangles can reach the rim submesh index.
        wheelsMesh.subMeshCount = submeshes.Count + 1;

        // Set all verticies, normals, and uvs
        wheelsMesh.vertices = wheelsVertices;
        wheelsMesh.normals = normals;
        wheelsMesh.uv = uvs;

        if (colors32.Length > 0)
        {
            wheelsMesh.colors32 = colors32;
        }

        // Set submeshes
        for (int submeshIndex = 0; submeshIndex < submeshes.Count; submeshIndex++)
        {
            wheelsMesh.SetTriangles(submeshes[submeshIndex], submeshIndex);
        }

        // Set triangles to last submesh
        int [] rimsTriangles = carRimsMesh.triangles;

        for (int i = 0; i < rimsTriangles.Length; ++i)
        {
            // Shifts rim indices up past the tire vertices, the reverse of the shift in
            // ExtractStockRimsData.
            rimsTriangles[i] += wheelsVertexCount; 
        }

        wheelsMesh.SetTriangles(rimsTriangles, wheelsMesh.subMeshCount - 1);
        // Passing false keeps the mesh readable, so later calls can read its vertices and
        // triangles again.
        wheelsMesh.UploadMeshData(false);

        // Restores the bounds saved before the rebuild, so scaling the rims does not change the
        // mesh's culling bounds.
        wheelsMesh.bounds = bounds;
    }

    bool isStock;
    /// <summary>
    /// The mesh is destroyed in every case, but the material asset is unloaded only for non-stock
    /// data and only in play mode.
    /// </summary>
    public void CleanUp()
    {
        if (!isStock)
        {
            if (Application.isPlaying)
            {
                Resources.UnloadAsset(materialSettingsAsset);
            }
        }

        GameObject.DestroyImmediate(mesh);
    }
}
