// Stand-in for DOTween (DG.Tweening, Demigiant's tween engine): a small working replacement with the
// calls the game makes. Tweens run in the host's frames: delayed calls, linear colour tweens and
// sequences of them, looped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum UpdateType { Normal, Late, Fixed, Manual }

    public enum LoopType { Restart }

    public enum Ease { Linear }

    public class Tween
    {
        internal float duration, elapsed;
        internal bool ignoreTimeScale;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        internal Tween Play()
        {
            Host.ticks.Add(Tick);
            return this;
        }

        internal bool Tick()
        {
            elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            return Goto(elapsed);
        }

        internal virtual bool Goto(float time)
        {
            if (apply != null)
            {
                // Progress reaches apply unchanged, which is a linear ease, whereas DOTween eases
                // new tweens with OutQuad by default.
                apply(duration > 0 ? Mathf.Clamp01(time / duration) : 1);
            }
            if (time < duration - 1e-4f)
            {
                return false;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            return true;
        }
    }

    public class Sequence : Tween
    {
        List<Tween> parts = new List<Tween>();
        int loops = 1;

        // An appended tween plays after the ones before it, under the sequence.
        public Sequence Append(Tween tween)
        {
            Host.ticks.Remove(tween.Tick);
            parts.Add(tween);
            duration += tween.duration;
            return this;
        }

        public Sequence SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            return this;
        }

        /// <summary>
        /// The ease is ignored here, unlike DOTween, which applies it to the sequence's whole
        /// timeline.
        /// </summary>
        public Sequence SetEase(Ease ease) => this;

        internal override bool Goto(float time)
        {
            bool done = loops >= 0 && time >= duration * loops;
            float local = done ? duration : time % duration;
            float start = 0;
            foreach (Tween part in parts)
            {
                if (local >= start)
                {
                    part.apply(Mathf.Clamp01((local - start) / part.duration));
                }
                start += part.duration;
            }
            return done;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => (Sequence)new Sequence().Play();
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return new Tween { duration = delay, onComplete = callback, ignoreTimeScale = ignoreTimeScale }.Play();
        }
    }

    public static class ShortcutExtensions
    {
        // Starts from the colour the material has when the tween first plays.
        public static Tween DOColor(this Material target, Color endValue, float duration)
        {
            Color from = target.color;
            bool started = false;
            return new Tween
            {
                duration = duration,
                apply = t =>
                {
                    if (!started)
                    {
                        from = target.color;
                        started = true;
                    }
                    target.color = Color.Lerp(from, endValue, t);
                }
            }.Play();
        }
    }
}
