using System;
using System.Collections.Generic;
using IceEngine.Timer;
using UnityEngine;

namespace IceEngine.Utils {
	/// <summary>
	/// Sound by channel: each channel has its clips (by id), a volume and an off switch; every play
	/// gets an AudioSource on this object, reused once its clip has run out.
	/// </summary>
	public class IceSoundManager : MonoBehaviour {
		[Serializable]
		public class Channel {
			public string name;
			public AudioClip[] clips = new AudioClip[0];
			public float volume = 1;
			public bool off;
		}

		private class Voice {
			public Channel channel;
			public int id;
			public AudioSource source;
			public float end;
			public bool paused;
		}

		public List<Channel> channels;
		private readonly List<Voice> voices = new List<Voice>();

		private Channel Get(string name) {
			Channel ch = channels.Find(c => c.name == name);
			if (ch == null) {
				ch = new Channel { name = name };
				channels.Add(ch);
			}
			return ch;
		}

		private AudioClip Clip(Channel ch, int id) {
			return id >= 0 && id < ch.clips.Length ? ch.clips[id] : null;
		}

		/// <summary>off mutes the channel's sounds, stop also stops those playing.</summary>
		public void SetChannelSoundOff(string channel, bool off, bool stop) {
			Channel ch = Get(channel);
			ch.off = off;
			foreach (Voice v in voices) {
				if (v.channel == ch) {
					v.source.mute = off;
					if (stop) {
						Halt(v);
					}
				}
			}
		}

		public void SetChannelVolume(string channel, float volume) {
			Channel ch = Get(channel);
			ch.volume = volume;
			foreach (Voice v in voices) {
				if (v.channel == ch) {
					v.source.volume = volume;
				}
			}
		}

		public void PauseAll(string channel) {
			Channel ch = Get(channel);
			foreach (Voice v in voices) {
				if (v.channel == ch && v.source.isPlaying) {
					v.source.Pause();
					v.paused = true;
				}
			}
		}

		/// <summary>Resumes the channel's paused sounds, at volume unless it is negative.</summary>
		public void ResumeAll(string channel, float volume) {
			if (volume >= 0) {
				SetChannelVolume(channel, volume);
			}
			Channel ch = Get(channel);
			foreach (Voice v in voices) {
				if (v.channel == ch && v.paused) {
					v.paused = false;
					v.source.Play();
				}
			}
		}

		public void Play(string channel, int id, bool loop, float volume, float pitch, AudioRolloffMode rolloff, float delay) {
			Channel ch = Get(channel);
			Voice v = voices.Find(x => !x.paused && (!x.source.isPlaying || !x.source.loop && Time.time >= x.end));
			if (v == null) {
				v = new Voice { source = gameObject.AddComponent<AudioSource>() };
				voices.Add(v);
			}
			AudioSource src = v.source;
			v.channel = ch;
			v.id = id;
			src.clip = Clip(ch, id);
			src.loop = loop;
			src.volume = volume;
			src.pitch = pitch;
			src.rolloffMode = rolloff;
			src.mute = ch.off;
			v.end = Time.time + delay + (src.clip != null ? src.clip.length / pitch : 0);
			src.PlayDelayed(delay);
		}

		public void PlaySoundAtPoint(string channel, int id, Vector3 position, float volume) {
			Channel ch = Get(channel);
			if (!ch.off) {
				AudioSource.PlayClipAtPoint(Clip(ch, id), position, volume);
			}
		}

		public void Stop(string channel, int id) {
			Channel ch = Get(channel);
			foreach (Voice v in voices) {
				if (v.channel == ch && v.id == id) {
					Halt(v);
				}
			}
		}

		private void Halt(Voice v) {
			v.source.Stop();
			v.paused = false;
		}
	}

	/// <summary>
	/// A slot reel: its children are the symbols and one of them shows at a time. StartRoll picks
	/// where it stops, steps through the symbols and lands there.
	/// </summary>
	public class IceSlot : MonoBehaviour {
		public float stepTime = 0.05f;
		public int defaultSteps = 30;
		private int current;

		/// <summary>Returns the stop index at once; steps is at least the given number (negative: defaultSteps); onStop after the last step.</summary>
		public int StartRoll(int steps, Action onStop = null) {
			int n = transform.childCount;
			int stop = UnityEngine.Random.Range(0, n);
			if (steps < 0) {
				steps = defaultSteps;
			}
			steps += ((stop - current - steps) % n + n) % n;
			ShowSymbol(current);
			IceTimer.Start(stepTime, steps, () => ShowSymbol((current + 1) % n), onStop);
			return stop;
		}

		private void ShowSymbol(int idx) {
			current = idx;
			for (int i = 0; i < transform.childCount; i++) {
				transform.GetChild(i).gameObject.SetActive(i == idx);
			}
		}
	}

	/// <summary>A scroll area; its first child is the content that scrolls.</summary>
	public class IceScrollPanel : MonoBehaviour {
		/// <summary>The content's scroll x (its local x).</summary>
		public float S_X {
			get { return (transform.childCount > 0 ? transform.GetChild(0) : transform).localPosition.x; }
		}
	}

	/// <summary>The shadow under a car: a marker the car looks up (a PF_LV 0 car drops it).</summary>
	public class IceShadow : MonoBehaviour {
	}

	public class AsyncLoader : MonoBehaviour {
		public AsyncOperation AsyncLoadLevel(string level) {
			return Application.LoadLevelAsync(level);
		}
	}
}

/// <summary>Lays its children out in a column, cellHeight apart, top down.</summary>
public class IceItemContainer : MonoBehaviour {
	public bool sortByName;
	public float cellHeight = 60;

	public void ClearAllItems() {
		for (int i = transform.childCount - 1; i >= 0; i--) {
			Transform child = transform.GetChild(i);
			// Taken out at once, so a Reposition in the same frame sees only the new items.
			child.parent = null;
			Destroy(child.gameObject);
		}
	}

	public void Reposition() {
		var items = new List<Transform>();
		foreach (Transform child in transform) {
			items.Add(child);
		}
		if (sortByName) {
			// Shorter names first, so "Item2" comes before "Item10".
			items.Sort((a, b) => a.name.Length != b.name.Length ? a.name.Length - b.name.Length : string.CompareOrdinal(a.name, b.name));
		}
		for (int i = 0; i < items.Count; i++) {
			items[i].localPosition = new Vector3(0, -i * cellHeight, 0);
		}
	}
}
