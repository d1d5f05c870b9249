// Stand-in for Unity's animation, audio, effects and asset types. Assets are blank placeholders
// with a name; the components keep their state (parameters, playing, clip, enabled) and the audio
// sources say in the log what they play.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Material : Object { }
    public class Avatar : Object { }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class Animator : Behaviour
    {
        public Avatar avatar;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// Returns string.GetHashCode in this stub, unlike Unity's own string hash, so the numbers
        /// need not match the ones Unity gives for the same name.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();

        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
        /// <summary>Binds the avatar again; the parameters stay.</summary>
        public void Rebind() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        float playingUntil = float.NegativeInfinity;

        public bool isPlaying => isActiveAndEnabled && (Time.unscaledTime < playingUntil);

        public void Play()
        {
            if (clip == null) return;
            playingUntil = loop ? float.PositiveInfinity : Time.unscaledTime + clip.length;
            Debug.Log("audio: " + name + " plays " + clip.name + (loop ? " (loop)" : ""));
        }

        /// <summary>
        /// volumeScale is ignored in this stub, while Unity scales the one-shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            if (oneShot == null) return;
            playingUntil = System.Math.Max(playingUntil, Time.unscaledTime + oneShot.length);
            Debug.Log("audio: " + name + " plays " + oneShot.name);
        }

        public void Stop() => playingUntil = float.NegativeInfinity;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play(bool withChildren = true) => isPlaying = true;
        public void Stop(bool withChildren = true) => isPlaying = false;
    }

    public class Renderer : Component
    {
        [SerializeField] bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public Material sharedMaterial;
        /// <summary>
        /// Gives the shared material itself in this stub; Unity's getter makes and returns a copy
        /// of it for this renderer.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main =>
            Host.Live.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
    }
}
