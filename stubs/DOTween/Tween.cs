// Stand-in for the DOTween tweening library: tweens, sequences and their per-frame runner.
// Tweens are advanced each frame by a hidden object's Update with Time.deltaTime; a tween reads
// its start value when it begins (after its delay), writes eased values and calls OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public abstract class Tween
    {
        internal const float Epsilon = 1e-5f;

        internal UnityEngine.Object Target;
        internal Sequence Owner;
        internal float Delay;
        internal float Duration;
        internal int Loops = 1;
        internal Ease EaseType = Ease.OutQuad;
        internal float Overshoot = float.NaN;
        internal TweenCallback Completed;
        internal bool Killed;
        internal int CreatedFrame;

        private float _waited;
        private float _position;
        private int _loopsDone;
        private bool _begun;
        private bool _done;

        // The game only kills without completing: complete is taken and not used.
        public void Kill(bool complete = false)
        {
            if (Killed)
            {
                return;
            }

            Killed = true;
            OnKilled();
        }

        internal bool IsTargetGone
        {
            get { return (object)Target != null && Target == null || ChildTargetGone(); }
        }

        // Reads the start values; the tween then renders from them on every loop.
        protected abstract void Begin();

        // Writes the values of a time in [0, Duration] of one loop.
        protected abstract void Render(float time);

        protected virtual void Rewind()
        {
        }

        protected virtual void OnKilled()
        {
        }

        protected virtual bool ChildTargetGone()
        {
            return false;
        }

        internal void EnsureBegun()
        {
            if (!_begun)
            {
                _begun = true;
                Begin();
            }
        }

        // A top-level tween: advances by one frame's time, looping and completing as needed.
        internal void Update(float deltaTime)
        {
            if (_waited < Delay)
            {
                _waited += deltaTime;
                if (_waited < Delay - Epsilon)
                {
                    return;
                }

                deltaTime = Math.Max(0f, _waited - Delay);
                _waited = Delay;
            }

            EnsureBegun();
            _position += deltaTime;
            while (!Killed && _position >= Duration - Epsilon)
            {
                Render(Duration);
                if (Killed)
                {
                    return;
                }

                _loopsDone++;
                if (Loops >= 0 && _loopsDone >= Loops)
                {
                    Finish();
                    return;
                }

                _position = Duration > Epsilon ? Math.Max(0f, _position - Duration) : 0f;
                Rewind();
                if (Duration <= Epsilon)
                {
                    return;
                }
            }

            if (!Killed)
            {
                Render(_position);
            }
        }

        // A tween inside a sequence: moves to a local time measured from its place in the sequence.
        internal void Seek(float local)
        {
            if (_done || Killed || local < Delay - Epsilon)
            {
                return;
            }

            EnsureBegun();
            float time = local - Delay;
            if (time < Duration - Epsilon)
            {
                Render(Math.Max(0f, time));
                return;
            }

            Render(Duration);
            _done = true;
            if (Completed != null)
            {
                Completed();
            }
        }

        internal void ResetForLoop()
        {
            _done = false;
        }

        private void Finish()
        {
            Killed = true;
            OnKilled();
            if (Completed != null)
            {
                Completed();
            }
        }

        internal float Eased(float time)
        {
            if (Duration <= 0f || time >= Duration)
            {
                return 1f;
            }

            return EaseMath.Evaluate(EaseType, time / Duration, Overshoot);
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<Tweener, Action<float>> _begin;
        private Action<float> _apply;
        internal bool IsFrom;

        // begin reads the target's current values and returns the writer of an eased progress
        // (0 at the start, 1 at the end, beyond either for overshooting eases).
        internal Tweener(UnityEngine.Object target, float duration, Func<Tweener, Action<float>> begin)
        {
            Target = target;
            Duration = Math.Max(0f, duration);
            _begin = begin;
            TweenManager.Add(this);
        }

        protected override void Begin()
        {
            _apply = _begin(this);
        }

        protected override void Render(float time)
        {
            if (_apply != null)
            {
                _apply(Eased(time));
            }
        }

        internal void BeginNow()
        {
            EnsureBegun();
            Render(0f);
        }

        // A plain value tween from a getter to an end value; From() swaps the two.
        internal static Tweener To<T>(UnityEngine.Object target, float duration, Func<T> getter,
            Action<T> setter, T end, Func<T, T, float, T> lerp)
        {
            return new Tweener(target, duration, tw =>
            {
                T from = getter();
                T to = end;
                if (tw.IsFrom)
                {
                    to = from;
                    from = end;
                }

                return e => setter(lerp(from, to, e));
            });
        }

        // A blendable tween: each frame adds the change of the eased progress times a total delta.
        internal static Tweener By(UnityEngine.Object target, float duration, Func<Action<float>> deltaAdder)
        {
            return new Tweener(target, duration, tw =>
            {
                Action<float> add = deltaAdder();
                float last = 0f;
                return e =>
                {
                    add(e - last);
                    last = e;
                };
            });
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> _children = new List<KeyValuePair<float, Tween>>();

        internal Sequence()
        {
            EaseType = Ease.Linear;
            TweenManager.Add(this);
        }

        public Sequence Append(Tween tween)
        {
            tween.Owner = this;
            _children.Add(new KeyValuePair<float, Tween>(Duration, tween));
            Duration += tween.Delay + tween.Duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            Duration += Math.Max(0f, interval);
            return this;
        }

        protected override void Begin()
        {
        }

        protected override void Render(float time)
        {
            for (int i = 0; i < _children.Count && !Killed; i++)
            {
                _children[i].Value.Seek(time - _children[i].Key);
            }
        }

        protected override void Rewind()
        {
            foreach (KeyValuePair<float, Tween> child in _children)
            {
                child.Value.ResetForLoop();
            }
        }

        protected override void OnKilled()
        {
            foreach (KeyValuePair<float, Tween> child in _children)
            {
                child.Value.Killed = true;
            }
        }

        protected override bool ChildTargetGone()
        {
            foreach (KeyValuePair<float, Tween> child in _children)
            {
                if (child.Value.IsTargetGone)
                {
                    return true;
                }
            }

            return false;
        }
    }

    // Keeps the running tweens and the hidden object whose Update advances them.
    internal static class TweenManager
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static TweenRunner _runner;

        internal static void Add(Tween tween)
        {
            if (_runner == null)
            {
                // The world was reset (or never had a runner): old tweens go with it.
                _tweens.Clear();
                var host = new GameObject("[DOTween]");
                _runner = host.AddComponent<TweenRunner>();
                UnityEngine.Object.DontDestroyOnLoad(host);
            }

            tween.CreatedFrame = Time.frameCount;
            _tweens.Add(tween);
        }

        internal static int KillByTarget(object target)
        {
            int count = 0;
            foreach (Tween tween in _tweens.ToArray())
            {
                if (!tween.Killed && tween.Owner == null && ReferenceEquals(tween.Target, target))
                {
                    tween.Kill();
                    count++;
                }
            }

            return count;
        }

        internal static void Step(float deltaTime)
        {
            int frame = Time.frameCount;
            foreach (Tween tween in _tweens.ToArray())
            {
                // Tweens made this frame start moving on the next one.
                if (tween.Killed || tween.Owner != null || tween.CreatedFrame == frame)
                {
                    continue;
                }

                if (tween.IsTargetGone)
                {
                    tween.Kill();
                    continue;
                }

                tween.Update(deltaTime);
            }

            _tweens.RemoveAll(t => t.Killed || t.Owner != null);
        }
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Step(Time.deltaTime);
        }
    }
}
