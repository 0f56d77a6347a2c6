// Stand-in for Unity's camera, canvas, renderer, material, animator and particle components (Unity engine): state holders, no rendering; not the real Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                List<Camera> cameras = FindAllLive<Camera>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
                // With no live camera tagged MainCamera, this stub returns the first enabled one;
                // Unity returns null.
                return cameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? cameras.FirstOrDefault();
            }
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class Sprite : Object
    {
    }

    public class MaterialPropertyBlock
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color
        {
            get => colors.TryGetValue("_Color", out Color c) ? c : Color.white;
            set => colors["_Color"] = value;
        }

        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] private Material m_Material;
        private bool ownsMaterial;

        public Material material
        {
            get
            {
                if (!ownsMaterial && m_Material != null)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    ownsMaterial = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                ownsMaterial = false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        private float stopTime = float.NegativeInfinity;

        public bool isStopped => Time.time >= stopTime;

        /// <summary>
        /// Play marks the system stopped a fixed five seconds later, whatever its settings; Unity
        /// stops it only when its duration and particles run out.
        /// </summary>
        public void Play() => stopTime = Time.time + 5f;
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] clips = new AnimationClip[0];

        public virtual AnimationClip[] animationClips
        {
            get => clips;
            set => clips = value;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly List<KeyValuePair<AnimationClip, AnimationClip>> overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
            foreach (AnimationClip clip in controller == null ? new AnimationClip[0] : controller.animationClips.Distinct())
            {
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, null));
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; }

        public int overridesCount => overrides.Count;

        public override AnimationClip[] animationClips => overrides.Select(o => o.Value ?? o.Key).ToArray();

        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overridesList)
        {
            overridesList.Clear();
            overridesList.AddRange(overrides);
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overridesList)
        {
            foreach (KeyValuePair<AnimationClip, AnimationClip> pair in overridesList)
            {
                int index = overrides.FindIndex(o => o.Key == pair.Key);
                if (index >= 0)
                {
                    overrides[index] = pair;
                }
            }
        }
    }

    public class Animator : Behaviour
    {
        public bool applyRootMotion;
        public RuntimeAnimatorController runtimeAnimatorController;
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly HashSet<string> triggers = new HashSet<string>();

        /// <summary>
        /// Parameters are only stored here and drive no state machine; Unity also warns about an
        /// unknown parameter name, which this stub accepts.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;

        public void SetTrigger(string name) => triggers.Add(name);
    }
}
