/*
 * Loads a fixed list of sound clips from Resources once, in the static constructor, and plays them
 * by id. It remembers when each id last played, so one clip never starts twice at the same
 * Time.time. Nothing plays while GlobalStat.sound is off.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SoliterPack
{
	public static class AudioManager
	{
		private static Dictionary<string, AudioClip> sounds;
		private static Dictionary<string, float> soundStartTimes;

		static AudioManager()
		{
			sounds = new Dictionary<string, AudioClip>();
			soundStartTimes = new Dictionary<string, float>();
			InitClips();
		}

		private static void InitClips()
		{
			AudioClip clip;
			string[] soundLibrary =
			{
				"1_new_deal", "2_hold_card", "3_release_card", "4_success","5_sroll_deck (1)", "6_sroll_deck (2)", "6_sroll_deck_end",
				"7_card in slot (1)", "7_card in slot (2)", "7_card in slot (3)", "7_card in slot (4)", "7_card in slot (5)",
				"7_card in slot (6)", "7_card in slot (7)", "7_card in slot (8)", "7_card in slot (9)", "7_card in slot (10)", "8_hint",
				"9_cancel_turn", "10_victory", "11_loss", "12_alert", "13_open_card"
			};

			foreach(string soundId in soundLibrary)
			{
				clip = Resources.Load<AudioClip>("sounds/" + soundId);

				// Ids whose clip fails to load are left out, so PlaySound ignores them.
				if(clip)
					sounds.Add(soundId, clip);
			}
		}

		public static void PlaySound(string soundId)
		{
			if(!GlobalStat.sound)
				return;

			if(sounds.ContainsKey(soundId))
			{
				if(!soundStartTimes.ContainsKey(soundId))
					soundStartTimes.Add(soundId, Time.time);
				else
				{
					// Time.time keeps one value for a whole frame, so a second request in that
					// frame is dropped.
					if(Time.time == soundStartTimes[soundId])
						return;
				}

				AudioSource.PlayClipAtPoint(sounds[soundId], Vector3.zero);
				soundStartTimes[soundId] = Time.time;
			}
		}
	}

}
