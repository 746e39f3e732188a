// Stand-in for UnityEngine.AudioClip / AudioBehaviour / AudioSource (Unity engine, not served here): nothing is heard;
// AudioSource keeps its settings and logs "audio: play <clip name>" when played.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioBehaviour : Behaviour { }

	public sealed class AudioSource : AudioBehaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public void Play() => Debug.Log("audio: play " + (clip != null ? clip.name : "(no clip)"));
		public void Stop() { }
	}
}
