/*
 * SoundManager exposes static sound calls on top of an IceSoundManager, which Start looks up on
 * the same object and keeps in a static field. Until Start has run, every static call except
 * GetVolume and Save does nothing. Start switches both channels on, applies the stored volumes,
 * then disables itself.
 */
using IceEngine.Utils;
using UnityEngine;

/// <summary>
/// This guarantees that the GetComponent call in Start finds an IceSoundManager.
/// </summary>
[RequireComponent(typeof(IceSoundManager))]
public class SoundManager : MonoBehaviour {

	
	private static IceSoundManager manager;
	

	public void Start () {
		
		manager = GetComponent<IceSoundManager>();
		manager.SetChannelSoundOff(Global.CH_MUSIC, false, false);
		manager.SetChannelSoundOff(Global.CH_SOUND, false, false);
		SetVolume(Global.CH_MUSIC, LocalDB.GetVolume(Global.CH_MUSIC)); 
		SetVolume(Global.CH_SOUND, LocalDB.GetVolume(Global.CH_SOUND)); 
		// Only this component is disabled. The static manager field stays set, so the static
		// methods keep working.
		enabled = false;
	}
	
	public static void SetVolume(string channel, float volume){
		if(manager != null){
			manager.SetChannelVolume(channel, volume);//更新对象
			// Stores the volume through LocalDB but does not call Save.
			LocalDB.SetVolume(channel, volume);
			// A positive volume resumes the channel at that level; zero, negative or near-zero
			// values pause it.
			if(volume > 0 && !Mathf.Approximately(volume,0)){
				manager.ResumeAll(channel, volume);
			}else{
				manager.PauseAll(channel);
			}
		}
	}
	public static float GetVolume(string channel){
		return LocalDB.GetVolume(channel);
	}
	public static void Save(){
		LocalDB.save();
	}
	public static void Resume(){
		if(manager != null){
			manager.ResumeAll(Global.CH_MUSIC, -1);
		}
	}
	/* 各种more特效 */
	public static void PlaySound(int name, float volume = -1 , bool loop = false, float delayTime = 0){
		if(manager != null){
			manager.Play(Global.CH_SOUND, name, loop, volume < 0 ? LocalDB.GetVolume(Global.CH_SOUND): volume, 1, AudioRolloffMode.Linear, delayTime);
		}
	}
	public static void PlaySoundAtPoint(int name, Vector3 position){
		if(manager != null){
			manager.PlaySoundAtPoint(Global.CH_SOUND, name, position, LocalDB.GetVolume(Global.CH_SOUND));
		}
	}
	public static void StopSound(int name){
		if(manager != null){
			manager.Stop(Global.CH_SOUND, name);
		}
	}
	/* 背景音乐 */
	public static void PlayMusic(int name, float volume = -1){
		if(manager != null){
			manager.Play(Global.CH_MUSIC, name, true, volume < 0 ? LocalDB.GetVolume(Global.CH_MUSIC): volume, 1, AudioRolloffMode.Linear, 0);
		}
	}
}
