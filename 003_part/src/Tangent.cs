/// <summary>
/// Computes per-vertex tangents for a mesh from its positions, normals, first UV set and triangles,
/// then writes them back to the mesh. For each triangle it works out the directions in which U and
/// V increase and adds them onto the triangle's three vertices. Each vertex's summed U direction is
/// then made perpendicular to its normal. Start runs this on the object's own mesh only when
/// generateOnStart is set.
/// </summary>
[System.Serializable]
public class Tangent : UnityEngine.MonoBehaviour
{
    public bool generateOnStart;
    public Tangent()
    {
    }

    public virtual void Start()
    {
        if (generateOnStart) CreateTangent(((UnityEngine.MeshFilter)this.GetComponent(typeof(UnityEngine.MeshFilter))).mesh);
    }

    public virtual void CreateTangent(UnityEngine.Mesh theMesh)
    {
        int vertexCount = theMesh.vertexCount;
        UnityEngine.Vector3[] vertices = theMesh.vertices;
        UnityEngine.Vector3[] normals = theMesh.normals;
        UnityEngine.Vector2[] uvs = theMesh.uv;
        int[] triangles = theMesh.triangles;
        int triangleCount = triangles.Length / 3;
        UnityEngine.Vector4[] tangents = new UnityEngine.Vector4[vertexCount];
        UnityEngine.Vector3[] tan1 = new UnityEngine.Vector3[vertexCount];
        UnityEngine.Vector3[] tan2 = new UnityEngine.Vector3[vertexCount];
        int tri = 0;
        int i = 0;
        for (; (i <= (triangleCount - 1)); i++)
        {
            int i1 = triangles[tri];
            int i2 = triangles[tri + 1];
            int i3 = triangles[tri + 2];
            UnityEngine.Vector3 v1 = vertices[i1];
            UnityEngine.Vector3 v2 = vertices[i2];
            UnityEngine.Vector3 v3 = vertices[i3];
            UnityEngine.Vector2 w1 = uvs[i1];
            UnityEngine.Vector2 w2 = uvs[i2];
            UnityEngine.Vector2 w3 = uvs[i3];
            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;
            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;
            // r is the inverse of the UV-space determinant, so scaling the position edges by it
            // gives the object-space directions of increasing U and V. For example, s1=1, t1=0,
            // s2=0, t2=1 gives r=1, so sdir equals the first edge.
            float r = 1.0F / (s1 * t2 - s2 * t1);
            UnityEngine.Vector3 sdir = new UnityEngine.Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
            UnityEngine.Vector3 tdir = new UnityEngine.Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);
            // Every triangle that touches a vertex adds to its sums, so a shared vertex ends up
            // with the combined direction of all its faces.
            tan1[i1] = tan1[i1] + sdir;
            tan1[i2] = tan1[i2] + sdir;
            tan1[i3] = tan1[i3] + sdir;
            tan2[i1] = tan2[i1] + tdir;
            tan2[i2] = tan2[i2] + tdir;
            tan2[i3] = tan2[i3] + tdir;
            tri += 3;
        }
        i = 0;
        for (; (i <= (vertexCount - 1)); i++)
        {
            UnityEngine.Vector3 n = normals[i];
            UnityEngine.Vector3 t = tan1[i];
            // Normalises n, then removes the part of t that lies along n and normalises what is
            // left.
            UnityEngine.Vector3.OrthoNormalize(ref n, ref t);
            tangents[i].x = t.x;
            tangents[i].y = t.y;
            tangents[i].z = t.z;
            // w is +1 when normal × tangent points the same way as the accumulated V direction,
            // otherwise -1. This records the UV handedness, which lets a shader rebuild the
            // bitangent as cross(n, t) * w.
            int w = UnityEngine.Vector3.Dot(UnityEngine.Vector3.Cross(n, t), tan2[i]) >= 0.0F ? 1 : -1;
            tangents[i].w = w;
        }
        theMesh.tangents = tangents;
    }
}
