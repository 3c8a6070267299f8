/*
 * Rebuilds a ribbon mesh every frame and whenever the object is selected in the scene view. The
 * mesh is a 7-unit strip of alternating lower and upper vertices, lifted by a sine arch scaled by
 * mul and colored across the hue range. The serialized lists are cleared, refilled and uploaded to
 * one dynamic mesh that is created on first use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Hundred.Visual {
    [RequireComponent( typeof( MeshRenderer ), typeof( MeshFilter ) )]
    public class LinerVisual : MonoBehaviour {
        [SerializeField]
        private Vector3 from;

        [SerializeField]
        private Vector3 to;

        private MeshRenderer meshRenderer;
        private MeshFilter meshFilter;
        private Mesh mesh;

        /// <summary>
        /// delay is added to every u coordinate, which slides the texture along the strip.
        /// </summary>
        [SerializeField]
        [Range( 0, 10 )]
        private float delay;

        [SerializeField]
        private List<Vector3> vertices = new List<Vector3>();

        [SerializeField]
        private List<int> triangles = new List<int>();

        [SerializeField]
        private List<Color32> colors = new List<Color32>();

        [SerializeField]
        private List<Vector2> uvs = new List<Vector2>();

        /// <summary>
        /// mul sets the height of the sine arch over the strip.
        /// </summary>
        [SerializeField]
        private float mul = 2f;

        private void Start() {
            meshRenderer = GetComponent<MeshRenderer>();
            meshFilter = GetComponent<MeshFilter>();
            DrawMesh();
        }

        private void DrawMesh() {
            // Gizmo drawing can reach this method before Start, so the components and the mesh are
            // fetched here on first use.
            if ( mesh == null ) {
                meshRenderer = GetComponent<MeshRenderer>();
                meshFilter = GetComponent<MeshFilter>();
                mesh = new Mesh();
                mesh.MarkDynamic();
                meshFilter.mesh = mesh;
            }
            vertices.Clear();
            uvs.Clear();
            colors.Clear();
            triangles.Clear();

            float width = 7f;
            float x = -width * 0.5f;
            float y = -1;
            float size = 1;
            float add = 8;
            vertices.Add( new Vector3( x, y, 0 ) );
            vertices.Add( new Vector3( x, y + size, 0 ) );

            // parts is 40, so partWidth is 7/40 = 0.175, and the loop adds vertices 2 through 39.
            float parts = 5f * add;
            float partWidth = width / parts;
            float angle = 0;
            uvs.Add( new Vector2( delay + 0 * partWidth + Mathf.Cos(angle) , 0f));
            uvs.Add( new Vector2( delay + 0 * partWidth + Mathf.Cos( angle ), 1f ) );
            colors.Add( Color.red );
            colors.Add( Color.red );

            int offset = 0;
            for ( int i = 2, c = (int) parts; i < c; i++ ) {
                angle = Mathf.PI * ( (float)i / c );
                // Even i sit at y -1 and odd i one unit higher, plus sin(angle)*mul. At i 20 the
                // angle is pi/2, so with mul 2 that vertex rises by 2.
                vertices.Add( new Vector3( x + i * partWidth, y + size * ( i % 2 ) + Mathf.Sin(angle)*mul, 0 ) );
                uvs.Add( new Vector2( delay + i * partWidth + Mathf.Cos( angle ), (float) ( i % 2 ) ) );
                colors.Add( Color.HSVToRGB( i / parts, 1f, 1f ) );
                // Each new vertex closes a triangle with the two before it. Alternating the
                // winding keeps every triangle of the zigzag facing the same way.
                if ( i % 2 == 0 ) {
                    triangles.Add( offset + i - 2 );
                    triangles.Add( offset + i - 1 );
                    triangles.Add( offset + i );
                } else {
                    triangles.Add( offset + i );
                    triangles.Add( offset + i - 1 );
                    triangles.Add( offset + i - 2 );
                }
            }

            // vertices.Count is 40 here, so this end vertex goes to the bottom. The next one, with
            // Count 41, goes to the top, and both sit at x 3.5 with no arch.
            vertices.Add( new Vector3( (x + width) , (y + size * ( vertices.Count%2 )), 0 ) );
            vertices.Add( new Vector3( ( x + width ), ( y + size * ( vertices.Count % 2 ) ), 0 ) );
            uvs.Add( new Vector2( delay + parts * partWidth-1, 0f ) );
            uvs.Add( new Vector2( delay + parts * partWidth-1, 1f ) );
            colors.Add( Color.HSVToRGB( 1f, 1f, 1f ) );
            colors.Add( Color.HSVToRGB( 1f, 1f, 1f ) );
            // The closing pair of triangles joins the last two loop vertices, 38 and 39, to the
            // end vertices 40 and 41.
            offset = vertices.Count;
            triangles.Add( offset - 4 );
            triangles.Add( offset - 3);
            triangles.Add( offset - 2 );
            triangles.Add( offset - 1);
            triangles.Add( offset - 2 );
            triangles.Add( offset - 3 );

            mesh.SetVertices( vertices );
            mesh.SetTriangles( triangles, 0 );
            mesh.SetColors( colors );
            mesh.SetUVs( 0, uvs );
            // Passing false keeps the CPU copy readable, so the next rebuild can refill the same
            // mesh.
            mesh.UploadMeshData( false );
        }

        private void Update() {
            DrawMesh();
        }

        private void OnDrawGizmosSelected() {
            Update();
        }
    }
}
