/*
 * Plain settings object grouping loading timeouts, the OVR mode, an education flag, volume levels,
 * a feedback address, data paths and fade length.
 */
namespace App.Data
{
	public class Config
	{
		public float LoadingTimeout;
		public OVRSwitcher.OVRMode OVRMode;
		public bool EduMode;

		public string StaticDataSheetID = "YOUR_STATIC_DATA_SHEET_ID";
		public float VRHSWLoadingTimeout = 7f;
		public float VoiceVolume = 1f;
		public float MusicVolume = 0.4f;
		public float UIVolume = 0.5f;
		public string FeedbackUrl = "http://feedback.example";
		public string StaticDataPath = "data";
		public float FadeLength = 0.5f;
	}

}
