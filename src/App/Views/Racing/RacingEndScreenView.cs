/*
 * Fills the end-of-race screen from a RacingResult. It fills in a localised stats template, shows
 * the points and time gained relative to the start, gives the organelle's name and animates the
 * star score.
 */
namespace App.Views.Racing {
	using Models;
	using Unity.Components.Scene;
	using UnityEngine;
	using UnityEngine.UI;
	using Localization;

	public class RacingEndScreenView : BasicView
	{
		[SceneBind("OrganelleName")]
		private Text _organelleName;

		[SceneBind("ProteinCounter")]
		private Text _proteinText;

		[SceneBind("TimeCounter")]
		private Text _timeText;

		[SceneBind("RacingStatsText")]
		private Text _statsText;

		[SceneBind("HelmetUI/Stars", true, true)]
		private StarsView _stars;


		private string _originalStatsText;

		/// <summary>
		/// Obstacles and missed speed pads are green at zero and red above zero, while the bonus
		/// percentage is always green.
		/// </summary>
		private const string COLOR_GOOD = "#32FF00FF";
		private const string COLOR_BAD = "#ff0000ff";

		protected override void OnInit()
		{
			SceneBindContainer.BindObjects(this, transform);
			
			_stars.Init();

			// Turns the escaped "\n" in the localised template into real line breaks. UpdateData
			// then replaces %OBSTACLES%, %SPEEDPADS% and %BONUSES% in a copy of it each time.
			_originalStatsText =  TextResources.GetString ("RacingStats").Replace("\\n" , "\n");
		}

		protected override void OnACEnabled ()
		{
			_stars.Enable ();
		}

		protected override void OnACDisabled ()
		{
			_stars.Disable ();
		}

		public void UpdateData (RacingResult result)
		{
			string text = _originalStatsText;

			// Example: 3 of 4 bonuses gives 75. This value is shown only when TotalBonuses is not
			// zero; otherwise a dash is shown instead.
			var bonusesPercentage = Mathf.RoundToInt(100f * result.BonusesGathered / result.TotalBonuses);

			var value = result.ObstacleHitCount;
			string color = string.Empty;
			if (value > 0) {
				color = COLOR_BAD;
			} else {
				color = COLOR_GOOD;
			}
			text = text.Replace("%OBSTACLES%", string.Format("<color={0}>{1}</color>", color, value));


			value = result.SpeedMissCount;
			if (value > 0) {
				color = COLOR_BAD;
			} else {
				color = COLOR_GOOD;
			}
			text = text.Replace("%SPEEDPADS%", string.Format("<color={0}>{1}</color>", color, value));

			value = bonusesPercentage;
			color = COLOR_GOOD;
			if (result.TotalBonuses  != 0) 
			{
				text = text.Replace("%BONUSES%", string.Format("<color={0}>{1}%</color>", color, value));
			} 
			else 
			{
				text = text.Replace("%BONUSES%", "–");
			}

			_statsText.text = text;

			// These are changes since the race started. Points are rounded up and time is
			// truncated to tenths. Example: a time change of -1.25 becomes -1.2 and shows "-1.2",
			// and a points change of 2.3 becomes 3 and shows "+3".
			float points = result.Resources.Points - result.StartPoints;
			float time = result.Resources.Time - result.StartOutrunTime;

			points = ResourcesView.GetFormattedPoints (points);
			time = ResourcesView.GetFormattedTime (time);

			_proteinText.text = points >= 0 ? "+" + points : "-" + Mathf.Abs(points);
			_timeText.text = time >= 0 ? "+" + time : "-" + Mathf.Abs(time);
			_organelleName.text = result.MetaObject.Data.Name.ToString ();

		    _stars.ShowStarsWithAnimation(result.Score);
		}
    }
}
