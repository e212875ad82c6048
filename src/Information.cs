/*
 * Keeps the session-wide state of a palace scene in static fields. This state covers the UI mode,
 * the menu and browser flags that decide teleporting, the JSON context whose "etbr" object lists
 * named entries, and the cubes placed on each entry. Cubes and their image URLs live in two
 * dictionaries keyed by "EtbrCubeContainer" plus the entry index. SavePalaceInformation writes all
 * of this to a binary file under persistentDataPath/backup, and LoadPalaceInformation reads it
 * back through a type-checking binder and re-creates each cube. Initialize must run before
 * anything touches the dictionaries, and Context must be set before the name and description
 * lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Boomlagoon.JSON;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public static class Information
{
    private static String state;

    private static bool menuOpen, browserOpen;

    private static int currentIndex;

    private static GameObject palace;

    public static String palaceMapName;
    public static String etbrUrl;

    private static int numberEtbr;

    private static JSONObject context;

    /// <summary>
    /// The two dictionaries share keys, and their lists are filled together by AddCubeOnEtbr, so
    /// the cube at position i matches the URL at position i; saving relies on this.
    /// </summary>
    private static Dictionary<string, IList<GameObject>> cubeContainer;
    private static Dictionary<string, IList<string>> cubesUrls;

    public static void Initialize()
    {
        context = null;
        cubeContainer = new Dictionary<string, IList<GameObject>>();
        cubesUrls = new Dictionary<string, IList<string>>();
        palace = GameObject.Find("Palace");
        state = "menu";
        numberEtbr = 0;
    }

    /// <summary>
    /// Returns the palace map name read from the backup file, or "Error" when no file exists for
    /// the name. The name is used as given, so it must match the PalaceName form used when saving.
    /// </summary>
    public static String LoadPalaceInformation(String name,VRKeys.Browser browser)
    {
        string savePath =UnityEngine.Application.persistentDataPath + "/backup/" + name;
        if (File.Exists(savePath))
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder makes deserialization fail on any type outside the set that IsAllowed
            // accepts.
            bf.Binder = new SavedPalaceBinder();
            using FileStream file = File.Open(savePath, FileMode.Open);
            var saved = (SavedPalace)bf.Deserialize(file);
            file.Close();
            numberEtbr = saved.numberEtbr;
            etbrUrl = saved.etbrUrl;
            palaceMapName = saved.palaceMapName;
            // Each saved cube is re-instantiated from browser.browserCube with its stored
            // position, rotation and scale, textured from its URL, and registered again under its
            // original index. Loaded cubes are added to whatever the dictionaries already hold.
            foreach (var savedCube in saved.cubeContainer){
                Vector3 position = new Vector3(savedCube.position[0],savedCube.position[1],savedCube.position[2]);
                Quaternion rotation = new Quaternion(savedCube.rotation[0],savedCube.rotation[1],savedCube.rotation[2],savedCube.rotation[3]);
                GameObject cube = (GameObject) MonoBehaviour.Instantiate(browser.browserCube, position, rotation);
                cube.transform.localScale = new Vector3(savedCube.scale[0],savedCube.scale[1],savedCube.scale[2]);
                browser.SetTextureOnCube(new object[]{savedCube.url,cube});
                AddCubeOnEtbr(cube,savedCube.url, ExtractIndexFromContainerName(savedCube.container));
            }
            return palaceMapName;
        }
        Debug.Log("Error: 6.0");
        return "Error";
    }

    /// <summary>
    /// Gathers the counters, URL, map name and every cube's transform into a SavedPalace and writes
    /// it to backup/PalaceName, creating the folder if needed.
    /// </summary>
    public static void SavePalaceInformation(){
         SavedPalace saved = new SavedPalace();
         saved.palaceName = PalaceName;
         saved.etbrUrl = etbrUrl;
         saved.palaceMapName = palaceMapName;
         saved.numberEtbr = numberEtbr;
        foreach (KeyValuePair<string,IList<GameObject>> entry in cubeContainer)
        {
            int numberCube = 0;
            foreach( var gameObject in entry.Value){
                SavedCube cube = new SavedCube();
                var tempPosition = gameObject.transform.localPosition;
                // The components are stored in the order x, y, z for position and scale, and x, y,
                // z, w for rotation, which is the order the loader reads them back.
                cube.position.Add(tempPosition.x);
                cube.position.Add(tempPosition.y);
                cube.position.Add(tempPosition.z);
                var tempScale = gameObject.transform.localScale;
                cube.scale.Add(tempScale.x);
                cube.scale.Add(tempScale.y);
                cube.scale.Add(tempScale.z);
                var tempRotation = gameObject.transform.rotation;
                cube.rotation.Add(tempRotation.x);
                cube.rotation.Add(tempRotation.y);
                cube.rotation.Add(tempRotation.z);
                cube.rotation.Add(tempRotation.w);
                // numberCube walks the URL list in step with the cube list for the same key.
                cube.url = cubesUrls[entry.Key][numberCube];
                cube.container = entry.Key;
                saved.cubeContainer.Add(cube);
                numberCube++;
            }
        }


        BinaryFormatter bf = new BinaryFormatter();
        Directory.CreateDirectory(UnityEngine.Application.persistentDataPath + "/backup");
        using FileStream file = File.Create(UnityEngine.Application.persistentDataPath + "/backup/" + PalaceName);
        bf.Serialize(file, saved);
        file.Close();
    }

    public static Dictionary<string, IList<GameObject>> CubeContainer { get => cubeContainer;  }
    public static Dictionary<string, IList<String>> CubesUrls { get => cubesUrls; }



    public static int NumberEtbr { get => numberEtbr; }

    public static int NumberCubeForIndex(int index)
    {
        // Returns 0 for an index that has never had a cube added.
        String containerName = "EtbrCubeContainer" + index;
        if (cubeContainer.ContainsKey(containerName))
        {
            return cubeContainer[containerName].Count;
        }
        else
        {
            return 0;
        }
    }

    public static int NumberCubeForCurrentIndex() { return NumberCubeForIndex(currentIndex); }

    /// <summary>
    /// Creates both lists on first use of an index and returns a label counted after the add. For
    /// example, the first cube on index 2 yields "Etbr2Cube1".
    /// </summary>
    public static String AddCubeOnEtbr(GameObject cube, String url, int index)
    {
        String containerName = "EtbrCubeContainer" + index;
        if (!cubeContainer.ContainsKey(containerName))
        {
            cubeContainer[containerName] = new List<GameObject>();
        }
        if (!cubesUrls.ContainsKey(containerName))
        {
            cubesUrls[containerName] = new List<String>();
        }
        cubeContainer[containerName].Add(cube);
        cubesUrls[containerName].Add(url);
        return "Etbr" + index + "Cube" + NumberCubeForIndex(index);
    }


    public static String AddCubeOnCurrentEtbr(GameObject cube, string url)
    {
        return AddCubeOnEtbr(cube,url, currentIndex);
    }

    /// <summary>
    /// Teleporting is blocked while either the menu or the browser is open.
    /// </summary>
    public static bool CanTeleport {
        get {
            if (menuOpen)
            {
                return false;
            }
            if (browserOpen)
            {
                return false;
            }

            return true;
        }
    }

    public static bool BrowserOpen { get => browserOpen; set => browserOpen = value; }
    public static bool MenuOpen { get => menuOpen; set => menuOpen = value; }
    public static GameObject Palace { get => palace; set => palace = value; }
    public static int CurrentIndex {
        get { return currentIndex; }
        set { currentIndex = value; }
    }

    public static String State { get => state; set => state = value; }

    /// <summary>
    /// Derives the file name for backups from the context's "title", with spaces replaced by
    /// underscores; for example, "Old Palace" becomes "Old_Palace". Logs and returns an empty
    /// string when no context is set.
    /// </summary>
    public static string PalaceName {
        get {
            if (context != null)
            {
                return context["title"].Str.Replace(" ", "_");
            }
            Debug.Log("Error 5.0");
            return "";
        }
    }

    public static JSONObject Context {
        get { return context; }
        // Setting a context resets numberEtbr and recounts it as the number of keys in the "etbr"
        // object.
        set {
            numberEtbr = 0;
            context = value;
            foreach (KeyValuePair<string, JSONValue> entry in context["etbr"].Obj)
            {
                numberEtbr++;
            }
        }
    }

    public static JSONObject ListETBR { get => context["etbr"].Obj; }


    /// <summary>
    /// Index is 1-based over the order of the "etbr" entries. It returns the entry's string value,
    /// "Error 03.2" when there are no entries, and "Error 03.1" when the index is out of range.
    /// </summary>
    public static string GetDescription(int index)
    {
        if (numberEtbr == 0)
        {
            return "Error 03.2";
        }
        int pos = 1;
        foreach (KeyValuePair<string, JSONValue> entry in context["etbr"].Obj)
        {
            if (pos == index)
            {
                return entry.Value.Str;
            }
            pos++;
        }

        return "Error 03.1";

    }

    /// <summary>
    /// Index is 1-based like GetDescription, but this returns the entry's key and gives "Error"
    /// when nothing matches.
    /// </summary>
    public static String GetName(int index)
    {
        int pos = 1;
        foreach (KeyValuePair<string, JSONValue> entry in context["etbr"].Obj)
        {
            if (pos == index)
            {
                return entry.Key;
            }
            pos++;
        }
        return "Error";
    }

    /// <summary>
    /// Hides cubes without removing them from the containers, so ActivateAllCubes can show the same
    /// objects again.
    /// </summary>
    public static void DesactivateAllCubes()
    {
        foreach (KeyValuePair<string, IList<GameObject>> entry in cubeContainer)
        {
            foreach (var cube in entry.Value)
            {
                cube.SetActive(false);
            }
        }
    }
    public static void ActivateAllCubes()
    {
        foreach (KeyValuePair<string, IList<GameObject>> entry in cubeContainer)
        {
            foreach (var cube in entry.Value)
            {
                cube.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 17 is the length of the "EtbrCubeContainer" prefix, so "EtbrCubeContainer12" yields 12.
    /// </summary>
    private static int ExtractIndexFromContainerName(String container){return Int32.Parse(container.Substring(17));}

    /// <summary>
    /// Coroutine taking [url, cube]. It waits for the download to finish, then loads the image into
    /// a new texture and sets it as the cube's main texture.
    /// </summary>
    internal static IEnumerator SetTexture(object[] parms)
    {
        string url = (string)parms[0];
        GameObject cube = (GameObject)parms[1];
        Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);
        using (WWW www = new WWW(url))
        {
            yield return www;
            www.LoadImageIntoTexture(tex);
            cube.GetComponent<Renderer>().material.mainTexture = tex;
        }
    }

    private sealed class SavedPalaceBinder : SerializationBinder
    {
        /// <summary>
        /// Resolves the type first by its full assembly-qualified name, then by name alone in
        /// SavedPalace's assembly. It throws SerializationException when the type is unresolved or
        /// not allowed.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null)
            {
                type = typeof(SavedPalace).Assembly.GetType(typeName);
            }
            if (type != null && IsAllowed(type))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in backup: " + typeName);
        }

        /// <summary>
        /// Accepts primitives, string and decimal, arrays and List&lt;&gt; of accepted types, and
        /// any type from SavedPalace's assembly. For example, List&lt;float&gt; passes through the
        /// List&lt;&gt; rule to the primitive rule.
        /// </summary>
        private static bool IsAllowed(Type type)
        {
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
            {
                return true;
            }
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsAllowed(type.GetGenericArguments()[0]);
            }
            return type.Assembly == typeof(SavedPalace).Assembly;
        }
    }


}
