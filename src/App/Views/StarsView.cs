/*
 * Shows up to three star objects, either all at once with ShowStars or one after another with
 * animations, particles and a sound. An animated request made while the view is disabled is stored
 * in _scheduledStars and replayed when the view is enabled; disabling clears the stored count.
 * During the animated sequence, the current star's index is kept in _currentStarIndex.
 * PlayParticles reads that index when its delayed call fires and places the particles on that
 * star.
 */
namespace App.Views
{
	using System.Collections;
	using System.Collections.Generic;
	using Unity.Components.SoundsManager;
	using Unity.Components.SoundsManager.Tools;
	using UnityEngine;


	public class StarsView : BasicView
	{
		[SceneBind("StarLight1")] private Transform _stars1;
		[SceneBind("StarLight2")] private Transform _stars2;
		[SceneBind("StarLight3")] private Transform _stars3;
		[SceneBind("Particles")] private ParticleSystem _particles;

		Transform[] _stars = new Transform[3];
		int _currentStarIndex = 0;
		/// <summary>
		/// -1 means that no animated request is waiting.
		/// </summary>
		int _scheduledStars = -1;
		IAudioSourceController _sound;

		protected override void OnInit ()
		{
			SceneBindContainer.BindObjects(this, gameObject.transform);

			_stars[0] = _stars1;
			_stars[1] = _stars2;
			_stars[2] = _stars3;
		}

		protected override void OnACEnabled ()
		{
			base.OnACEnabled ();
			if(_scheduledStars != -1)
			{
				ShowStarsWithAnimation(_scheduledStars);
			}
		}

		protected override void OnACDisabled ()
		{
			base.OnACDisabled ();
			_scheduledStars = -1;
		}

		public void ShowStars(int starsCount)
		{
			// Counts outside 0..3 are clamped, so 5 shows all three stars and -1 shows none.
			int fixedStarsCount = Mathf.Clamp(starsCount, 0, _stars.Length);

			for(int i=0 ; i<_stars.Length ; ++i)
			{
				var st = _stars[i];
				SetActive(st, i < fixedStarsCount);
			}

		}

		public void ShowStarsWithAnimation(int starsCount)
		{
			if(IsEnabled)
			{
				StartCoroutine(ShowStarsWithAnimationInner(starsCount));
			}
			else
			{
				_scheduledStars = starsCount;
			}
		}

		public IEnumerator ShowStarsWithAnimationInner(int starsCount)
		{
			
			int fixedStarsCount = Mathf.Clamp(starsCount, 0, _stars.Length);
			// Animator state names "0" to "4". Each star takes one at random and removes it from
			// the list, so no two stars in one run share an animation.
			var anims = new List<int>(5);
			for(int i=0 ; i<5 ; ++i)
			{
				anims.Add(i);
			}

			for(int i=0 ; i<_stars.Length ; ++i)
			{
				var st = _stars[i];
				SetActive(st.gameObject, false);
			}

			for(int i=0 ; i<fixedStarsCount ; ++i)
			{
				_currentStarIndex = i;
				var st = _stars[i];
				SetActive(st, true);
				var an = anims.GetRandomItem();
				anims.Remove(an);

				// This call fires 0.35 s later and reads _currentStarIndex at that moment. That is
				// still this star while its animation is being awaited below.
				Invoke("PlayParticles", 0.35f);

				var anim = st.GetComponent<Animator>();
				if(anim != null)
				{
					yield return StartCoroutine(anim.WaitForAnimation(an.ToString()));
				}
			}
		}

		public void PlayParticles()
		{
			if(_sound!=null)
			{
				// The previous star sound is stopped first, so only one plays at a time.
				_sound.Stop();
			}
			_sound = Sound.PlayUIRandom(SoundConfig.Stars);
			_particles.Stop();
			_particles.Clear();
			_particles.transform.position = _stars[_currentStarIndex].transform.position;
			_particles.transform.rotation = _stars[_currentStarIndex].transform.rotation;
			_particles.Play();
		}
		
	}
}
