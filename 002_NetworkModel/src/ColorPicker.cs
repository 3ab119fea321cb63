/*
 * Each frame, recolours every vertex of the filter's mesh from red to green by its local height.
 */
using UnityEngine;

public class ColorPicker : MonoBehaviour
{
    public MeshFilter meshFilter;

    void Start()
    {
    }

    void Update()
    {
        Mesh mesh           = meshFilter.mesh;
        Vector3[] vertices  = mesh.vertices;
        Color[] colors      = new Color[vertices.Length];
        
        for (int i = 0; i < vertices.Length; ++i)
        {
            // Color.Lerp clamps the factor, so vertices at y 0 or below are pure red and those at
            // y 1 or above are pure green.
            colors[i] = Color.Lerp(Color.red, Color.green, vertices[i].y);
        }
        mesh.colors = colors;
        mesh.RecalculateNormals();
    }
}
