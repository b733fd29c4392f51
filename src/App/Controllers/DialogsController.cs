/*
 * Plays dialog sequences from static data as coroutines. OnInit builds an id lookup and tracks the
 * model's dialogs-on setting. Each requested dialog range is played in list order, as a voice clip
 * or as a timed wait, while CurrentDialog on the view model is set. Only one sequence runs at a
 * time: a new request or TryToInterrupt sets _isInterrupted, the running loop exits and clears
 * _isPlaying, and the waiting request then proceeds.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Components.Logs;
using Unity.Components.SoundsManager;
using Unity.Components.SoundsManager.Tools;
using UnityEngine;
using App.Data;

namespace App.Controllers
{
	public class DialogsController : ActiveComponent
	{
		List<Dialog> _dialogs;
		/// <summary>
		/// Ids are matched by first occurrence; later duplicates in the list are not added.
		/// </summary>
		Dictionary<string, Dialog> _dialogsTable = new Dictionary<string, Dialog>();

		bool _isInterrupted;
		bool _showDialogs;
		bool _isPlaying;

		public bool IsPlaying
		{
			get { return _isPlaying; }
		}

		protected override void OnInit()
		{
			// init data
			_dialogs = _staticData.Dialogs;
			if (_dialogs != null)
			{
				foreach (var d in _dialogs)
				{
					if (!_dialogsTable.ContainsKey(d.Id))
					{
						_dialogsTable.Add(d.Id, d);
					}
				}
			}

			_model.DialogsIsOnChanged.AddListener(OnSettingsChanged);
			// Called once directly so the current setting applies before any change event arrives.
			OnSettingsChanged();

			Log.Debug("dialogs inited");
		}

		public void TryToInterrupt()
		{
			// Nothing is flagged while idle, so a later sequence does not start already
			// interrupted.
			if (_isPlaying)
			{
				_isInterrupted = true;
			}
		}

		public IEnumerator PlayDialog(Dialog dialog)
		{
			// With a null end, IndexOf gives -1, which is raised to the start index, so only this
			// dialog plays.
			return PlayFromToDialogs(dialog, null, DialogSequenceType.PlayFull);
		}

		public IEnumerator PlayFromToDialogs(string from, string to)
		{
			return PlayFromToDialogs(from, to, DialogSequenceType.PlayFull);
		}

		public IEnumerator PlayFromToDialogs(string from, string to, DialogSequenceType type)
		{
			Dialog fi;
			// Unknown ids leave null; a null start makes the sequence warn and exit.
			_dialogsTable.TryGetValue(from, out fi);
			Dialog ti;
			_dialogsTable.TryGetValue(to, out ti);

			Log.Debug("playing dialogs '{0}' -> '{1}'", from, to);

			return PlayFromToDialogs(fi, ti, type);
		}

		public IEnumerator PlayFromToDialogs(Dialog from, Dialog to, DialogSequenceType type)
		{
			if (!_showDialogs)
			{
				Log.Debug("skipping dialogs");
				yield break;
			}

			// Waits frame by frame until the running sequence sees the flag and clears _isPlaying.
			if (_isPlaying)
			{
				Log.Debug("dialog controller is busy, waiting for interrupting");
				_isInterrupted = true;
				do
				{
					yield return new WaitForEndOfFrame();
				}
				while (_isPlaying);
				Log.Debug("dialog controller interrupted");
			}

			_isInterrupted = false;
			_isPlaying = true;

			int fi = _dialogs.IndexOf(from);
			int ti = _dialogs.IndexOf(to);
			// Example: start at index 2 and end at 5 plays 2 to 5; a missing or earlier end gives
			// 2 only, and the end is capped at the last index.
			ti = Mathf.Max(fi, ti);
			ti = Mathf.Min(ti, _dialogs.Count - 1);

			if (fi < 0)
			{
				Log.Warning("unable to find start dialog");
				// _isPlaying was already set above, so it must be cleared before leaving.
				_isPlaying = false;
				yield break;
			}

			if (type == DialogSequenceType.PlayRandomOne)
			{
				// Random.Range on ints excludes the upper bound, hence ti + 1; for 2..5 one of 2,
				// 3, 4 or 5 plays.
				fi = Random.Range(fi, ti + 1);
				ti = fi;
			}

			for (int index = fi; index <= ti; index++)
			{
				var d = _dialogs[index];

				_viewModel.CurrentDialog = d;

				IAudioSourceController clip = null;
				if (!d.NoSound)
				{
					clip = Sound.PlayVoice(DialogVoicePath(d));
				}

				// There is no clip when the dialog is marked NoSound or when PlayVoice returns
				// null.
				if (clip == null)
				{
					// Zero duration holds the dialog until something interrupts it.
					if (d.Duration == 0)
					{
						yield return StartCoroutine(WaitForInterruption());
					}
					else
					{
						yield return StartCoroutine(Wait(d.Duration));
					}

					if (_isInterrupted)
					{
						break;
					}
				}
				else
				{
					do
					{
						yield return new WaitForEndOfFrame();

						if (_isInterrupted)
						{
							// The fade takes 0.8 s, but only 0.4 s is waited before leaving the
							// loop.
							clip.FadeOut(0.8f);
							yield return new WaitForSeconds(0.4f);

							Log.Debug("dialog {0} was interrupted", d.Id);
							break;
						}
					}
					while (clip.Player.isPlaying || Sound.IsPaused);

					if (_isInterrupted)
					{
						break;
					}

					// Gap inserted after each voiced dialog, which the interrupt flag can cut
					// short.
					yield return StartCoroutine(Wait(_staticData.Settings.DialogSoundsBreakLength));
				}
			}

			Log.Debug("dialogs sequence ended");
			_viewModel.CurrentDialog = null;

			_isPlaying = false;
		}

		/// <summary>
		/// Adds Time.deltaTime once per frame, so it waits at least one frame even for zero time,
		/// and it returns early on interruption.
		/// </summary>
		IEnumerator Wait(float time)
		{
			var t = 0f;
			do
			{
				yield return new WaitForEndOfFrame();

				t += Time.deltaTime;

				if (_isInterrupted)
				{
					yield break;
				}
			}
			while (time > t);
		}

		IEnumerator WaitForInterruption()
		{
			do
			{
				yield return new WaitForEndOfFrame();
			}
			while (!_isInterrupted);
		}

		string DialogVoicePath(Dialog dialog)
		{
			if (dialog == null)
				return string.Empty;
			// Resource path of a dialog's voice, built from its id.
			return "Dialogs/" + dialog.Id;
		}

		void OnSettingsChanged()
		{
			_showDialogs = _model.DialogsIsOn;
		}
	}
}
