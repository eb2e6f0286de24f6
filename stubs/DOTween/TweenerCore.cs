// Stand-in for DOTween (DG.Tweening.Core, DG.Tweening.Plugins.Options): getter/setter value tweens.
using System;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// Getter/setter tweens: Setup takes the start value from the getter, and SetValue writes start
    /// plus change times k through the setter. The option structs' fields are not read here.
    /// </summary>
    public struct FloatOptions { public bool snapping; }
    public struct VectorOptions { public bool snapping; }
    public struct ColorOptions { public bool alphaOnly; }
    public struct NoOptions { }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue, endValue, changeValue;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        internal bool snapping;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        T2 Current => (T2)(object)getter();

        internal override void Setup()
        {
            if (!fromDone)
            {
                startValue = Current;
                if (isRelative) endValue = ValueOps<T2>.Add(startValue, endValue);
            }
            changeValue = ValueOps<T2>.Sub(endValue, startValue);
        }

        internal override void SetValue(float k)
        {
            T2 v = ValueOps<T2>.Eval(startValue, changeValue, k);
            if (snapping) v = ValueOps<T2>.Round(v);
            setter((T1)(object)v);
        }

        internal override void DoFrom(bool relative)
        {
            if (started) return;
            T2 cur = Current;
            startValue = relative ? ValueOps<T2>.Add(cur, endValue) : endValue;
            endValue = cur;
            fromDone = true;
            setter((T1)(object)startValue);
        }
    }

    /// <summary>
    /// Only float, int, Vector3 and Color are handled; for any other type the delegates stay null,
    /// unlike DOTween, which has plugins for more types such as Vector2 and Quaternion.
    /// </summary>
    internal static class ValueOps<T>
    {
        internal static readonly Func<T, T, T> Add, Sub;
        internal static readonly Func<T, T, float, T> Eval;
        internal static readonly Func<T, T> Round;

        static ValueOps()
        {
            object add = null, sub = null, eval = null, round = null;
            if (typeof(T) == typeof(float))
            {
                add = (Func<float, float, float>)((a, b) => a + b);
                sub = (Func<float, float, float>)((a, b) => a - b);
                eval = (Func<float, float, float, float>)((s, c, k) => s + c * k);
                round = (Func<float, float>)(v => (float)Math.Round(v));
            }
            else if (typeof(T) == typeof(int))
            {
                add = (Func<int, int, int>)((a, b) => a + b);
                sub = (Func<int, int, int>)((a, b) => a - b);
                eval = (Func<int, int, float, int>)((s, c, k) => (int)Math.Round(s + c * (double)k));
                round = (Func<int, int>)(v => v);
            }
            else if (typeof(T) == typeof(Vector3))
            {
                add = (Func<Vector3, Vector3, Vector3>)((a, b) => a + b);
                sub = (Func<Vector3, Vector3, Vector3>)((a, b) => a - b);
                eval = (Func<Vector3, Vector3, float, Vector3>)((s, c, k) => s + c * k);
                round = (Func<Vector3, Vector3>)(v => new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)));
            }
            else if (typeof(T) == typeof(Color))
            {
                add = (Func<Color, Color, Color>)((a, b) => a + b);
                sub = (Func<Color, Color, Color>)((a, b) => a - b);
                eval = (Func<Color, Color, float, Color>)((s, c, k) => s + c * k);
                round = (Func<Color, Color>)(v => v);
            }
            Add = (Func<T, T, T>)add;
            Sub = (Func<T, T, T>)sub;
            Eval = (Func<T, T, float, T>)eval;
            Round = (Func<T, T>)round;
        }
    }
}
