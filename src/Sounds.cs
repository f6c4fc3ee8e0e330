/*
 * Plays one clip picked at random from the array as a one-shot; the integer Random.Range excludes
 * its upper bound, so the index stays in range.
 */
using System;
using UnityEngine;

public class Sounds {
	
	public const float MIN_VELOCITY_FOR_SOUND = 1;
	public const float MAX_VELOCITY_FOR_SOUND = 10;

	public static void PlaySound(AudioSource audioSource, AudioClip [] audioClips, float volume = 1f) {
		int index = UnityEngine.Random.Range(0, audioClips.Length);
		audioSource.PlayOneShot(audioClips[index], volume);
	}
}
