/*
 * Static math helpers: thin wrappers over UnityEngine.Mathf, plus routines for rounding and number
 * formatting, 2D angles and bounds, easing curves, stepwise point movement and renderer bounds.
 * All of them are stateless except GetRendererLocalBounds, which moves a transform during the call
 * and then puts it back.
 */
using UnityEngine;

namespace Zalrarix
{
    public class Mathf
    {
        public const float Deg2Rad = UnityEngine.Mathf.Deg2Rad;

        public static float Abs(float value) { return UnityEngine.Mathf.Abs(value); }
        public static int Abs(int value) { return UnityEngine.Mathf.Abs(value); }
        public static float Clamp(float value, float min, float max) { return UnityEngine.Mathf.Clamp(value, min, max); }
        public static float Lerp(float a, float b, float t) { return UnityEngine.Mathf.Lerp(a, b, t); }
        public static float Sqrt(float value) { return UnityEngine.Mathf.Sqrt(value); }
        public static float Pow(float value, float power) { return UnityEngine.Mathf.Pow(value, power); }
        public static float Cos(float value) { return UnityEngine.Mathf.Cos(value); }
        public static float Sin(float value) { return UnityEngine.Mathf.Sin(value); }
        public static float Tan(float value) { return UnityEngine.Mathf.Tan(value); }

        /// <summary>
        /// Returns the half-away-from-zero integer result from RoundToInt as a float.
        /// </summary>
        public static float Round(float value)
        {
            return RoundToInt(value);
        }

        /// <summary>
        /// Halves round away from zero: 2.5 gives FloorToInt(3.0) = 3, -2.5 gives CeilToInt(-3.0) =
        /// -3, and 2.4 gives 2.
        /// </summary>
        public static int RoundToInt(float value)
        {
            if (value < 0.0f)
            {
                return UnityEngine.Mathf.CeilToInt(value - 0.5f);
            }
            return UnityEngine.Mathf.FloorToInt(value + 0.5f);
        }

        /// <summary>
        /// Scales by 10^digits, rounds and scales back: 1.2345 with 2 digits gives 123.45, then
        /// 123, then 1.23. Zero or negative digits round to a whole number, and float precision can
        /// leave the result slightly off the decimal value.
        /// </summary>
        public static float RoundFloatToDigits(float value, int digits)
        {
            if (digits <= 0)
            {
                return Round(value);
            }

            float powValue = UnityEngine.Mathf.Pow(10f, digits);

            return Round(value * powValue) / powValue;
        }

        /// <summary>
        /// Cuts, rather than rounds, the printed fractional part to the given digits and drops
        /// trailing zeros. 3.14159 with 3 digits gives "3.141"; 1.05 with 1 digit leaves "0", which
        /// is stripped, giving "1". Text with no decimal separator comes back as printed.
        /// </summary>
        public static string GetRoundedFloatToDigitsString(float value, int digits)
        {
            string sSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            // The separator comes from the current culture, the same one ToString uses, so the
            // split also works where a comma is printed.
            string[] sSplits = value.ToString().Split(sSeparator);
            if (sSplits.Length < 1)
            {
                return "0";
            }

            if (sSplits.Length == 1)
            {
                return sSplits[0];
            }

            string sLastString = sSplits[1];
            if (sLastString.Length > digits)
            {
                sLastString = sLastString.Substring(0, digits);
            }

            char _char = '0';
            for (int i = sLastString.Length - 1; i >= 0; i--)
            {
                if (sLastString[i] != _char)
                {
                    break;
                }
                sLastString = sLastString.Substring(0, i);
            }

            if (sLastString.Length == 0)
            {
                return sSplits[0];
            }

            return sSplits[0] + sSeparator + sLastString;
        }

        // Returns the angle of the continuation of a direction (vector2) 
        public static float AngleVector2(Vector2 start, Vector2 end)
        {
            Vector2 vDir = (end - start);
            vDir.Normalize();

            // Atan2 gives -180 to 180 degrees with 0 along +x, and the loops shift that into [0,
            // 360): a direction of (0, -1) gives -90, then 270.
            float fAngle = UnityEngine.Mathf.Atan2(vDir.y, vDir.x) * 180.0f / UnityEngine.Mathf.PI;
            while (fAngle >= 360.0f)
            {
                fAngle -= 360.0f;
            }
            while (fAngle < 0.0f)
            {
                fAngle += 360.0f;
            }

            return fAngle;
        }

        // Intersects method for Unity 2D bounds
        public static bool IntersectsBounds2D(Bounds a, Bounds b)
        {
            // Only x and y are compared, and boxes that merely touch at an edge count as not
            // intersecting.
            if (a.max.y <= b.min.y ||
                b.max.y <= a.min.y ||
                a.max.x <= b.min.x ||
                b.max.x <= a.min.x)
            {
                return false;
            }
            return true;
        }

        // Polar offset for Vector2
        public static Vector2 PolarOffset(Vector2 origin, float distance, float angle)
        {
            // The angle is in degrees, measured from +x toward +y: distance 2 at 90 degrees from
            // (1, 1) gives (1, 3).
            float fX = origin.x + distance * UnityEngine.Mathf.Cos(angle * UnityEngine.Mathf.Deg2Rad);
            float fY = origin.y + distance * UnityEngine.Mathf.Sin(angle * UnityEngine.Mathf.Deg2Rad);

            return new Vector2(fX, fY);
        }

        // EaseIn
        public static float EaseInAlpha(float alpha)
        {
            // After clamping to [0, 1] it computes 1 − (1 − a)², which rises fast and flattens at
            // the end: 0.5 gives 0.75.
            alpha = UnityEngine.Mathf.Clamp(alpha, 0.0f, 1.0f);

            float fAlpha2 = 1.0f - alpha;
            alpha = 1.0f - fAlpha2 * fAlpha2;

            return alpha / 1.0f;
        }

        // Ease Out
        public static float EaseOutAlpha(float alpha)
        {
            // Plain a² after clamping, with a slow start: 0.5 gives 0.25.
            alpha = UnityEngine.Mathf.Clamp(alpha, 0.0f, 1.0f);

            alpha = (alpha * alpha) / 1.0f;

            return alpha;
        }

        // EaseIn by sin/cos
        public static float EaseInAlphaByRadius(float alpha)
        {
            alpha = UnityEngine.Mathf.Clamp(alpha, 0.0f, 1.0f);

            // Equal to sin(a·90°): 0.5 gives about 0.707.
            return UnityEngine.Mathf.Cos((1.0f - alpha) * 90.0f * UnityEngine.Mathf.Deg2Rad);
        }


        // EaseOut by sin/cos
        public static float EaseOutAlphaByRadius(float alpha)
        {
            alpha = UnityEngine.Mathf.Clamp(alpha, 0.0f, 1.0f);

            float fAlphaSin = alpha * 90.0f;

            // 1 − cos(a·90°): 0.5 gives about 0.293.
            return 1.0f - UnityEngine.Mathf.Cos((fAlphaSin) * UnityEngine.Mathf.Deg2Rad);
        }

        // EaseInOut by sin/cos
        public static float EaseInOutAlphaByRadius(float alpha)
        {
            alpha = UnityEngine.Mathf.Clamp(alpha, 0.0f, 1.0f);

            float fAlphaSin = ((1.0f - alpha) * 180.0f);
            // Half a cosine wave from 0 to 1: a = 0 gives 0.5·cos 180° + 0.5 = 0, a = 0.5 gives
            // 0.5, and a = 0.25 gives about 0.146.
            return 0.5f * UnityEngine.Mathf.Cos((fAlphaSin) * UnityEngine.Mathf.Deg2Rad) + 0.5f;
        }

        // Bounce at the end of "range" lenght defined by bounceStart to 1.0f
        public static float EaseInAlphaWithBounce(float alpha, float bounceStart = 0.75f)
        {
            // Eases first, then scales so the eased value reaches 1 at bounceStart, overshoots,
            // and comes back to 1 at the end. With the default 0.75, eased 0.75 maps to 1, eased
            // 0.875 peaks at 1.1667, eased 0.9375 gives 1.25 − 0.25·0.5 = 1.125, and eased 1 gives
            // 1.333 − 0.333 = 1. A bounceStart at or below 0.0001, or above 0.9999, returns the
            // plain ease.
            alpha = EaseInAlpha(alpha);

            float fPrecision = 0.0001f;
            if (bounceStart <= fPrecision || bounceStart > 1.0f - fPrecision)
                return alpha;

            float fBounceLen = (1.0f - bounceStart) * 0.5f;
            float fBounceStart = bounceStart + fBounceLen;

            float alphaBounce = alpha - fBounceStart;

            alpha /= bounceStart;

            float min = (alpha - 1.0f);

            if (alphaBounce > 0.0f)
            {
                alpha -= (min * (alphaBounce / fBounceLen));
            }

            return alpha;
        }

        // Gets renderer bounds in local mesh transform space
        public static Bounds GetRendererLocalBounds(Renderer renderer)
        {
            // The parent, or the renderer's own transform when it has no parent, is taken out of
            // the hierarchy and placed at the origin with no rotation. The renderer's world bounds
            // are read there, giving an axis-aligned box in that transform's frame. Parent scale
            // is set to one for the read; without a parent, the renderer's own scale still
            // applies.
            Transform parentTransform = renderer.transform.parent;
            bool bAdjustingParent = true;
            if (parentTransform == null)
            {
                parentTransform = renderer.transform;
                bAdjustingParent = false;
            }

            Transform parentParent = parentTransform.parent;
            Vector3 vPosition = parentTransform.localPosition;
            Quaternion quatRotation = parentTransform.localRotation;
            Vector3 vScale = parentTransform.localScale;

            parentTransform.parent = null;
            parentTransform.position = Vector3.zero;
            parentTransform.rotation = Quaternion.identity;
            if (bAdjustingParent)
            {
                parentTransform.localScale = Vector3.one;
            }

            Bounds bounds = renderer.bounds;

            // The parent is restored before the local values, because assigning parent keeps the
            // world pose and changes the locals; setting the locals afterwards puts the saved ones
            // back exactly.
            parentTransform.parent = parentParent;
            parentTransform.localPosition = vPosition;
            parentTransform.localRotation = quatRotation;
            parentTransform.localScale = vScale;

            return bounds;
        }

        // Moves a point towards another by linear interpolation, with ease in by adding a constant distance and option float for max distance
        public static bool LerpPoint(out Vector2 result, Vector2 point1, Vector2 point2, float lerp, float easeInDistance, float maxDistance)
        {
            // result starts as point2, so both early returns hand back point2; only the final path
            // changes it.
            result = new Vector2(point2.x, point2.y);

            if (lerp <= 0.001f)
            {
                return false;
            }

            Vector2 end = (result - point1);
            if (end.magnitude <= 0.01f)
            {
                return true;
            }

            // Step = direction capped to maxDistance, plus easeInDistance along the direction,
            // times lerp. From (0, 0) to (10, 0) with max 4, ease-in 2 and lerp 0.5: (10, 0) is
            // capped to (4, 0), becomes (6, 0) with the ease-in, and (3, 0) after halving. Since 3
            // < 10, the result is (3, 0) and false. A step longer than the remaining distance
            // returns true with result at point2.
            Vector2 dist = new Vector2(end.x, end.y);

            // Resize by max dist
            if (maxDistance > 0.01f && dist.magnitude > maxDistance)
            {
                float resize = (maxDistance) / dist.magnitude;
                dist.x *= resize;
                dist.y *= resize;
            }

            // Add ease in
            if (easeInDistance > 0.01f)
            {
                Vector2 easeIn = (end.normalized);
                easeIn.x *= easeInDistance;
                easeIn.y *= easeInDistance;

                dist.x += easeIn.x;
                dist.y += easeIn.y;
            }

            // Get lerp distance
            dist.x *= lerp;
            dist.y *= lerp;

            // if lerp is larger than distance
            if (dist.magnitude > end.magnitude)
                return true;

            result.x = point1.x + dist.x;
            result.y = point1.y + dist.y;

            // not finished
            return false;
        }

        // Gets fractional value based on reference value, (start + length).
        // Return 0.0f if reference is below start, 1.0f if reference is above start + length, otherwise, 0.0f - 1.0f
        public static float GetAlphaFromReference(float reference, float start, float length)
        {
            // Works on a 0 to 1 reference scale: start is clamped up to 0 and the window is cut
            // off at 1. Reference 0.5 with start 0.2 and length 0.5 gives 0.3 / 0.5 = 0.6. Start
            // 0.8 with length 0.5 becomes the window 0.8 to 1.0, so reference 0.9 gives 0.5.
            if (length <= 0)
            {
                return 1.0f;
            }
            if (start >= 1.0f)
            {
                return 1.0f;
            }
            if (start < 0.0f)
            {
                start = 0.0f;
            }

            if (start + length >= 1.0f)
            {
                length = 1.0f - start;
                if (length <= 0.0f)
                {
                    return 1.0f;
                }
            }

            float dist = reference - start;
            if (dist < 0.0f)
            {
                return 0.0f;
            }
            if (dist > length)
            {
                return 1.0f;
            }
            return (dist / length);
        }

        public static Vector3 NearestPointOnFiniteLine(Vector3 start, Vector3 end, Vector3 point)
        {
            Vector3 direction = (end - start);
            float length = direction.magnitude;
            direction.Normalize();

            // Projects the point onto the segment's direction and clamps to [0, length], so points
            // beyond either end map to that end. When start equals end, the direction is zero and
            // start is returned.
            float distance = Vector3.Dot(point - start, direction);
            distance = UnityEngine.Mathf.Clamp(distance, 0f, length);

            return start + direction * distance;
        }
    }
}
