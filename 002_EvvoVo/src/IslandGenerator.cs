/*
 * Builds a terrain mesh and gives it to this object's MeshFilter and MeshCollider. InitRandom
 * chooses the size, resolution and channel weights from the seed and the mode (town, myBase or
 * random), scales the segment counts by the difficulty slider, and then calls Init. Init first has
 * PrepareTexture write heights into the red channel of tmpTex, either as a waveform or as a
 * weighted mix of hmap's channels. It then samples tmpTex, or Perlin noise, at each jittered grid
 * vertex, flattens the border, smooths the interior and keeps only the triangles that rise above
 * sea level. The finished mesh gets normals and tangents and is then shared with the collider.
 */
using UnityEngine;

public class IslandGenerator : MonoBehaviour {

	public int segmentX = 10;	// number of segments along X
	public int segmentZ = 10;	// number of segments along Z
	public float sizeX = 10f;	// size along X
	public float sizeZ = 10f;	// size along Z
	/// <summary>
	/// Vertical multiplier applied to the red value sampled from tmpTex in Init.
	/// </summary>
	public float scale = 1f;
	public float scaleG = 1f;
	public float scaleB = 0f;
	public float scaleA = 0f;
	/// <summary>
	/// Weight of hmap's red channel in PrepareTexture, and also the multiplier on Perlin heights.
	/// </summary>
	public float scaleR = 1f;
	/// <summary>
	/// Largest random offset of each vertex, in grid units, applied to both its position and its
	/// height sample.
	/// </summary>
	public float displacement = .2f;
	public bool createTangent = false;
	/// <summary>
	/// Also squares the hmap colour in PrepareTexture, not only the Perlin height.
	/// </summary>
	public bool square = false;		// for perlin
	public bool myBase = false;
	public bool town = false;
	public float smooth = 0f;
	public bool perlin = false;		// use perlin or random
	public float perlinScale = 10f;
	public bool waves = false;
	public Texture2D tmpTex;
	public Texture2D hmap;
	public int seed = 9;
	public bool changeSeed = false;			// change seed on each reset
	public string saveName = "Island_1";
	
	Vector3[] vertices;
	Vector2[] uv;
	int[] triangles;
	int vertX;
	int vertZ;
	Mesh mesh;
	/// <summary>
	/// Set only in town mode; when true, Init samples the texture mirrored along X.
	/// </summary>
	bool flipX;

	void Start(){ }									// empty function to allow "enable/disable component" button

	public void SetSeed(int s){
		seed = s;
	}

	/// <summary>
	/// Maps x to G, y to B, z to A and w to scale.
	/// </summary>
	public void SetGBAS(Vector4 v){ scaleG = v.x; scaleB = v.y; scaleA = v.z; scale = v.w; }		// some presets

	public void SetHMap(Texture2D t){
		hmap = t;
	}
    
	public void InitRandom(){
		/* Reset everything to interesting randomness */
		if(changeSeed) seed++;
		// Seeding here makes every later Random.Range call reproducible for the same seed,
		// including the vertex jitter in Init.
		Random.InitState(seed);		// reset seed number, or it will always be the same
		if(town){
			sizeX = 2000f;
			sizeZ = 1500f;
			scale = 110f;
			segmentX = 48;
			segmentZ = 36;
			// seed%9 picks one of nine weight presets, for example seed 15 gives case 6 (G=-1,
			// B=1, A=0.7). A negative seed gives a negative remainder, no case matches, and the
			// weights keep their previous values.
			switch(seed%9){
				case 0: scaleG = 1; scaleB = 0; scaleA = 0; break;
				case 1: scaleG = 0; scaleB = 1; scaleA = 0; break;
				case 2: scaleG = 0; scaleB = 0; scaleA = 1; break;
				case 3: scaleG = 1; scaleB = 1; scaleA = 0; break;
				case 4: scaleG = 0; scaleB = 1; scaleA = 1; break;
				case 5: scaleG = 1; scaleB = 0; scaleA = 1; break;
				case 6: scaleG = -1; scaleB = 1; scaleA = .7f; break;
				case 7: scaleG = .7f; scaleB = -1; scaleA = 1; break;
				case 8: scaleG = 1; scaleB = .7f; scaleA = -1; break;
			}
			/* randomized params */
			scaleR = Random.Range(0.2f,0.4f);
			flipX = Random.Range(0,2) > 0;
			smooth = 0.5f;
		} else if(myBase){
			sizeX = 1300f;
			sizeZ = 1300f;
			scale = 90f;
			segmentX = 45;
			segmentZ = 45;
			// seed%5 selects the channels, for example No=3 sets G and B to 1 and No=4 sets B and
			// A to 1.
			int No = seed%5;
			scaleG = (No==0)||(No==3) ? 1 : 0;
			scaleB = (No==1)||(No==3)||(No==4) ? 1 : 0;
			scaleA = (No==2)||(No==4) ? 1 : 0;
			scaleR = 0.3f;
			smooth = 0.5f;
		}else{
			// The integer overload of Range excludes 2000, so sizeX is an integer between 800 and
			// 1999.
			sizeX = Random.Range(800,2000);		// island dimensions
			sizeZ = sizeX*Random.Range(0.8f,1.3f);
			scale = (sizeX+sizeZ)*Random.Range(0.03f,0.06f);
			segmentX = (int)(sizeX*0.07);			// every 7 to 14 meters
			segmentZ = (int)(sizeZ*0.07);
			scaleR = Random.Range(-1f,1f);		// proportion of each component to final height
			scaleG = Random.Range(-1f,1f);
			scaleB = Random.Range(-1f,1f);
			scaleA = Random.Range(-1f,1f);
			// When R, G and B are all positive, B and A are negated so the mix is not purely
			// additive.
			if( (scaleR>0) && (scaleG>0) && (scaleB>0) ){ scaleB *= -1; scaleA *= -1; }
			float sum = scaleA+scaleR+scaleG+scaleB;
			// A low total gets a stronger red weight, and a total above 2 is divided out so the
			// weights sum to 1, for example 2.5 becomes 1.
			if(sum<0.3){ scaleR = Random.Range(0.5f,1f); }
			else if(sum>2){ scaleR /= sum; scaleG /= sum; scaleB /= sum; scaleA /= sum; }
			// Mathf.Lerp clamps its t value, so heights shrink by up to 20% as difficulty goes
			// from 0 to 1.
			scale *= Mathf.Lerp(1,0.8f,MUI_data.GetFloat(eSlider.difficult)); 	// GUI
			smooth = 1f;
		}
		// Difficulty 0 halves the resolution and 1 keeps it; at 0.5, 48 segments become
		// (int)(48*0.75)=36.
		segmentX = (int)(segmentX * Mathf.Lerp(0.5f,1,MUI_data.GetFloat(eSlider.difficult)));
		segmentZ = (int)(segmentZ * Mathf.Lerp(0.5f,1,MUI_data.GetFloat(eSlider.difficult)));
		Init();
	}

	/// <summary>
	/// Every pixel of tmpTex is overwritten; Init reads only the red channel.
	/// </summary>
	void PrepareTexture(){
		// The texture's pixel dimensions. tmpTex must be set and readable.
		float texWidth = tmpTex.width;
		float texHeight = tmpTex.height;
		
		//use our own waveform texture
		if(waves){
			float invW = 1/texWidth;
			float invH = 1/texHeight;
			for(int i=0;i<texWidth;i++){
				for(int j=0;j<texHeight;j++){
					// Each of the three terms is a sine average in [-1,1], raised to the fourth
					// power into [0,1], and the terms are weighted 0.4, 0.3 and 0.2, so v peaks at
					// 0.9.
					float v = ( Mathf.Sin(Mathf.PI*4f*i*invW)
							  + Mathf.Sin(Mathf.PI*1f*j*invH)
							  ) / 2;
					v*=v; v*=v;			// step, not linear
					float v2 = ( Mathf.Sin(Mathf.PI*6f*i*invW + .5f)
							  + Mathf.Sin(Mathf.PI*2f*j*invH)
							  ) / 2;
					v2*=v2; v2*=v2;		// step, not linear
					float v3 = ( Mathf.Sin(Mathf.PI*8f*i*invW)
							  + Mathf.Sin(Mathf.PI*3f*j*invH)
							  ) / 2;
					v3*=v3; v3*=v3;		// step, not linear
					v = v * 0.4f + v2 * 0.3f + v3*0.2f;
					tmpTex.SetPixel(i, j, new Color(v,0,0,0));
				}
			}
			tmpTex.Apply();
		} else {
			for(int i=0;i<texWidth;i++){
				for(int j=0;j<texHeight;j++){
					// Sampling with normalized coordinates lets hmap have a different resolution
					// from tmpTex.
					Color col = hmap.GetPixelBilinear(i/texWidth, j/texHeight);
					if(square) col *= col;
					// Weights may be negative, so v can fall below zero.
					float v = col.r*scaleR + col.g*scaleG + col.b*scaleB + col.a*scaleA;
					tmpTex.SetPixel(i, j, new Color(v,0,0,0));
				}
			}
			tmpTex.Apply();
		}
	}

	public void Init(){	// create a sheet of triangles using plane's vertices, uvs and triangles to join
		PrepareTexture();

		// There is one more vertex than segments per axis, so 10x10 segments give 121 vertices and
		// at most 600 triangle indices.
		vertX = segmentX+1;
		vertZ = segmentZ+1;
		vertices = new Vector3[vertX*vertZ];
		uv = new Vector2[vertX*vertZ];
		triangles = new int[segmentX*segmentZ*6];

		float stepX = sizeX/segmentX;
		float stepZ = sizeZ/segmentZ;
		float startX = -sizeX/2;
		float startZ = -sizeZ/2;

		// Vertex index is i+j*vertX, so X varies fastest.
		for(int i=0; i<vertX; i++){	// i in d[0], j in d[1]
			float foldX = 0;
			for(int j=0; j<vertZ; j++){
				float ix=i, iz=j;
				float height = 0;
				float foldZ = 0;
				float iix=i, iiz=j;
				iix = ix + Random.Range(-displacement,displacement);
				iiz = iz + Random.Range(-displacement,displacement);
				if(perlin){
					height = Mathf.PerlinNoise(iix*perlinScale/segmentX, iiz*perlinScale/segmentZ) * scaleR;
					if(square) height *= height;
				} else if(tmpTex){
					// Grid coordinate divided by segment count maps the grid onto UV 0 to 1.
					Color col = tmpTex.GetPixelBilinear(iix*1f/segmentX, iiz*1f/segmentZ);
					if(flipX){
						col = tmpTex.GetPixelBilinear((segmentX-iix)*1f/segmentX, iiz*1f/segmentZ);
					}
					height = col.r * scale;
				}
				// border folding
				if(waves){
					height += 1f;
				}else if( i<1 || i>vertX-2 || j<1 || j>vertZ-2 ){
					height = 0;
				}
				vertices[i+j*vertX] = new Vector3(startX+iix*stepX+foldX, height, startZ+iiz*stepZ+foldZ);
				uv[i+j*vertX] = new Vector2(foldX/sizeX + iix/segmentX, foldZ/sizeZ + iiz/segmentZ);		// keep uv proportional
			}
		}

		// smooth
		if(smooth>0){
			// Smoothing works in place, so neighbours at i-1 and j-1 have already been smoothed.
			// With smooth 0.5 the centre weight is 0.5 and each neighbour gets 0.125; border
			// vertices are skipped.
			float centreWeight = 1f-smooth;
			float neighbourWeight = smooth/4;
			for(int i=1; i<segmentX; i++){
				for(int j=1; j<segmentZ; j++){
					vertices[i+j*vertX].y = vertices[i+j*vertX].y * centreWeight + neighbourWeight *
						( vertices[i+1+j*vertX].y +
						  vertices[i-1+j*vertX].y +
						  vertices[i+(j+1)*vertX].y +
						  vertices[i+(j-1)*vertX].y );
				}
			}
		}

		// create triangles using 1 quad for each 2 triangles
		// seen is counterclock wise
		int k = 0;
		// A triangle is kept when any of its vertices is above 0.1.
		float delTri = 0.1f; // triangle sea level
		for(int i=0; i<segmentX; i++){
			for(int j=0; j<segmentZ; j++){
				int v00 = i+j*vertX;
				int v10 = v00+1;
				int v01 = v00+vertX;
				int v11 = v00+vertX+1;
				bool changeTri = false;
				// try to avoid the edge
				if( Mathf.Abs(vertices[v00].y-vertices[v11].y)>Mathf.Abs(vertices[v10].y-vertices[v01].y) ) changeTri = true;
				if(changeTri){
					// add tri if one of the vertices is higher than the water level
					if( vertices[v00].y>delTri || vertices[v10].y>delTri || vertices[v01].y>delTri ){
						triangles[k] = v00; triangles[k+1] = v01; triangles[k+2] = v10; k+=3;
					}
					if( vertices[v10].y>delTri || vertices[v01].y>delTri || vertices[v11].y>delTri ){
						triangles[k] = v01; triangles[k+1] = v11; triangles[k+2] = v10; k+=3;
					}
				} else {
					if( vertices[v00].y>delTri || vertices[v01].y>delTri || vertices[v11].y>delTri ){
						triangles[k] = v00; triangles[k+1] = v01; triangles[k+2] = v11; k+=3;
					}
					if( vertices[v00].y>delTri || vertices[v10].y>delTri || vertices[v11].y>delTri ){
						triangles[k] = v00; triangles[k+1] = v11; triangles[k+2] = v10; k+=3;
					}
				}
			}
		}
		// adapt the number of triangles used for meshbuilder
		int[] allTriangles = triangles;
		// The index array is trimmed to the k indices actually written.
		triangles = new int[k];
		for(int i=0; i<k; i++) triangles[i] = allTriangles[i];
		UpdateMesh();
		UpdateMeshCollider();
	}

	public void UpdateMesh(){
		MeshFilter mf = GetComponent<MeshFilter>();

		if (mf == null){
			Debug.LogError("MeshFilter not found!");
			return;
		}

		// Destroying the previous generated mesh keeps repeated Init calls from piling up Mesh
		// objects.
		if (mesh) Destroy(mesh);
		mf.mesh = new Mesh();
		mesh = mf.sharedMesh;

		mesh.Clear();

		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;

		// Normals must exist before CreateTangent, which reads them.
		mesh.RecalculateNormals();
		CreateTangent(mesh);
		mesh.RecalculateBounds();
	}

	void UpdateMeshCollider(){
		MeshCollider mc = GetComponent<MeshCollider>();

		if (mc == null){
			Debug.LogError("MeshCollider not found!");
			return;
		}

		// The collider shares the mesh made by UpdateMesh, which Init calls first.
		mc.sharedMesh = mesh;
	}
	
	// compute a mesh tangent field for normal mapping
	private void CreateTangent(Mesh theMesh)
	{
		// Tangents come from each triangle's UV gradients, summed per vertex and orthonormalized
		// against the normal.
		int vtxCount = theMesh.vertexCount;
		Vector3[] vertices = theMesh.vertices;
		Vector3[] normals = theMesh.normals;
		Vector2[] texcoords = theMesh.uv;
		int[] triangles = theMesh.triangles;
		int triangleCount = triangles.Length / 3;
		
		Vector4[] tangents = new Vector4[vtxCount];
		Vector3[] tan1Accu = new Vector3[vtxCount];
		Vector3[] tan2Accu = new Vector3[vtxCount];
		int i = 0;
		
		for (int t = 0; t <= triangleCount - 1; t++)
		{
			int i1 = triangles[i];
			int i2 = triangles[i + 1];
			int i3 = triangles[i + 2];
			
			Vector3 v1 = vertices[i1];
			Vector3 v2 = vertices[i2];
			Vector3 v3 = vertices[i3];
			
			Vector2 w1 = texcoords[i1];
			Vector2 w2 = texcoords[i2];
			Vector2 w3 = texcoords[i3];
			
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
			
			// r is the inverse of the triangle's UV-space determinant.
			float r = 1.0f / (s1 * t2 - s2 * t1);
			Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
			Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);
			
			tan1Accu[i1] += sdir;
			tan1Accu[i2] += sdir;
			tan1Accu[i3] += sdir;
			tan2Accu[i1] += tdir;
			tan2Accu[i2] += tdir;
			tan2Accu[i3] += tdir;
			
			i += 3;
		}
		
		for (int vtx = 0; vtx <= vtxCount - 1; vtx++)
		{
			Vector3 n = normals[vtx];
			Vector3 t = tan1Accu[vtx];
			
			// Removes the normal's component from the summed tangent.
			Vector3.OrthoNormalize(ref n, ref t);
			tangents[vtx].x = t.x;
			tangents[vtx].y = t.y;
			tangents[vtx].z = t.z;
			
			// w records handedness: -1 when the summed bitangent opposes the cross product of the
			// normal and the tangent.
			tangents[vtx].w = (Vector3.Dot(Vector3.Cross(n, t), tan2Accu[vtx]) < 0.0f) ? -1 : 1;
		}
		
		theMesh.tangents = tangents;
	}

	/// <summary>
	/// Casts from the main camera through the mouse position, up to 100 units.
	/// </summary>
	void CastRay(float changeH, bool change){
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if( Physics.Raycast(ray, out hit, 100) ){
			hit.point -= transform.position;
		}
	}
}
