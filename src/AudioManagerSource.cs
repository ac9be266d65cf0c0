/*
 * Wraps one AudioSource as a channel with mute memory and two ways to play. PlayImmediateAudio
 * sets and starts the clip at once. PlayAudio runs QueueAudio as a coroutine that can delay, fade
 * out the previous sound, fade in and fade out. StopAudio cancels those coroutines together with
 * playback.
 */
using UnityEngine;
using System.Collections;

public class AudioManagerSource : MonoBehaviour {

	public AudioSource audioSource;

	public bool IsPlaying {
		get {return audioSource.isPlaying;}
	}

	private bool _mute;
	public bool Mute {
		get {return _mute;} 
		set { 
			if (value){
				// Remembers the live volume so unmute restores it; a fade in progress when muted
				// restores to that mid-fade level. Muting again keeps the first remembered volume.
				if (!_mute) currentClipVolume = audioSource.volume;
				audioSource.volume = 0;
			} else {
				audioSource.volume = currentClipVolume;
			}
			_mute = value; 
		}
	}

	/// <summary>
	/// Volume to restore on unmute; every play call records its requested volume here.
	/// </summary>
	private float currentClipVolume;

	//called from all other classes needing to play sound
	public void PlayAudio(AudioClip clip, float volume, bool loop, float pitch, float fadeIn, float fadeOut, float prevFadeOut, float delay = 0.0f) {
		if (!Mute){
			currentClipVolume = volume;
			if (audioSource.isPlaying){
				numChain++;
				delay = chainIncrease * numChain;
			} else {
				numChain = 0;
			}		
			StartCoroutine(QueueAudio(clip, volume, loop, pitch, fadeIn, fadeOut, prevFadeOut, delay));
		} else {
			currentClipVolume = volume;
			StartCoroutine(QueueAudio(clip, 0, loop, pitch, fadeIn, fadeOut, prevFadeOut, delay));
		}
	}

	public void PlayImmediateAudio(AudioClip clip, float volume, bool loop, float pitch) {	
		currentClipVolume = volume;
		audioSource.clip = clip;
		audioSource.loop = loop;
		audioSource.pitch = pitch;
		audioSource.volume = _mute ? 0 : volume;
		audioSource.Play();
	}

	public void StopAudio(){
		StopAllCoroutines();
		audioSource.Stop();
	}

	private int numChain;
	private float chainIncrease = 0.03f;

	
	/// <summary>
	/// Each fade step uses the Time.deltaTime of the frame where it starts: fading volume 1 over
	/// 0.5 s at 0.02 s per frame drops 0.04 per frame for 25 frames. Every call in AudioManager
	/// passes zero fades, so there only the stop-then-play path runs.
	/// </summary>
	IEnumerator QueueAudio(AudioClip clip, float volume, bool loop, float pitch, float fadeIn, float fadeOut, float prevFadeOut, float delay){		
		
		if (delay > 0){
			yield return new WaitForSeconds(delay);
		}

		//check if any audio from source is playing
		if (audioSource.isPlaying && prevFadeOut > 0){
			float vol = audioSource.volume;
			float volChange = -(audioSource.volume / prevFadeOut * Time.deltaTime);
			while(audioSource.isPlaying && vol > 0){
				vol += volChange;			
				audioSource.volume = _mute ? 0 : vol;
				yield return 0;
			}
		} else if (audioSource.isPlaying) {
			audioSource.Stop();
		}
		
		if (clip != null){
			
			//set source properties
			audioSource.clip = clip;
			audioSource.loop = loop;
			audioSource.pitch = pitch;
			
			if (fadeIn > 0){
				float vol = audioSource.volume = 0;
				float volChange = volume / fadeIn * Time.deltaTime;			
				audioSource.Play();
				while (vol < volume) {
					vol += volChange;			
					audioSource.volume = _mute ? 0 : vol;
					yield return 0;
				}
			} else {
				audioSource.volume = _mute ? 0 : volume;
				audioSource.Play();
			}

			if (fadeOut > 0){
				float vol = volume;
				audioSource.volume = _mute ? 0 : vol;
				float volChange = -volume / fadeOut * Time.deltaTime;
				// Full-volume time before the final fade; a 3 s clip with fadeIn 0.5, fadeOut 1
				// and no previous fade waits 1.5 s.
				float waitTime = clip.length - prevFadeOut - fadeIn - fadeOut;
				
				yield return new WaitForSeconds(waitTime);
				
				while (vol > 0){
					
					vol += volChange;			
					audioSource.volume = _mute ? 0 : vol;
					yield return 0;
				}
			} 
		}
	}
}
