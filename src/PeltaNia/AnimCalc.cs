/*
 * Converts position values given in pixels or percent into world coordinates through the active
 * camera, and linearly interpolates keyframed floats, vectors, rotations, positions and colours.
 * PositonNormalize rewrites a keyframe list in place so every key holds a "px" world position,
 * keeping any "reset" marker. Each Eval overload reads the list's Index and Progress and blends
 * from the key before Index to the key at Index. At Index 0 the first key's value is returned
 * unchanged.
 */
using UnityEngine;
using System;

namespace PeltaNia
{
    public static class AnimCalc
    {
        /// <summary>
        /// For "px", Location goes through ScreenToWorldPoint and is then shifted by the world
        /// point of the screen's top-right corner. For "%", a pixel size is converted to world
        /// units, doubled, scaled by localScale and multiplied by Location as percentages. For any
        /// other Type, x and y stay 0. The result's z is always the object's current z.
        /// </summary>
        public static Vector3 GetWorldPosition(PositionValue pos, GameObject go)
        {
            //戻り値
            Vector3 ret = new Vector3();

            Vector3 currentPos = go.transform.position;
            var worldScale = go.transform.localScale;
            // Uses the engine's camera when one is registered, otherwise Camera.main.
            Camera cameraObj = EngineControler.EngineCamera == null ? Camera.main : EngineControler.EngineCamera.Camera;
            //カメラでの左端、下端を割り出してオフセットにする
            Vector3 offset = cameraObj.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

            if (pos.Type == "px")
            {
                //長さ指定はワールド座標に変換
                ret = cameraObj.ScreenToWorldPoint(pos.Location);

                //オフセットした位置に
                ret.x += offset.x;
                // The corner offset is added to x, while y has the offset added and the sum
                // negated, so y runs opposite to the world y axis.
                ret.y = -(ret.y + offset.y);
                ret.z = 0;
            }
            else if (pos.Type == "%")
            {
                Rect area;
                if(go != null)
                {
                    // Percentages are taken of the sprite's pixel rect, not of the screen.
                    area = go.GetComponent<SpriteRenderer>().sprite.rect;
                }
                else
                {
                    area = new Rect(0, 0, Screen.width, Screen.height);
                }
                // Example: if the world point of the area is x=4 and localScale.x is 1.5, screen.x
                // becomes 4*2*1.5=12, and a Location.x of 50 gives ret.x=6.
                Vector3 screen = cameraObj.ScreenToWorldPoint(new Vector3(area.width, area.height, 0));
                screen.x = screen.x * 2 * worldScale.x;
                screen.y = screen.y * 2 * worldScale.y;

                //割合計算
                ret = new Vector3(screen.x * pos.Location.x / 100, screen.y * pos.Location.y / 100);
                ret.y = -ret.y;
                ret.z = 0;
            }

            //タイプ指定は行わない
            ret.z = currentPos.z;


            // The z of 0 set in each branch is overwritten above, so the object keeps its depth.
            return ret;
        }


        /// <summary>
        /// Converts each key to world coordinates typed "px". The keys passed in are changed in
        /// place, and original itself is returned.
        /// </summary>
        public static AnimKeyframes<PositionValue> PositonNormalize(AnimKeyframes<PositionValue> original, GameObject go)
        {
            // Keys are replaced one by one in the list passed in, so the caller's keyframes change
            // too.
            for (int i = 0; i < original.Keys.Count; i++)
            {
                // The type is read before the key is overwritten, because the new PositionValue is
                // always typed "px".
                bool reset = original.Keys[i].Value.Type == "reset";

                Vector3 pos = GetWorldPosition(original.Keys[i].Value, go);
                original.Keys[i].Value = new PositionValue(pos, "px");
                if (reset)
                {
                    // The location stays converted; only the type marker is restored.
                    original.Keys[i].Value.Type = "reset";
                }
             
            }
            return original;
        }

        /// <summary>
        /// Linear blend with percent not clamped: start 2, end 6, percent 0.25 gives 2+4*0.25=3;
        /// percent 1.5 gives 8.
        /// </summary>
        public static float Eval(float start, float end, float percent)
        {
            return start + ((end - start) * percent);
        }

        /// <summary>
        /// Index names the key being approached, so the blend runs from Keys[Index-1] to
        /// Keys[Index]; Index 0 has no previous key and returns the first value.
        /// </summary>
        public static float Eval(AnimKeyframes<float> anim)
        {
            if (anim.Index == 0) return anim.Keys[anim.Index].Value;

            return Eval(anim.Keys[anim.Index - 1].Value,
                        anim.Keys[anim.Index].Value,
                        anim.Progress);
        }

        public static Vector3 Eval(AnimKeyframes<Vector3> anim)
        {
            if (anim.Index == 0) return anim.Keys[anim.Index].Value;

            float x = Eval(anim.Keys[anim.Index - 1].Value.x,
                        anim.Keys[anim.Index].Value.x,
                        anim.Progress);
            float y = Eval(anim.Keys[anim.Index - 1].Value.y,
                        anim.Keys[anim.Index].Value.y,
                        anim.Progress);
            float z = Eval(anim.Keys[anim.Index - 1].Value.z,
                        anim.Keys[anim.Index].Value.z,
                        anim.Progress);

            // A relative key scales the blended vector componentwise by Start: blended (2,1,1)
            // with Start (3,4,5) gives (6,4,5).
            if (anim.Keys[anim.Index].Relative)
            {
                return new Vector3(x * anim.Start.x, y * anim.Start.y, z * anim.Start.z);
            }
            return new Vector3(x, y, z);
        }

        public static RotationValue Eval(AnimKeyframes<RotationValue> anim)
        {
            if (anim.Index == 0) return anim.Keys[anim.Index].Value;

            float angle = Eval(anim.Keys[anim.Index - 1].Value.Angle,
                        anim.Keys[anim.Index].Value.Angle,
                        anim.Progress);
            
            // Only Angle is interpolated; Pivot and Axis jump straight to the target key's values.
            return new RotationValue()
            {
                Pivot = anim.Keys[anim.Index].Value.Pivot,
                Axis = anim.Keys[anim.Index].Value.Axis,
                Angle = angle
            };
        }

        public static PositionValue Eval(AnimKeyframes<PositionValue> anim)
        {
            if (anim.Index == 0) return anim.Keys[anim.Index].Value;

            float x = Eval(anim.Keys[anim.Index - 1].Value.Location.x,
                        anim.Keys[anim.Index].Value.Location.x,
                        anim.Progress);
            float y = Eval(anim.Keys[anim.Index - 1].Value.Location.y,
                        anim.Keys[anim.Index].Value.Location.y,
                        anim.Progress);
            float z = Eval(anim.Keys[anim.Index - 1].Value.Location.z,
                        anim.Keys[anim.Index].Value.Location.z,
                        anim.Progress);
            // The result carries the target key's Type.
            return new PositionValue(new Vector3(x, y, 0), anim.Keys[anim.Index].Value.Type);
        }

        public static Color Eval(AnimKeyframes<Color32> anim)
        {
            if (anim.Index == 0) return anim.Keys[anim.Index].Value;

            // Color32 converts to Color with channels in 0..1, so blending is done in floats: red
            // 0 to 255 at Progress 0.5 gives 0.5.
            Color start = anim.Keys[anim.Index - 1].Value;
            Color end = anim.Keys[anim.Index].Value;
            float r = Eval(start.r, end.r, anim.Progress);
            float g = Eval(start.g, end.g, anim.Progress);
            float b = Eval(start.b, end.b, anim.Progress);
            float a = Eval(start.a, end.a, anim.Progress);
            return new Color(r, g, b, a);
        }
    }
}
