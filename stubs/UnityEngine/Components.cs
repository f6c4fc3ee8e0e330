// A stand-in for the Unity engine and TextMeshPro, written for this game: components that keep the
// state the scripts set, for the start to read.
namespace UnityEngine
{
    /// <summary>
    /// A named blank placeholder for a sound.
    /// </summary>
    public class AudioClip : Object
    {
    }

    /// <summary>
    /// A named blank placeholder for a picture.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
        public string sortingLayerName = "Default";
    }

    public class LineRenderer : Component
    {
        private Vector3[] _positions = new Vector3[0];

        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public int positionCount
        {
            get => _positions.Length;
            set => System.Array.Resize(ref _positions, value);
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Stand-in only: the state now playing.
        /// </summary>
        public string CurrentState { get; private set; }

        public void Play(string stateName) => CurrentState = stateName;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Tells the host what was played, at what volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Engine.Played(this, clip, volumeScale);
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = true;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;

        public void Stop() => isPlaying = false;
    }

    /// <summary>
    /// An orthographic view of a fixed screen of 800x600 pixels, its origin bottom-left.
    /// </summary>
    public class Camera : Behaviour
    {
        private const float SCREEN_WIDTH = 800f;
        private const float SCREEN_HEIGHT = 600f;

        public float orthographicSize = 5f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 1f);

        /// <summary>
        /// The enabled camera tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject o in Engine._objects)
                {
                    Camera camera = o.GetComponent<Camera>();
                    if (camera != null && camera.enabled && o.activeInHierarchy && o.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        private float UnitsPerPixel => 2f * orthographicSize / SCREEN_HEIGHT;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(center.x + (position.x - SCREEN_WIDTH / 2f) * UnitsPerPixel,
                center.y + (position.y - SCREEN_HEIGHT / 2f) * UnitsPerPixel, center.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(SCREEN_WIDTH / 2f + (position.x - center.x) / UnitsPerPixel,
                SCREEN_HEIGHT / 2f + (position.y - center.y) / UnitsPerPixel, position.z - center.z);
        }
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Behaviour
    {
        public string text = "";
        public UnityEngine.Color color = UnityEngine.Color.white;
    }
}
