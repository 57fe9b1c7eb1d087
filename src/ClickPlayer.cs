/*
 * Plays the assigned audio clip through SoundManager whenever this component receives an OnClick
 * message.
 */
using UnityEngine;

public class ClickPlayer : MonoBehaviour {
		public AudioClip clip;

		void OnClick() { 
			SoundManager.PlayClip(clip);
		}
}
