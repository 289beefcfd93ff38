// Stands in for the engine: the few types the mod calls, plain.
using System.Collections.Generic;
using System.IO;
using Verse;

namespace UnityEngine
{
    public static class Random
    {
        public static int Range(int min, int max)
        {
            return Rand.Range(min, max);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float sqrMagnitude
        {
            get
            {
                return x * x + y * y + z * z;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(float f, Vector3 a)
        {
            return new Vector3(a.x * f, a.y * f, a.z * f);
        }

        public override string ToString()
        {
            return "(" + x.ToString("0.0") + ", " + y.ToString("0.0") + ", " + z.ToString("0.0") + ")";
        }
    }

    /// <summary>
    /// Unity's Quaternion holds x, y, z and w; this one holds only an angle.
    /// </summary>
    public struct Quaternion
    {
        public float angle;
    }

    public struct Matrix4x4
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;

        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            position = pos;
            rotation = q;
            scale = s;
        }
    }

    public class Material
    {
        public string texturePath;
    }

    public class Mesh
    {
        public string name;
    }

    /// <summary>
    /// Records every draw of the current frame.
    /// </summary>
    public static class Graphics
    {
        public static List<string> drawnThisFrame = new List<string>();
        /// <summary>
        /// Unlike Unity, which queues the mesh for rendering, this draws nothing and only records a
        /// line with the texture path, position and angle modulo 360.
        /// </summary>
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
        {
            drawnThisFrame.Add(material.texturePath + " at " + matrix.position + " rotated " + (matrix.rotation.angle % 360f) + " degrees");
        }
    }

    public static class Application
    {
        public static string loadedLevel;
        /// <summary>
        /// Unity loads the scene; here the name is only stored and logged.
        /// </summary>
        public static void LoadLevel(string name)
        {
            loadedLevel = name;
            Log.Report("LEVEL LOADED: " + name + " (the game is left)");
        }
    }
}

namespace VerseBase
{
    using UnityEngine;

    public static class MaterialPool
    {
        /// <summary>
        /// The folder that holds Textures/, set when the mod is loaded.
        /// </summary>
        public static string modRoot = ".";
        public static Material MatFrom(string path)
        {
            if (!File.Exists(Path.Combine(modRoot, "Textures", path + ".png")))
            {
                Log.Error("Could not load texture " + path);
            }
            return new Material { texturePath = path };
        }
    }

    public static class MeshPool
    {
        public static readonly Mesh plane10 = new Mesh { name = "plane10" };
    }
}
