/*
 * Stand-in for the game engine's UnityEngine types, not the engine: a frame counter that the host
 * advances, keys that the host holds, and a Graphics.DrawMesh that records each call instead of
 * rendering.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        LeftShift,
        LeftControl,
        LeftAlt
    }

    public record struct Vector3(float x, float y, float z);

    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static readonly Quaternion identity = new Quaternion(0f, 0f, 0f, 1f);
    }

    public record Mesh(string name);

    public record Material(string name);

    public static class Time
    {
        public static int frameCount;
    }

    public static class Input
    {
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    public static class Graphics
    {
        public static readonly List<(Mesh mesh, Vector3 position, Material material)> drawn =
            new List<(Mesh mesh, Vector3 position, Material material)>();

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer)
        {
            drawn.Add((mesh, position, material));
        }
    }
}
