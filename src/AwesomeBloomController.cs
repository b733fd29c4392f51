/*
 * Renders a glow by shrinking each frame into a temporary texture, blurring it bloomSoftness
 * times, then combining it with the original frame at the chosen strength. The three materials are
 * created lazily from the shader fields and held in static fields shared by every instance.
 * Disabling the component destroys them.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Awesome Bloom")]
public class AwesomeBloomController : MonoBehaviour
{
	public Shader downSampleShader;
	public Shader blurShader;
	public Shader combineShader;

	/// <summary>
	/// Static, so every instance shares these materials; DontSave keeps them out of saved scenes.
	/// </summary>
	static Material m_Material = null;
	static Material m_Material2 = null;
	static Material m_MaterialF = null;

	[Range(0.1f, 0.9f)]
	public float RTScale = 0.25f;
	[Range(0.01f, 85.0f)]
	public float spread = 0.5f;
	[Range(1, 3)]
	public int bloomSoftness = 1;
	public float strength = 3.0f;
	
	
	/// <summary>
	/// Built on first access, so downSampleShader must be assigned before the first blit.
	/// </summary>
	protected Material material
	{
		get 
		{
			if (m_Material == null)
			{
				m_Material = new Material (downSampleShader);
				m_Material.hideFlags = HideFlags.DontSave;
			}
			return m_Material;
		}
	}
	protected Material material2
	{
		get 
		{
			if (m_Material2 == null)
			{
				m_Material2 = new Material (blurShader);
				m_Material2.hideFlags = HideFlags.DontSave;
			}
			return m_Material2;
		}
	}
	protected Material materialf
	{
		get 
		{
			if (m_MaterialF == null)
			{
				m_MaterialF = new Material (combineShader);
				m_MaterialF.hideFlags = HideFlags.DontSave;
			}
			return m_MaterialF;
		}
	}
	
	
	protected void OnDisable()
	{
		if (m_Material)
		{
			DestroyImmediate(m_Material);
		}
		if (m_Material2)
		{
			DestroyImmediate(m_Material2);
		}
		if (m_MaterialF)
		{
			DestroyImmediate(m_MaterialF);
		}
	}
	
	
	protected void Start()
	{
		if (!SystemInfo.supportsImageEffects)
		{
			// When disabled, Unity stops calling OnRenderImage.
			enabled = false;
			return;
		}
		
		if (!downSampleShader || !material.shader.isSupported)
		{
			enabled = false;
			return;
		}
	}
	
	public void FourTapCone (RenderTexture source, RenderTexture dest, int iteration)
	{
		float off = 0.0f;
		material2.SetFloat("_Spread", spread);
		Graphics.BlitMultiTap (source, dest, material2,
		                       new Vector2(-off, -off),
		                       new Vector2(-off,  off),
		                       new Vector2( off,  off),
		                       new Vector2( off,   -off)
		                       );
	}

	/// <summary>
	/// Takes four taps half a texel diagonally from each output pixel; the material's shader
	/// decides how they combine.
	/// </summary>
	private void DownSample4x (RenderTexture source, RenderTexture dest)
	{
		float off = 0.5f;
		Graphics.BlitMultiTap (source, dest, material,
		                       new Vector2(-off, -off),
		                       new Vector2(-off,  off),
		                       new Vector2( off,  off),
		                       new Vector2( off,   -off)
		                       );
	}

	
	private void OnRenderImage (RenderTexture source, RenderTexture destination){

		// Example: a 1920×1080 source at RTScale 0.25 gives a 480×270 buffer, with the cast
		// truncating fractions.
		int rtW = (int) (source.width  * RTScale);
		int rtH = (int) (source.height * RTScale);

		RenderTexture quarterRezTex = RenderTexture.GetTemporary (rtW, rtH, 0, RenderTextureFormat.Default);

		DownSample4x (source, quarterRezTex);

		// Each pass writes into a fresh buffer and releases the previous one, so one temporary
		// remains after the loop.
		for (int i = 0; i < bloomSoftness; i++)
		{
			RenderTexture tempTex = RenderTexture.GetTemporary (rtW, rtH, 0);
			FourTapCone (quarterRezTex, tempTex, i);
			RenderTexture.ReleaseTemporary (quarterRezTex);
			quarterRezTex = tempTex;
		}

		materialf.SetFloat("_Strength",strength);
		// The blurred buffer is bound as _MainTex and the unmodified frame as _BackTex.
		materialf.SetTexture("_MainTex",quarterRezTex);
		materialf.SetTexture("_BackTex",source);
		Graphics.Blit(quarterRezTex, destination,materialf);

		RenderTexture.ReleaseTemporary (quarterRezTex);
	}
}
