/*
 * Fades the child text label "Hint" in while something is inside this object's 2D trigger, fades
 * it out after it leaves, and plays a random clip on entry. The trigger callbacks only set a flag,
 * and Update moves a 0–1 fade value toward its target each frame and writes it into the label's
 * alpha.
 */
using TMPro;
using UnityEngine;

public class ShowHint : MonoBehaviour {
	
	private const float HINT_REVEAL_ANIMATION_SPEED = 2.5f;

	private TextMeshPro _textMeshPro;
	private bool HintRevealed;
	private AudioSource _audioSource;
	/// <summary>
	/// 0 means fully opaque and 1 fully transparent, so the label starts opaque and fades out over
	/// the first frames.
	/// </summary>
	private float HintRevealAnimation;
	public AudioClip [] SoundsShowHint;

	private void Start() {
		_textMeshPro = transform.Find("Hint").GetComponent<TextMeshPro>();
		_audioSource = GetComponent<AudioSource>();
	}

	private void Update() {
		bool updateHintReveal = false;
		if (HintRevealed) {
			if (HintRevealAnimation > 0) {
				updateHintReveal = true;
				HintRevealAnimation -= HINT_REVEAL_ANIMATION_SPEED * Time.deltaTime;
				if (HintRevealAnimation < 0) {
					HintRevealAnimation = 0f;
				}
			}
		} else {
			if (HintRevealAnimation < 1) {
				updateHintReveal = true;
				HintRevealAnimation += HINT_REVEAL_ANIMATION_SPEED * Time.deltaTime;
				if (HintRevealAnimation > 1) {
					HintRevealAnimation = 1;
				}
			}
		}
		
		if (updateHintReveal) {
			Color hintColor = _textMeshPro.color;
			hintColor.a = 1f;
			var colorSource = hintColor;

			hintColor.a = 0f;
			var colorTarget = hintColor;
			
			_textMeshPro.color = Color.Lerp(colorSource, colorTarget, HintRevealAnimation);
		}
	}

	private void OnTriggerEnter2D(Collider2D col) {
		if (HintRevealed != true) {
			HintRevealed = true;
			Sounds.PlaySound(_audioSource, SoundsShowHint);
		}
	}

	private void OnTriggerExit2D(Collider2D col) {
		HintRevealed = false;
	}
}
