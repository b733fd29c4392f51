/*
 * Queues outlined squares and draws them once in immediate-mode GL after the camera renders. Draw,
 * DrawCross and DrawLight add a Square to the queue. OnPostRender, which Unity calls only on
 * scripts attached to a camera, sets up the shared line material, emits every queued square as
 * line pairs, then empties the queue, so callers must queue their squares again before every
 * render.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GLDrawer : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; Unity's null check in CreateLineMaterial rebuilds it if it was
    /// destroyed.
    /// </summary>
    public static UnityEngine.Material lineMaterial;

    /// <summary>
    /// Corners are fixed in the constructor, so changing Position or Size later does not move the
    /// outline; only Color and Cross are read at draw time.
    /// </summary>
    public class Square
    {
        public UnityEngine.Vector3 Position;
        public float Size;
        public UnityEngine.Color Color;

        public UnityEngine.Vector3 LL;
        public UnityEngine.Vector3 LR;
        public UnityEngine.Vector3 TL;
        public UnityEngine.Vector3 TR;

        public bool Cross;

        public Square(UnityEngine.Vector3 pos, float size, UnityEngine.Color c)
        {
            this.Position = pos;
            this.Size = size;
            this.Color = c;
            // Corners lie in the XY plane at the centre's z: centre (10, 20, 5) with size 4 gives
            // LL (8, 18, 5) and TR (12, 22, 5).
            var halfSize = size / 2;
            LL = new UnityEngine.Vector3(pos.x - halfSize, pos.y - halfSize, pos.z);
            LR = new UnityEngine.Vector3(pos.x + halfSize, pos.y - halfSize, pos.z);
            TL = new UnityEngine.Vector3(pos.x - halfSize, pos.y + halfSize, pos.z);
            TR = new UnityEngine.Vector3(pos.x + halfSize, pos.y + halfSize, pos.z);
        }
    }

    private List<Square> _squares = new List<Square>();

    static void CreateLineMaterial()
    {
        if (!lineMaterial)
        {
            // Inline shader source: alpha blending, no depth writes or culling, and vertex colours
            // bound so that GL.Color takes effect.
            lineMaterial = new UnityEngine.Material("Shader \"Lines/Colored Blended\" {" + "SubShader { Pass { " + "    Blend SrcAlpha OneMinusSrcAlpha " + "    ZWrite Off Cull Off Fog { Mode Off } " + "    BindChannels {" + "      Bind \"vertex\", vertex Bind \"color\", color }" + "} } }");
            // HideAndDontSave keeps the material and its shader out of the hierarchy and out of
            // saved scenes.
            lineMaterial.hideFlags = UnityEngine.HideFlags.HideAndDontSave;
            lineMaterial.shader.hideFlags = UnityEngine.HideFlags.HideAndDontSave;
        }
    }

    public Square Draw(UnityEngine.Vector3 pos, float size, UnityEngine.Color c)
    {
        var square = new Square(pos, size, c);
        _squares.Add(square);
        return square;
    }

    public void DrawCross(UnityEngine.Vector3 pos, float size, UnityEngine.Color c)
    {
        var s = Draw(pos, size, c);
        s.Cross = true;
    }

    public void DrawLight(UnityEngine.Vector3 pos, float size, UnityEngine.Color c)
    {
        var s = Draw(pos, size, c);
        // Halves only alpha, e.g. 1 becomes 0.5, which the SrcAlpha blend turns into a fainter
        // outline.
        s.Color = new UnityEngine.Color(s.Color.r, s.Color.g, s.Color.b, s.Color.a / 2);
    }

    private void Vertex3(UnityEngine.Vector3 v)
    {
        UnityEngine.GL.Vertex3(v.x, v.y, v.z);
    }

    void OnPostRender()
    {
        // No matrix is loaded between push and pop, so the corners are used under whatever
        // matrices are already current.
        UnityEngine.GL.PushMatrix();
        // Apply the line material
        CreateLineMaterial();
        lineMaterial.SetPass(0);

        // Draw lines
        UnityEngine.GL.Begin(UnityEngine.GL.LINES);
        foreach (var v in _squares)
        {
            // GL.LINES consumes vertices in pairs, so each edge sends both of its ends: eight
            // vertices per square.
            UnityEngine.GL.Color(v.Color);

            Vertex3(v.LL);
            Vertex3(v.LR);

            Vertex3(v.LR);
            Vertex3(v.TR);

            Vertex3(v.TR);
            Vertex3(v.TL);

            Vertex3(v.TL);
            Vertex3(v.LL);

            // The diagonals LL to TR and TL to LR add four more vertices.
            if (v.Cross)
            {
                Vertex3(v.LL);
                Vertex3(v.TR);
                Vertex3(v.TL);
                Vertex3(v.LR);
            }
        }
        UnityEngine.GL.End();

        UnityEngine.GL.PopMatrix();

        _squares.Clear();
    }

    /// <summary>
    /// Draws the six faces of a cube spanning -1 to 1 on each axis twice, first darker and more
    /// opaque, then lighter and more transparent; it sets no material pass or matrix of its own.
    /// </summary>
    private void drawCubeModel()
    {
        Single[] mat_ambient_water = { 0.25f, 0.25f, 0.25f, 1.0f };
        Single[] mat_diffuse_water = { 0.1f, 0.1f, 0.1f, 1.0f };
        Single[] mat_position_water = { 0.0f, 0.0f, 2.0f, 1.0f };

        // Cube
        UnityEngine.GL.Color(new UnityEngine.Color(0.2f, 0.35f, 0.3f, 0.75f));
        // Mode 7 matches GL.QUADS; each group of four vertices forms one face.
        UnityEngine.GL.Begin(7); //GL_QUADS
        UnityEngine.GL.Vertex3(-1, -1, 1);
        UnityEngine.GL.Vertex3(1, -1, 1);
        UnityEngine.GL.Vertex3(1, 1, 1);
        UnityEngine.GL.Vertex3(-1, 1, 1);

        UnityEngine.GL.Vertex3(-1, -1, -1);
        UnityEngine.GL.Vertex3(-1, 1, -1);
        UnityEngine.GL.Vertex3(1, 1, -1);
        UnityEngine.GL.Vertex3(1, -1, -1);

        UnityEngine.GL.Vertex3(-1, 1, -1);
        UnityEngine.GL.Vertex3(-1, 1, 1);
        UnityEngine.GL.Vertex3(1, 1, 1);
        UnityEngine.GL.Vertex3(1, 1, -1);

        UnityEngine.GL.Vertex3(-1, -1, -1);
        UnityEngine.GL.Vertex3(1, -1, -1);
        UnityEngine.GL.Vertex3(1, -1, 1);
        UnityEngine.GL.Vertex3(-1, -1, 1);

        UnityEngine.GL.Vertex3(1, -1, -1);
        UnityEngine.GL.Vertex3(1, 1, -1);
        UnityEngine.GL.Vertex3(1, 1, 1);
        UnityEngine.GL.Vertex3(1, -1, 1);

        UnityEngine.GL.Vertex3(-1, -1, -1);
        UnityEngine.GL.Vertex3(-1, -1, 1);
        UnityEngine.GL.Vertex3(-1, 1, 1);
        UnityEngine.GL.Vertex3(-1, 1, -1);
        UnityEngine.GL.End();

        UnityEngine.GL.Color(new UnityEngine.Color(0.2f, 0.65f, 0.3f, 0.35f));
        UnityEngine.GL.Begin(7); //GL_QUADS
        UnityEngine.GL.Vertex3(-1, -1, 1);
        UnityEngine.GL.Vertex3(1, -1, 1);
        UnityEngine.GL.Vertex3(1, 1, 1);
        UnityEngine.GL.Vertex3(-1, 1, 1);

        UnityEngine.GL.Vertex3(-1, -1, -1);
        UnityEngine.GL.Vertex3(-1, 1, -1);
        UnityEngine.GL.Vertex3(1, 1, -1);
        UnityEngine.GL.Vertex3(1, -1, -1);

        UnityEngine.GL.Vertex3(-1, 1, -1);
        UnityEngine.GL.Vertex3(-1, 1, 1);
        UnityEngine.GL.Vertex3(1, 1, 1);
        UnityEngine.GL.Vertex3(1, 1, -1);

        UnityEngine.GL.Vertex3(-1, -1, -1);
        UnityEngine.GL.Vertex3(1, -1, -1);
        UnityEngine.GL.Vertex3(1, -1, 1);
        UnityEngine.GL.Vertex3(-1, -1, 1);

        UnityEngine.GL.Vertex3(1, -1, -1);
        UnityEngine.GL.Vertex3(1, 1, -1);
        UnityEngine.GL.Vertex3(1, 1, 1);
        UnityEngine.GL.Vertex3(1, -1, 1);

        UnityEngine.GL.Vertex3(-1, -1, -1);
        UnityEngine.GL.Vertex3(-1, -1, 1);
        UnityEngine.GL.Vertex3(-1, 1, 1);
        UnityEngine.GL.Vertex3(-1, 1, -1);
        UnityEngine.GL.End();
    }
}
