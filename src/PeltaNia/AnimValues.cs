/*
 * Plain data holders for animation settings: a position with its unit type, a rotation around a
 * pivot and axis, and keyframe lists of generic keys. None of them has logic. Index and Progress
 * in AnimKeyframes default to 0, and Keys starts as an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PeltaNia
{
    // 位置 Typeは"px"、"%"、"reset"
    public class PositionValue
    {
        public Vector3 Location { get; set; }
        public string Type { get; set; }

        public PositionValue(Vector3 location, string type)
        {
            Location = location;
            Type = type;
        }
    }

    // 回転
    public class RotationValue
    {
        public Vector3 Pivot { get; set; }
        public Vector3 Axis { get; set; }
        public float Angle { get; set; }
    }

    // キー Relativeなら開始値に掛ける値
    public class AnimKey<T>
    {
        public T Value { get; set; }
        public bool Relative { get; set; }
    }

    /// <summary>
    /// キーフレーム Index-1番目からIndex番目のキーへProgressの割合で進む
    /// </summary>
    public class AnimKeyframes<T>
    {
        public List<AnimKey<T>> Keys { get; set; } = new List<AnimKey<T>>();
        public int Index { get; set; }
        public float Progress { get; set; }
        public T Start { get; set; }
    }
}
