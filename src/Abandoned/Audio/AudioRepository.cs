/*
 * Maps each transition kind to a clip assigned in the Inspector, through a static instance that
 * Start sets.
 */
using UnityEngine;

namespace Abandoned.Audio {
  public class AudioRepository : MonoBehaviour {
    private static AudioRepository instance;

    [Header("Transition")]
    [SerializeField]
    private AudioClip Footsteps;

    [SerializeField]
    private AudioClip Teleportation;

    [SerializeField]
    private AudioClip WalkIn;

    [SerializeField]
    private AudioClip WalkOut;

    [SerializeField]
    private AudioClip Error;

    void Start() {
      instance = this;

    }

    /// <summary>
    /// Other shares the footsteps clip, and any kind not listed gets the error clip; calls made
    /// before Start has run find no instance.
    /// </summary>
    public static AudioClip Get(TransitionAudio kind) {
      switch (kind) {
        case TransitionAudio.Footsteps:
        case TransitionAudio.Other:
          return instance.Footsteps;
        case TransitionAudio.Teleportation:
          return instance.Teleportation;
        case TransitionAudio.WalkIn:
          return instance.WalkIn;
        case TransitionAudio.WalkOut:
          return instance.WalkOut;
        default:
          return instance.Error;
      };
    }
  }
}
