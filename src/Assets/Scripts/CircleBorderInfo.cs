using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Circles drawn on the ground by the shaders (e.g. the throwing ranges at the garbage can): set them, then hand the first ones to the shaders.
/// </summary>
public static class CircleBorderInfo
{
    private struct Circle
    {
        public Vector3 position;
        public float radius;
        public Color color;
        public float size;
    }

    private static readonly List<Circle> circles = new List<Circle>();

    public static void SetCircleBorder(uint index, Vector3 position, float radius, Color color, float size)
    {
        while (circles.Count <= index)
            circles.Add(default);
        circles[(int)index] = new Circle { position = position, radius = radius, color = color, size = size };
    }

    public static float GetCircleRadius(uint index) => index < circles.Count ? circles[(int)index].radius : 0f;

    public static void RefreshCircleBorder(int count)
    {
        Shader.SetGlobalFloat("_CircleBorderCount", count);
        for (var i = 0; i < count; i++)
        {
            var circle = i < circles.Count ? circles[i] : default;
            Shader.SetGlobalVector("_CircleBorder" + i, new Vector4(circle.position.x, circle.position.y, circle.position.z, circle.radius));
            Shader.SetGlobalColor("_CircleBorderColor" + i, circle.color);
            Shader.SetGlobalFloat("_CircleBorderSize" + i, circle.size);
        }
    }
}
