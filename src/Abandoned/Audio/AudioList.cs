/*
 * Returns a clip from a serialized list, either at random or in order, with the index wrapping
 * back to the first clip.
 */
using UnityEngine;

namespace Abandoned.Audio {
  public class AudioList : MonoBehaviour {
    [SerializeField]
    private AudioClip[] _sounds;

    [SerializeField]
    private bool _random;

    [SerializeField]
    private int _index;

    public AudioClip Get() {
      return _random ? _sounds[Random.Range(0, _sounds.Length)] : _sounds[_index++ % _sounds.Length];
    }
  }
}
