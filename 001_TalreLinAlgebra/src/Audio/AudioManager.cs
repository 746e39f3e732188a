/*
 * Plays looping background music on one shared source and short sound effects on throwaway
 * sources, with on/off flags and volumes held in static fields so any code can call the static
 * methods. Awake must run once before PlayMusic or StopMusic is used, because it creates the
 * persistent "Play Music" object whose AudioSource those methods dereference. Both volume
 * properties start at the float default of zero and change only through the Add methods. PlayMusic
 * and PlayClip2D scale each requested volume by the matching stored volume, so with the stored
 * volume still at zero the new source plays silently.
 */
using UnityEngine;


namespace TalreLin.Algebra.Audio
{
    using Utilities;
    using System.Text;

    public class AudioManager : MonoBehaviour
    {
        static bool musicEnabled = true;
        static bool soundEffectEnabled = true;
        static GameObject GoMusic = null;
        static AudioSource m_MusicSource = null;
        static AudioClip m_ClipPrec = null;
        static GameObject GoPlayer = null; 

		public static AudioManager Instance { get; private set; }
        public static float m_MusicVol { get; private set; }
        public static float m_SoundEffectVol { get; private set; }

        private void Awake()
        {
            // The music object is created before the duplicate check and guarded by the static
            // null test, so a second manager arriving with a new scene neither destroys nor
            // recreates the shared music source.
            if (GoMusic == null)
            {
                GoMusic = new GameObject("Play Music");
                m_MusicSource = GoMusic.AddComponent<AudioSource>();
                DontDestroyOnLoad(GoMusic);
            }

            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// After a scene loads, the manager moves to the main camera's local position; nothing
        /// moves if the scene has no camera tagged as main.
        /// </summary>
        void OnLevelWasLoaded(int level)
        {
            Camera cam = Camera.main;

            if (cam)
            {
                this.transform.localPosition = cam.transform.localPosition;
            }
        }

        /// <summary>
        /// The new volume is passed through MathUtility.AsPercent, and any result under 0.05 snaps
        /// to zero; for example 0.03 plus 0.01 gives 0.04, which becomes 0. The live source gets
        /// the stored volume directly, not scaled by the _volume last given to PlayMusic.
        /// </summary>
        public static void AddMusicVol(float val)
        {
            m_MusicVol = MathUtility.AsPercent(m_MusicVol + val);
            if (m_MusicVol < 0.05f)
            {
                m_MusicVol = 00.0f;
            }
            if (m_MusicSource != null)
            {
                m_MusicSource.volume = m_MusicVol;
            }
        }

        public static void AddSoundEffectVol(float val)
        {
            m_SoundEffectVol = MathUtility.AsPercent(m_SoundEffectVol + val);
            if (m_SoundEffectVol < 0.05f)
            {
                m_SoundEffectVol = 00.0f;
            }
        }

        public static AudioSource PlayMusic(AudioClip _clip, float _volume)
        {
            if (!musicEnabled)
            {
                return m_MusicSource;
            }
            m_MusicSource.transform.localPosition = Camera.main.transform.localPosition;

            // Asking for the clip that is already playing returns early without restarting it, so
            // a scene can request its music again and playback continues; only the position update
            // above still runs.
            if (m_ClipPrec == _clip)
            {
                return m_MusicSource;
            }
            m_ClipPrec = _clip;
            GoMusic.transform.position = Camera.main.transform.localPosition;
            m_MusicSource.clip = _clip;
            m_MusicSource.volume = _volume * m_MusicVol;
            m_MusicSource.loop = true;
            m_MusicSource.Play();

            return m_MusicSource;
        }

        public static void StopMusic()
        {
            // Clearing the remembered clip makes the next PlayMusic with the same clip start
            // playback again instead of returning early.
            m_ClipPrec = null;
            m_MusicSource.Stop();
        }

        public static AudioSource PlayClip2D(AudioClip _clip, float _volume = 1f)
        {
            if (!soundEffectEnabled)
            {
                return null;
            }

            if (_clip == null)
            {
                return null;
            }

            // Create an empty game object
            GameObject go = new GameObject("One shot audio");
            go.transform.position = Camera.main.transform.localPosition;

            // Each sound gets its own object kept across scene loads so a scene change does not
            // cut it off; the timed Destroy removes it once the clip's length has elapsed.
            DontDestroyOnLoad(go);

            // Create the source
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = _clip;
            source.volume = _volume * m_SoundEffectVol;
            source.Play();

            Destroy(go, _clip.length);

            return source;
        }

        /// <summary>
        /// Resources.Load returns null when nothing exists at that path, and the null check in the
        /// clip overload then returns null.
        /// </summary>
        public static AudioSource PlayClip2D(string _SoundName, float _volume = 1f)
        {
            AudioClip _clip = (AudioClip)Resources.Load(_SoundName);

            return PlayClip2D(_clip, _volume);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("GOMusic:").Append(GoMusic != null);
            sb.Append(",PM:").Append(musicEnabled);
            sb.Append(",PS:").Append(soundEffectEnabled);
            sb.Append(",VM:").Append(m_MusicVol);
            sb.Append(",VS:").Append(m_SoundEffectVol);

            bool musicObj = (m_MusicSource != null);

            sb.Append(",MS:").Append(musicObj);
            if(musicObj)
                sb.Append(",").Append(m_MusicSource.volume).Append(",").Append(m_MusicSource.clip != null ? m_MusicSource.clip.ToString() : "null");

            return sb.ToString();
        }
    }
}
