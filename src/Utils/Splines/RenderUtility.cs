/*
 * Draws sampled curve and road data as immediate-mode GL lines and triangles, meant to run inside
 * OnDrawGizmos. Before every draw it sets a vertex-coloured, alpha-blended material that is
 * created once and then reused. The curve draw colours each segment by sampled speed and also adds
 * a Gizmos line along each stored tangent.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Utils.Splines
{
    public class RenderUtility
	{
		public static Texture2D _testTexture;
		private static Material _lineMaterial;

		public RenderUtility() {}

		public static void RenderSpline (ISpline spline, Color color)
		{
			if (spline == null) 
			{
				return;
			}
			RenderCurve (spline.Cache, color);
		}
		
		/// <summary>
		/// Segment i runs from point i to point i + 1, so n points draw n - 1 lines, and an empty
		/// or one-point list draws nothing. The red channel is the start point's speed divided by
		/// 200, so a speed of 100 gives 0.5.
		/// </summary>
		public static void RenderCurve(List<SplinePointData> curve, Color color)
		{
			if(curve == null)
			{
				return;
			}
			CreateLineMaterial ();
			// set the current material
			_lineMaterial.SetPass( 0 );
			
			GL.Begin( GL.LINES );
			GL.Color( color );

            Gizmos.color = Color.yellow;

            for (int i = 0; i < curve.Count - 1; i++)
            {
                float lerpVel = curve[i].velocity/200;
                Color lerpedColor = new Color(lerpVel, 0, 0, 1);
                GL.Color(lerpedColor);

                // Stored tangents are unnormalized finite differences, so these yellow lines are
                // short.
                Gizmos.DrawLine(curve[i].position, curve[i].position + curve[i].tangent);

                GL.Vertex( curve[i].position );
                GL.Vertex( curve[i+1].position );
            }
			GL.End();
		}

		public static void RenderSplineRoad(SplineRoad road, Color color)
		{
			if(road == null)
			{
				return;
			}
			CreateLineMaterial ();
			// set the current material
			_lineMaterial.SetPass( 0 );
			
			// Cache points alternate between the left and right edges, so each new vertex closes a
			// triangle with the previous two and the strip fills the road.
			GL.Begin( GL.TRIANGLE_STRIP );
			GL.Color( color );

            for (int i = 0; i < road.Cache.Count; i++)
            {
                GL.Vertex3(road.Cache[i].x, road.Cache[i].y, road.Cache[i].z);
            }
			GL.End();

            GL.Begin(GL.LINES);
            GL.Color(Color.red);

            for (int i = 0; i < road.Cache.Count - 4; i++)
            {
                GL.Vertex(road.Cache[i]);
            }
            GL.End();
		}

		private static void CreateLineMaterial() 
		{
			// The Unity null check also recreates the material if it has been destroyed.
			if (!_lineMaterial) 
			{
				_lineMaterial = new Material("Shader \"Lines/Colored Blended\" {SubShader { Pass {  Blend SrcAlpha OneMinusSrcAlpha  ZWrite Off ZTest Always Cull Off Fog { Mode Off }  BindChannels { Bind \"vertex\", vertex Bind \"color\", color }} } }");

				// HideAndDontSave keeps the material out of the hierarchy and out of saved scenes,
				// and stops it from being unloaded.
				_lineMaterial.hideFlags = HideFlags.HideAndDontSave;
				_lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
			}
		}
	}
}
