/*
 * Static helpers shared across gameplay code: curve evaluation, parabolic movement coroutines,
 * facing and angle clamping, random picks, scene-independent coroutines, layer masks and material
 * lookups. The movement coroutines build on ParabolaPoint, and the texture helpers combine
 * GetTextureIndex with GetTexture to find the texture under a point. StartGlobalCoroutine lazily
 * creates one persistent host object that all static coroutines share. Most helpers are pure
 * functions of their arguments; the exceptions are the runner and the cached yield instructions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Utilities
{
    public delegate void Call();

    /// <summary>
    /// Groups several textures under one value; GenerateDict flattens these groups into a texture
    /// lookup.
    /// </summary>
    [System.Serializable]
    public sealed class TextureMapping<T>
    {
        public Texture[] textures;
        public T value;
    }

    /// <summary>
    /// Shared yield instructions, so coroutines can yield them repeatedly without creating new
    /// ones.
    /// </summary>
    public static readonly WaitForFixedUpdate yieldFixedUpdate = new WaitForFixedUpdate();
    public static readonly WaitForSeconds yieldSecond = new WaitForSeconds(1f);

    #region Curves

    /// <summary>The point at time t on the parabola that starts at start, passes middle at t = 0.5 and ends at end.</summary>
    public static Vector3 ParabolaPoint(float t, Vector3 start, Vector3 middle, Vector3 end)
    {
        // The coefficients make the quadratic hit all three points: t = 0 gives start, t = 1 gives
        // end, and t = 0.5 gives middle. With scalars 0, 1 and 0, t = 0.25 gives 4·0.25 − 4·0.0625
        // = 0.75.
        Vector3 linear = 4f * middle - 3f * start - end;
        Vector3 square = 2f * start + 2f * end - 4f * middle;
        return start + linear * t + square * (t * t);
    }

    public static Vector3 BezierPoint(float t, Vector3 start, Vector3 control1, Vector3 control2, Vector3 end)
    {
        float u = 1f - t;
        // Standard cubic Bernstein form: t = 0 gives start, t = 1 gives end, and the controls pull
        // the curve without being passed through.
        return u * u * u * start
            + 3f * u * u * t * control1
            + 3f * u * t * t * control2
            + t * t * t * end;
    }

    /// <summary>Points of the centripetal Catmull-Rom segment from points[index] to points[index + 1] (the points form a loop).</summary>
    public static List<Vector3> FillCatmullRom(Vector3[] points, int index, uint accuracy, float alpha)
    {
        var result = new List<Vector3>();
        int count = points.Length;
        // An empty point array or zero accuracy yields an empty list rather than an exception.
        if (count == 0 || accuracy == 0)
        {
            return result;
        }

        // Neighbours wrap around the array, so with four points and index 0 the previous point is
        // points[3].
        Vector3 p0 = points[Wrap(index - 1, count)];
        Vector3 p1 = points[Wrap(index, count)];
        Vector3 p2 = points[Wrap(index + 1, count)];
        Vector3 p3 = points[Wrap(index + 2, count)];

        // Raising the squared distance to alpha / 2 gives distance to the power alpha; alpha 0.5
        // makes the parametrisation centripetal.
        float t0 = 0f;
        float t1 = KnotInterval(t0, p0, p1, alpha);
        float t2 = KnotInterval(t1, p1, p2, alpha);
        float t3 = KnotInterval(t2, p2, p3, alpha);

        // Starting at step 1 leaves out p1 and ends exactly on p2, so consecutive segments join
        // without duplicate points.
        for (uint step = 1; step <= accuracy; step++)
        {
            float t = Mathf.Lerp(t1, t2, (float)step / accuracy);

            // Barry–Goldman pyramid: three blends between neighbours, then two, then one, each
            // over its own knot interval.
            Vector3 a1 = Blend(p0, p1, t0, t1, t);
            Vector3 a2 = Blend(p1, p2, t1, t2, t);
            Vector3 a3 = Blend(p2, p3, t2, t3, t);

            Vector3 b1 = Blend(a1, a2, t0, t2, t);
            Vector3 b2 = Blend(a2, a3, t1, t3, t);

            result.Add(Blend(b1, b2, t1, t2, t));
        }
        return result;
    }

    private static int Wrap(int index, int count)
    {
        // C# remainder keeps the dividend's sign, so −1 % 4 is −1; adding count and taking the
        // remainder again gives 3.
        return ((index % count) + count) % count;
    }

    private static float KnotInterval(float t, Vector3 from, Vector3 to, float alpha)
    {
        float interval = Mathf.Pow((to - from).sqrMagnitude, alpha * 0.5f);
        // The minimum step keeps knots strictly increasing, so Blend never divides by zero when
        // two points coincide.
        return t + (interval > 0.0001f ? interval : 0.0001f);
    }

    private static Vector3 Blend(Vector3 a, Vector3 b, float ta, float tb, float t)
    {
        // Linear interpolation over the knot interval: t = ta gives a, t = tb gives b, and values
        // outside extrapolate.
        return (tb - t) / (tb - ta) * a + (t - ta) / (tb - ta) * b;
    }

    #endregion

    #region Movement

    public static IEnumerator ParabolaMovement(Transform transform, OffsetTransform target, Vector3 height, float duration)
    {
        return ParabolaMoving(transform, target, height, duration, false);
    }

    public static IEnumerator UnscaledParabolaMovement(Transform transform, OffsetTransform target, Vector3 height, float duration)
    {
        return ParabolaMoving(transform, target, height, duration, true);
    }

    /// <summary>
    /// Duration comes from the straight distance at the start, so distance 10 at velocity 5 takes 2
    /// seconds. A velocity of zero or less gives duration 0; the loop is then skipped and the
    /// object snaps to the goal.
    /// </summary>
    public static IEnumerator VelocityParabolaMovement(Transform transform, OffsetTransform target, Vector3 height, float velocity)
    {
        float distance = Vector3.Distance(transform.position, target.position);
        float duration = velocity > 0f ? distance / velocity : 0f;
        return ParabolaMoving(transform, target, height, duration, false);
    }

    private static IEnumerator ParabolaMoving(Transform transform, OffsetTransform target, Vector3 height, float duration, bool unscaled)
    {
        // The start is fixed once; only the goal follows the target while the flight runs.
        Vector3 start = transform.position;
        Vector3 goal = target.position;
        float time = 0f;
        while (time < duration)
        {
            // A destroyed moving transform ends the coroutine quietly.
            if (!transform)
            {
                yield break;
            }
            // keep the last goal when the target was destroyed on the way
            if (ReferenceEquals(target.transform, null) || target.transform)
            {
                goal = target.position;
            }
            // The peak lies at the midpoint raised by height, so the arc's top moves along with a
            // moving goal.
            transform.position = ParabolaPoint(time / duration, start, (start + goal) / 2f + height, goal);

            yield return null;
            // Time advances after the yield, so the first frame places the object at exactly the
            // start.
            time += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        }

        // The loop exits before t reaches 1, so this final step puts the object exactly on the
        // goal.
        if (transform)
        {
            if (ReferenceEquals(target.transform, null) || target.transform)
            {
                goal = target.position;
            }
            transform.position = goal;
        }
    }

    public static void Teleport(Transform transform, Transform goal)
    {
        transform.position = goal.position;
        transform.rotation = goal.rotation;
    }

    public static float JumpForce(float height, float gravity)
    {
        // Launch speed v = √(2·g·h): height 2 with gravity −9.81 gives about 6.26. The sign of
        // gravity is ignored and negative heights count as 0.
        return Mathf.Sqrt(2f * Mathf.Abs(gravity) * Mathf.Max(0f, height));
    }

    /// <summary>The part of a distance that is closed in deltaTime when half of it is closed every 1 / strength seconds.</summary>
    public static float HalfTimeFactor(float strength, float deltaTime)
    {
        // Frame-rate independent smoothing: strength 2 over 0.5 s closes half the gap, and two
        // steps of 0.25 s each close about 29%, which also leaves half.
        return 1f - Mathf.Pow(0.5f, strength * deltaTime);
    }

    public static Vector3 ComputeKnockback(Vector3 direction, Vector2 strength, Vector3 up)
    {
        // The direction is flattened onto the plane normal to up; a direction parallel to up
        // flattens to zero, leaving only the vertical push strength.y.
        Vector3 horizontal = Vector3.ProjectOnPlane(direction, up).normalized;
        return horizontal * strength.x + up.normalized * strength.y;
    }

    /// <summary>Torque that tips the up axis into the knock direction.</summary>
    public static Vector3 ComputeDirectionalRotation(Vector3 direction, float strength, Vector3 up)
    {
        Vector3 horizontal = Vector3.ProjectOnPlane(direction, up).normalized;
        // By the right-hand rule, turning about up × horizontal tips up towards horizontal; for a
        // nonzero up and a nonzero flattened direction, its length is strength.
        return Vector3.Cross(up.normalized, horizontal) * strength;
    }

    #endregion

    #region Rotation

    /// <summary>Turns the transform to look into direction, by at most offsetAngle degrees when useMaxRotation is set.
    /// Returns whether the direction was within offsetAngle.</summary>
    public static bool LookDirection(Transform transform, Vector3 direction, Vector3 up, float offsetAngle, bool useMaxRotation = true)
    {
        // A near-zero direction leaves the rotation untouched and reports false.
        if (direction.sqrMagnitude < 0.000001f)
        {
            return false;
        }

        Quaternion goal = Quaternion.LookRotation(direction, up);
        // The angle is measured before turning, so with the step limited to offsetAngle, true
        // means this call reached the goal.
        float angle = Quaternion.Angle(transform.rotation, goal);
        transform.rotation = useMaxRotation ? Quaternion.RotateTowards(transform.rotation, goal, offsetAngle) : goal;
        return angle <= offsetAngle;
    }

    public static bool LookPosition(Transform transform, Vector3 position, float offsetAngle, bool useMaxRotation = true)
    {
        // Horizontal facing is taken against world up.
        return LookDirection(transform, position - transform.position, Vector3.up, offsetAngle, useMaxRotation);
    }

    /// <summary>Clamps angle into the arc that goes from min up to max (degrees, wrapping at 360).</summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        // Works on the arc length counted up from min. Example: min 350 and max 10 give range 20;
        // angle 5 lies 15 past min and is returned unchanged. Angle 30 lies 40 past min, is nearer
        // 10 than 350, and returns 10; on a tie, min wins.
        float range = Wrap360(max - min);
        if (Wrap360(angle - min) <= range)
        {
            return angle;
        }
        return AngleDistance(angle, min) <= AngleDistance(angle, max) ? min : max;
    }

    private static float Wrap360(float angle)
    {
        // Using Floor keeps negatives right: −30 becomes 330.
        return angle - Mathf.Floor(angle / 360f) * 360f;
    }

    private static float AngleDistance(float a, float b)
    {
        float difference = Wrap360(a - b);
        // The shortest way around the circle, from 0 to 180 degrees.
        return difference > 180f ? 360f - difference : difference;
    }

    #endregion

    #region Random

    public static Vector3 RandomPosInCircle(Vector3 center, float radius, Vector3 forward, Vector3 right)
    {
        Vector2 point = Random.insideUnitCircle * radius;
        // The disc point's x goes along right and its y along forward; lengths of those vectors
        // stretch the circle into an ellipse.
        return center + forward * point.y + right * point.x;
    }

    public static T RandomElement<T>(IList<T> elements)
    {
        // The integer overload of Random.Range excludes the upper bound, so every index is
        // reachable; an empty list has no element to return.
        return elements[Random.Range(0, elements.Count)];
    }

    #endregion

    #region Timing

    private sealed class Runner : MonoBehaviour { }

    private static Runner runner;

    /// <summary>
    /// Runs a coroutine of a static helper on an object that lives across scenes.
    /// </summary>
    public static Coroutine StartGlobalCoroutine(IEnumerator routine)
    {
        // Unity's null check also catches a destroyed host, so a new one is made on demand;
        // DontDestroyOnLoad keeps the coroutines running through scene loads.
        if (!runner)
        {
            var host = new GameObject("Utilities");
            Object.DontDestroyOnLoad(host);
            runner = host.AddComponent<Runner>();
        }
        return runner.StartCoroutine(routine);
    }

    public static Coroutine InvokeDelayed(MonoBehaviour behaviour, Call call, float delay)
    {
        // The delay runs on behaviour, so Unity stops it when that object is destroyed or
        // deactivated; WaitForSeconds counts scaled time.
        return behaviour.StartCoroutine(Delayed(call, delay));
    }

    private static IEnumerator Delayed(Call call, float delay)
    {
        yield return new WaitForSeconds(delay);
        call();
    }

    #endregion

    #region Layers

    public static void SetLayer(GameObject gameObject, string layerName, bool withChildren)
    {
        int layer = LayerMask.NameToLayer(layerName);
        // NameToLayer gives −1 for an unknown name, which is logged and leaves the object
        // unchanged.
        if (layer < 0)
        {
            Debug.LogError("No layer " + layerName);
            return;
        }
        SetLayer(gameObject, layer, withChildren);
    }

    private static void SetLayer(GameObject gameObject, int layer, bool withChildren)
    {
        gameObject.layer = layer;
        if (!withChildren)
        {
            return;
        }
        // Recursion covers the whole hierarchy below, not only direct children.
        foreach (Transform child in gameObject.transform)
        {
            SetLayer(child.gameObject, layer, true);
        }
    }

    public static int GetLayerMask(string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        // An unknown layer gives an empty mask; layer 8 gives 256.
        return layer < 0 ? 0 : 1 << layer;
    }

    /// <summary>The layers that collide with the layer of gameObject.</summary>
    public static int GetColissionLayerMask(GameObject gameObject)
    {
        int layer = gameObject.layer;
        int mask = 0;
        // Scans all 32 layers of the physics collision matrix, setting a bit for each layer not
        // ignored against this object's layer.
        for (int other = 0; other < 32; other++)
        {
            if (!Physics.GetIgnoreLayerCollision(layer, other))
            {
                mask |= 1 << other;
            }
        }
        return mask;
    }

    #endregion

    #region Materials

    public static bool GetBool(Material material, int id)
    {
        // Bool properties are stored as shader floats: any nonzero value reads as true, and
        // writing stores 1 or 0.
        return material.GetFloat(id) != 0f;
    }

    public static void SetBool(Material material, int id, bool value)
    {
        material.SetFloat(id, value ? 1f : 0f);
    }

    /// <summary>The texture at textureIndex (0 main, 1 second, 2 third, 3 fourth) of the material.</summary>
    public static Texture GetTexture(Material material, int textureIndex, bool inRegion)
    {
        // The index chooses a property from the region-specific ID set; indexes outside 0 to 3
        // give null.
        ShaderID.RegionSpecific ids = inRegion ? ShaderID.inRegion : ShaderID.noRegion;
        switch (textureIndex)
        {
            case 0:
                return material.GetTexture(ids.mainTex);
            case 1:
                return material.GetTexture(ids.secondTex);
            case 2:
                return material.GetTexture(ids.thirdTex);
            case 3:
                return material.GetTexture(ids.fourthTex);
            default:
                return null;
        }
    }

    /// <summary>The index of the texture that dominates the material at textureCoord: read off the splat map
    /// (red, green, blue weigh the second, third and fourth texture, the rest the main one).</summary>
    public static int GetTextureIndex(Material material, Vector2 textureCoord)
    {
        // Materials without a splat map always count as showing their main texture.
        if (!material.IsKeywordEnabled("SPLATS_MAP"))
        {
            return 0;
        }

        Texture2D splatMap = material.GetTexture(ShaderID.noRegion.splatMap) as Texture2D;
        if (!splatMap)
        {
            return 0;
        }

        // Coordinates are wrapped into [0, 1) so tiled UVs still land on the map: u 1.25 on a
        // 512-wide map becomes pixel 128.
        float u = textureCoord.x - Mathf.Floor(textureCoord.x);
        float v = textureCoord.y - Mathf.Floor(textureCoord.y);
        int x = Mathf.Clamp((int)(u * splatMap.width), 0, splatMap.width - 1);
        int y = Mathf.Clamp((int)(v * splatMap.height), 0, splatMap.height - 1);
        Color splat = splatMap.GetPixel(x, y);

        int index = 0;
        // The main texture weighs what the three channels leave over. For the splat (0.2, 0.5,
        // 0.1), main has 0.2, red only ties it, green wins with 0.5 and blue loses, giving 2; ties
        // keep the lower index.
        float weight = 1f - splat.r - splat.g - splat.b;
        if (splat.r > weight)
        {
            index = 1;
            weight = splat.r;
        }
        if (splat.g > weight)
        {
            index = 2;
            weight = splat.g;
        }
        if (splat.b > weight)
        {
            index = 3;
        }
        return index;
    }

    public static Dictionary<Texture, T> GenerateDict<T>(TextureMapping<T>[] mappings)
    {
        var dict = new Dictionary<Texture, T>();
        // A null array, null entries and null or destroyed textures are skipped; a texture listed
        // twice keeps the later mapping's value.
        if (mappings == null)
        {
            return dict;
        }
        foreach (TextureMapping<T> mapping in mappings)
        {
            if (mapping == null || mapping.textures == null)
            {
                continue;
            }
            foreach (Texture texture in mapping.textures)
            {
                if (texture)
                {
                    dict[texture] = mapping.value;
                }
            }
        }
        return dict;
    }

    #endregion

    public static void Toggle(ref bool value)
    {
        value = !value;
    }
}
