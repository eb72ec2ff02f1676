// Stand-in for UnityEngine.Animator, AnimatorClipInfo and AnimationEvent (animation is NOT rebuilt:
// no clip plays, no pose changes, no animation event fires). The Animator keeps the parameters, layer
// weights and speed the code sets (Play and CrossFade have no state machine to move); its current
// clip is the controller's first clip, or a blank clip named "". An Animator of blank art (a
// placeholder) has a blank controller, as the art it stands for carried one; a copy made by
// Instantiate starts with fresh parameters, as in the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
        readonly AnimationClip clipValue;

        internal AnimatorClipInfo(AnimationClip clip) { clipValue = clip; }

        public AnimationClip clip { get { return clipValue; } }
    }

    /// <summary>A call to functionName at time seconds into a clip (kept, never fired).</summary>
    public class AnimationEvent
    {
        public string functionName = "";
        public Object objectReferenceParameter;
        public float time;
    }

    public class Animator : Behaviour
    {
        static readonly AnimationClip blankClip = new AnimationClip { name = "" };

        RuntimeAnimatorController controller;
        bool controllerSet;
        Dictionary<string, object> parameters;
        Dictionary<int, float> layerWeights;
        int stateOwner;

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get
            {
                if (!controllerSet && controller == null && gameObject != null && gameObject.placeholder)
                    controller = new RuntimeAnimatorController { name = "" };
                return controller;
            }
            set
            {
                controller = value;
                controllerSet = true;
            }
        }

        // Parameters and weights belong to this animator (Instantiate copies fields; the engine does not
        // copy an animator's runtime state): a copy sees another instance id and starts fresh.
        void Own()
        {
            if (stateOwner == GetInstanceID())
                return;
            stateOwner = GetInstanceID();
            parameters = new Dictionary<string, object>();
            layerWeights = new Dictionary<int, float>();
        }

        Dictionary<string, object> Parameters
        {
            get
            {
                Own();
                return parameters;
            }
        }

        public void SetTrigger(string name) { Parameters[name] = true; }

        public void SetBool(string name, bool value) { Parameters[name] = value; }

        public void SetInteger(string name, int value) { Parameters[name] = value; }

        public void SetFloat(string name, float value) { Parameters[name] = value; }

        /// <summary>Moves the value toward value, dampTime being about the time it takes to get there.</summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(name);
            Parameters[name] = dampTime <= 0f ? value : Mathf.Lerp(current, value, deltaTime / dampTime);
        }

        public float GetFloat(string name)
        {
            object v;
            return Parameters.TryGetValue(name, out v) && v is float f ? f : 0f;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            Own();
            layerWeights[layerIndex] = weight;
        }

        /// <summary>Play and CrossFade jump or blend to a state: there is no state machine to move.</summary>
        public void Play(string stateName) { }

        public void Play(string stateName, int layer, float normalizedTime) { }

        public void CrossFade(string stateName, float normalizedTransitionDuration) { }

        /// <summary>Evaluates the animation: nothing to evaluate here.</summary>
        public void Update(float deltaTime) { }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            RuntimeAnimatorController c = runtimeAnimatorController;
            AnimationClip clip = c != null && c.animationClips != null && c.animationClips.Length > 0 && c.animationClips[0] != null ? c.animationClips[0] : blankClip;
            return new[] { new AnimatorClipInfo(clip) };
        }
    }
}
