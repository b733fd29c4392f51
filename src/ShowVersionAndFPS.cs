/*
 * Measures frame rate over one-second windows of real time and writes it to a UI Text, with more
 * detail outside shipping builds. Update counts frames and, once a window has elapsed, divides the
 * count by the window's actual length. It also tracks a min and max that restart every four
 * seconds, then clears the count and starts the next window. Start builds a version string and
 * configures three GUIStyles.
 */
using System;
using System.Linq;
using Lobby.Tools;
using UnityEngine;
using UnityEngine.UI;

public class ShowVersionAndFPS : MonoBehaviour
{
	public Text FPS;

	/// <summary>
	/// Window length in real seconds; the first report comes about one second after startup because
	/// lastInterval starts at 0.
	/// </summary>
	private float updateInterval = 1.0f;
	private float lastInterval;
	private int frames = 0;
	float _minFps = float.MaxValue;
	float _maxFps = 0;
	bool _badFPS;
	float _badStyleTimer;
	/// <summary>
	/// Every four seconds min and max restart from the current reading, so they describe recent
	/// extremes rather than the whole session.
	/// </summary>
	float _extrUpdateInterval = 4f;
	float _extrCheckTime;
	public int GoodFPS = 60;

	public Font Font;

	private bool _enabled = true;
	private string _performanceInfo;
	private string _versionInfo;
	private GUIStyle _performanceStyle = new GUIStyle();
	private GUIStyle _versionStyle = new GUIStyle();
	private GUIStyle _badStyle = new GUIStyle();

	#region MonoBehaviour
	void Start()
	{
		// Shipping builds show title, configuration and version; other builds also add the data
		// version on a second line.
		if (AssemblyInfoAccessor.IsShippingAssembly)
		{
			_versionInfo = string.Format("{0}-{1}-{2}",
			                             AssemblyInfoAccessor.Title,
			                             AssemblyInfoAccessor.Configuration,
			                             AssemblyInfoAccessor.FullVersion);
		}
		else
		{
			_versionInfo = string.Format("{0}-{1}-{2}\nData: {3}",
			                             AssemblyInfoAccessor.Title,
			                             AssemblyInfoAccessor.Configuration,
			                             AssemblyInfoAccessor.FullVersion,
			                             AssemblyInfoAccessor.DataVersion);
		}

		_performanceStyle.normal.textColor = Color.white;
		if (Font != null) _performanceStyle.font = Font;
		_performanceStyle.fontSize = 30;
		_performanceStyle.alignment = TextAnchor.UpperLeft;

		_versionStyle.normal.textColor = Color.white;
		if (Font != null) _versionStyle.font = Font;
		_versionStyle.fontSize = 20;
		_versionStyle.alignment = TextAnchor.UpperCenter;

		if (Font != null) _badStyle.font = Font;
		_badStyle.fontSize = 70;
		_badStyle.fontStyle = FontStyle.Bold;
		_badStyle.alignment = TextAnchor.MiddleCenter;
		_badStyle.normal.textColor = Color.red;
	}

	void OnGUI()
	{
	}

	void Update()
	{
		if (!_enabled) return;

		frames++;
		float timeNow = Time.realtimeSinceStartup;
		// Real time is used, so Time.timeScale does not change the reading; 62 frames over 1.03 s
		// gives about 60.2 fps.
		if (timeNow > lastInterval + updateInterval)
		{
			float fps = frames / (timeNow - lastInterval);
			// The floor on fps prevents division by zero; 50 fps gives 20.0 ms.
			float ms = 1000.0f / Mathf.Max(fps, 0.00001f);

			if (Time.realtimeSinceStartup > _extrCheckTime)
			{
				_extrCheckTime = Time.realtimeSinceStartup + _extrUpdateInterval;
				_minFps = fps;
				_maxFps = fps;
			}

			if (fps < _minFps) _minFps = fps;
			if (fps > _maxFps) _maxFps = fps;

			var nl = Environment.NewLine;
			if (!AssemblyInfoAccessor.IsShippingAssembly)
			{
				_performanceInfo = string.Format("FPS: {0} ({1}, {2})",
				                                 fps.ToString("f0"),
				                                 _minFps.ToString("f0"),
				                                 _maxFps.ToString("f0"))
				                   + nl;
				_performanceInfo +=
					"ms: " + ms.ToString("f1") + nl;
				try
				{
				}
				catch { }
			}
			else
			{
				_performanceInfo = string.Format("FPS: {0}",
				                                 fps.ToString("f0"));
			}

			// FPS must be assigned in the Inspector, or this line throws on every report.
			FPS.text = _performanceInfo;

			// Compares the unrounded value, so 59.6 fps counts as below the default 60 even though
			// it prints as "60".
			_badFPS = fps < GoodFPS;

			// Both are reset together; otherwise the next window would mix frames or time from the
			// previous one.
			frames = 0;
			lastInterval = timeNow;
		}
	}

	#endregion
}
