// Stand-in for Unity's animation and particles: an Animator with no clips, whose one tagged state
// lasts 1 s and plays at speed times its "Speed" float, and particle systems that live for 1 s after
// their object becomes active.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
        public int tagHash;
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] Dictionary<string, float> mFloats = new Dictionary<string, float>();
        [NonSerialized] AnimatorStateInfo mState = new AnimatorStateInfo { fullPathHash = 1, tagHash = 2 };

        /// <summary>Stand-in only: the triggers set so far, oldest first.</summary>
        [NonSerialized] public List<string> Triggers = new List<string>();

        public void SetFloat(string name, float value) { mFloats[name] = value; }

        public void SetTrigger(string name) { Triggers.Add(name); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (stateNameHash != mState.fullPathHash)
            {
                Debug.Log("Animator.GotoState: State could not be found");
                return;
            }
            mState.normalizedTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return mState; }
        public bool IsInTransition(int layer) { return false; }

        internal void Advance(float dt)
        {
            float s;
            if (!mFloats.TryGetValue("Speed", out s)) s = 1;
            mState.normalizedTime += dt * speed * s;
        }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] float mStart = float.MinValue;

        internal override void OnEngineEnable() { mStart = Time.time; }

        public bool IsAlive() { return Time.time - mStart < 1; }
    }
}
