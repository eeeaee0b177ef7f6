/*
 * Destroys a robot whose collider enters this trigger, provided it is tagged Player and has a
 * CompubotPlayer component, playing a sound and moving a hit particle to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDestroyerCollider : MonoBehaviour {

  [SerializeField]
  PlayAudioClipActionHolder mParticleSoundClip;

  [SerializeField]
  ParticleSystem mHitPlayerParticle;
  void OnTriggerEnter(Collider other) {
    if (other.tag == "Player") {
      CompubotPlayer player = other.GetComponent<CompubotPlayer>();

      if (player != null) {
        StartCoroutine(DestroyPlayer(player));
      }
    }
  }

  IEnumerator DestroyPlayer(CompubotPlayer player) {
    Debug.Log("WE DYING");
    if (mParticleSoundClip != null) {
      mParticleSoundClip.ExecuteAction();
    }

    mHitPlayerParticle.Play();
    mHitPlayerParticle.transform.position = player.transform.position + new Vector3(0, 0.5f, 0);
    // Passes 3.0 instead of 0 to DestroyPlayer when the death animation reports that it played.
    if (player.PalAnimator.PlayDeathAnimation() == true) {
      player.DestroyPlayer(3.0f);
    } else {
      player.DestroyPlayer(0f);
    }
    yield break;
  }
}
