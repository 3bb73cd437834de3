// Stand-in for the Unity engine's rendering, animation and physics components, written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Texture : Object { }

    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Color color { get => properties.TryGetValue("_Color", out var v) && v is Color c ? c : Color.white; set => properties["_Color"] = value; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        Texture GetTexture(string name) => properties.TryGetValue(name, out var v) ? v as Texture : null;
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public void SetFloat(string name, float value) => properties[name] = value;
        public void SetColor(string name, Color value) => properties[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float aspect => (float)Screen.width / Screen.height;

        // The enabled camera tagged "MainCamera"; no scene ships one, so it is made on first ask.
        public static Camera main
        {
            get
            {
                foreach (var g in GameObject.FindGameObjectsWithTag("MainCamera"))
                    foreach (var c in g.GetComponentsInChildren<Camera>())
                        if (c.enabled && c.gameObject == g) return c;
                var go = new GameObject("Main Camera") { tag = "MainCamera" };
                return go.AddComponent<Camera>();
            }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        Vector3 velocity;

        // No physics steps run; the force changes the velocity (mass 1) as one fixed step would.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic) velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        // No mesh asset ships: the box is the unit cube around the object.
        readonly Vector3 center = Vector3.zero, size = Vector3.one;

        public Vector3 ClosestPoint(Vector3 position)
        {
            var t = transform;
            var local = t.InverseTransformPoint(position) - center;
            var h = size / 2f;
            local = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
            return t.TransformPoint(local + center);
        }
    }

    public class ParticleSystem : Component
    {
        float rate = 10f;
        [System.Obsolete] public float startSize { get; set; } = 1f;
        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get => new MinMaxCurve(system.rate); set => system.rate = value.constant; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        // No controller asset ships, so a state carries its own name as its only tag.
        public bool IsTag(string tag) => state == tag;
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public int intParameter;
        public float floatParameter;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
        public void AddEvent(AnimationEvent e) { var l = new List<AnimationEvent>(events) { e }; events = l.ToArray(); }
    }

    // The controller asset. No .controller files ship, so a placeholder one names the clips its states
    // play: the entry clip, played when the Animator's object becomes active, and the clip that starts
    // when an integer parameter is set to a value (the transition on that condition).
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip entry;
        public readonly List<(string parameter, int value, AnimationClip clip)> states = new List<(string, int, AnimationClip)>();
    }

    // Holds its parameters and the state last asked to play on each layer. With a controller it plays
    // the controller's clips on the frame loop (scaled time, times speed) and raises each clip's
    // animation events as Unity does: the named method on every MonoBehaviour of its object.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, string> states = new Dictionary<int, string>();
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        AnimationClip playing;
        float clipTime;
        bool wasActive;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetInteger(string name, int value)
        {
            parameters[name] = value;
            if (runtimeAnimatorController != null)
                foreach (var s in runtimeAnimatorController.states)
                    if (s.parameter == name && s.value == value) { playing = s.clip; clipTime = 0f; }
        }

        // One frame of the clip playing (EngineLoop): the events whose time is reached are raised.
        internal void Advance()
        {
            bool active = enabled && gameObject != null && gameObject.activeInHierarchy;
            if (active && !wasActive && runtimeAnimatorController?.entry != null) { playing = runtimeAnimatorController.entry; clipTime = 0f; }
            wasActive = active;
            if (!active || playing == null) return;
            var clip = playing;
            float from = clipTime;
            clipTime += Time.deltaTime * speed;
            foreach (var e in clip.events)
                if ((e.time > from || (from == 0f && e.time == 0f)) && e.time <= clipTime) Raise(e);
            if (playing == clip && clipTime >= clip.length) playing = null;
        }

        void Raise(AnimationEvent e)
        {
            foreach (var c in gameObject.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                foreach (var m in c.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                {
                    if (m.Name != e.functionName) continue;
                    var ps = m.GetParameters();
                    object[] args = ps.Length == 0 ? new object[0]
                        : ps.Length == 1 && ps[0].ParameterType == typeof(string) ? new object[] { e.stringParameter }
                        : ps.Length == 1 && ps[0].ParameterType == typeof(int) ? new object[] { e.intParameter }
                        : ps.Length == 1 && ps[0].ParameterType == typeof(float) ? new object[] { e.floatParameter } : null;
                    if (args == null) continue;
                    try { m.Invoke(c, args); }
                    catch (System.Reflection.TargetInvocationException x) { Debug.LogException(x.InnerException ?? x); }
                    break;
                }
            }
        }

        internal static void AdvanceAll()
        {
            foreach (var g in EngineLoop.AllInScene())
                foreach (var c in g.components.ToArray())
                    if (c is Animator a && !a.destroyed && a.runtimeAnimatorController != null) a.Advance();
        }
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetLayerWeight(int layer, float weight) => weights[layer] = weight;
        public void Play(string stateName) => Play(stateName, -1);
        public void Play(string stateName, int layer) => states[layer < 0 ? 0 : layer] = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo(states.TryGetValue(layer, out var s) ? s : "");
    }
}
