/*
 * Draws a marker mesh from a TimedSpline of recent positions. Each frame, UpdateMesh compares the
 * curve's x at time 0 with its x at half of recordTime. If they differ by more than width, it
 * builds a strip along the curve; otherwise it builds a single square. AddPoint feeds the curve
 * and damps vertical movement.
 */
using UnityEngine;

public class PlayerMarker : MonoBehaviour {
  public TimedSpline xyCurve;
  public float recordTime = 5;
  private float step = 0.25f;
  public float width = 0.002f;

  Vector3[] vertexesSimple = new Vector3[4];
  int[] trianglesSimple = new int[6]{
          0, 1, 3,
          0, 3, 2
      };

  Vector2[] textureCoordinatesSimple = new Vector2[4]{
          new Vector2(1, 1),    new Vector2(1, 0),
          new Vector2(0.5f, 1), new Vector2(0.5f, 0)
      };

  void Start() {
    var mesh = new Mesh();
    GetComponent<MeshFilter>().mesh = mesh;
    if(xyCurve == null)
      xyCurve = new TimedSpline(recordTime, 0.002f);
    GetComponent<Renderer>().sharedMaterial.renderQueue = 4001;
    
  }


  void SimpleMesh() {
    float halfWidth = width * 0.5f;
    var vertices = vertexesSimple;

    var point = xyCurve.Evaluate(0);
    // A square with sides equal to width, centred on the curve point at time 0 and textured from
    // the u range 0.5 to 1.
    vertices[0] = point + (Vector3.right + Vector3.up) * halfWidth;
    vertices[1] = point + (Vector3.right + Vector3.down) * halfWidth;
    vertices[2] = point + (Vector3.left + Vector3.up) * halfWidth;
    vertices[3] = point + (Vector3.left + Vector3.down) * halfWidth;

    var triangles = trianglesSimple;

    var textureCoordinates = textureCoordinatesSimple;

    Mesh mesh = GetComponent<MeshFilter>().mesh;
    mesh.Clear();
    mesh.vertices = vertices;
    mesh.uv = textureCoordinates;
    mesh.triangles = triangles;
  }

  Vector3[] verticesTrail;
  Vector2[] textureCoordinatesTrail;
  int[] trianglesTrail;
  int vertexNumTrail = -1;

  /// <summary>
  /// Buffers are reallocated only when size grows. The triangle array gets 6 indices per pair of
  /// neighbouring samples, so 40 vertices give 19 * 6 = 114 indices.
  /// </summary>
  void GetBuffers(ref Vector3[] verticies, ref Vector2[] tectureCords, ref int[] triangles, ref int vertexNum, int size)
  {
    if(vertexNum < size)
    {
      vertexNum = size;
      verticies = new Vector3[vertexNum];
      tectureCords = new Vector2[vertexNum];
      var halfVert = vertexNum / 2;
      triangles = new int[(halfVert - 1) * 2 * 3];
    }
  }

  void MeshWithTail() {
    // With the defaults of recordTime 5 and step 0.25, this gives 20 samples and 40 vertices.
    int sampleCount = Mathf.RoundToInt(recordTime / step);
    int vertNum = sampleCount * 2;

    GetBuffers(ref verticesTrail, ref textureCoordinatesTrail, ref trianglesTrail, ref vertexNumTrail, vertNum);

    var vertices = verticesTrail;
    var triangles = trianglesTrail;
    var textureCoordinates = textureCoordinatesTrail;

    int v = 0, t = 0, c = 0;
    float halfWidth = width * 0.5f;
    for (int i = 0; i < sampleCount; i++) {
      Vector3 point = xyCurve.Evaluate(i * step);
            
      vertices[v++] = point + Vector3.up * halfWidth;
      vertices[v++] = point + Vector3.down * halfWidth;

      if(i < sampleCount - 1) {
        // After sample i, v is 2i + 2. So v - 2 and v - 1 are this sample's top and bottom
        // vertices, and v and v + 1 are the next sample's, which the next iteration fills in. The
        // last sample adds no triangles.
        triangles[t++] = v - 1;
        triangles[t++] = v + 1;
        triangles[t++] = v - 2;
                
        triangles[t++] = v;
        triangles[t++] = v - 2;
        triangles[t++] = v + 1;
      }

      // u falls from 1 at the first sample to 1/sampleCount at the last, which is 0.05 with 20
      // samples.
      float alpha = 1 - (float)i /  sampleCount;
      textureCoordinates[c++] = new Vector2(alpha, 1);
      textureCoordinates[c++] = new Vector2(alpha, 0);

    }

    Mesh mesh = GetComponent<MeshFilter>().mesh;
    mesh.vertices = vertices;
    mesh.triangles = triangles;
    mesh.uv = textureCoordinates;
  }

  void UpdateMesh() {
    float lastX = xyCurve.Evaluate(0).x;
    float halfX = xyCurve.Evaluate(recordTime / 2).x;

    if(lastX - halfX > width)
      MeshWithTail();
    else
      SimpleMesh();
  }

  public void AddPoint(Vector3 point, float period) {
    if(xyCurve.pointsNum > 0) {
      const float vertAccel = 0.5f;
      var last = xyCurve.lastPoint;
      // Only the step from the last point is scaled, by period * 0.5: a last y of 0, a new y of 1
      // and a period of 0.02 give y = 0.01.
      point.y = last.y + period * vertAccel * (point.y - last.y);
    }
    xyCurve.AddPoint(point, period);
  }

  void Update() {
    // Time.deltaTime is zero when timeScale is 0, so while time is stopped the marker is hidden
    // and its mesh is not rebuilt.
    bool isZeroTime = Time.deltaTime < Mathf.Epsilon;
    GetComponent<Renderer>().enabled = !isZeroTime;
    if (isZeroTime)
      return;
    UpdateMesh();
  }
}
