// Stand-in for the Unity engine, which is not rebuilt here: only the members that the palace's code,
// its example and its tests call, doing just enough for that code to run outside the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

// Information.cs names this namespace and uses nothing from it; another assembly sees a namespace only
// through a type in it.
namespace UnityEngine.Networking
{
    internal class Placeholder
    {
    }
}

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Clones the GameObject and its components, gives each Renderer a Material of its own, and
        /// places the clone at the given position and rotation.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = (GameObject)original;
            GameObject clone = new GameObject(source.name + "(Clone)");
            foreach (Object component in source.components)
            {
                Object copy = (Object)component.MemberwiseClone();
                if (copy is Renderer renderer)
                {
                    renderer.material = new Material { mainTexture = renderer.material.mainTexture };
                }
                clone.components.Add(copy);
            }
            clone.transform.localPosition = position;
            clone.transform.rotation = rotation;
            clone.transform.localScale = source.transform.localScale;
            return clone;
        }
    }

    public class MonoBehaviour : Object
    {
        /// <summary>
        /// There is no frame loop, so the routine runs to its end at once.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
        }
    }

    public class GameObject : Object
    {
        private static readonly List<GameObject> made = new List<GameObject>();

        internal readonly List<Object> components = new List<Object>();
        public Transform transform = new Transform();
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            made.Add(this);
        }

        public static GameObject Find(string name) { return made.FirstOrDefault(o => o.name == name); }

        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Object, new()
        {
            T component = new T();
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Object { return components.OfType<T>().FirstOrDefault(); }
    }

    public class Transform
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = new Quaternion(0, 0, 0, 1);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public static class Application
    {
        public static string persistentDataPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Palace");
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public enum TextureFormat { DXT1 }

    public class Texture : Object
    {
    }

    /// <summary>
    /// Keeps the loaded image's bytes as they are; nothing is decoded.
    /// </summary>
    public class Texture2D : Texture
    {
        internal byte[] data = new byte[0];

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
        }

        public byte[] GetRawTextureData() { return data; }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Object
    {
        public Material material = new Material();
    }

    /// <summary>
    /// Downloads the bytes of a file: or http: URL, or of a local path, when it is made.
    /// </summary>
    public class WWW : IDisposable
    {
        private readonly byte[] bytes;

        public WWW(string url)
        {
#pragma warning disable SYSLIB0014
            using (WebClient client = new WebClient())
#pragma warning restore SYSLIB0014
            {
                bytes = client.DownloadData(url);
            }
        }

        public void LoadImageIntoTexture(Texture2D texture) { texture.data = bytes; }

        public void Dispose()
        {
        }
    }
}
