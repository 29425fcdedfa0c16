// Stand-in for the game engine's AssetBundle, TextAsset and WWW (outside library): a bundle is a folder of
// JSON data tables, and loading an asset answers a table's text; WWW has no network and answers an error.
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text
        {
            get { return m_Text; }
        }
    }

    public class AssetBundleManifest : Object
    {
    }

    public class AssetBundle : Object
    {
        private string m_Folder;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle { m_Folder = path, name = Path.GetFileName(path) };
        }

        /// <summary>The asset "Name" is the table file "Name.json" in the bundle's folder; a missing one is null.</summary>
        public Object LoadAsset(string name)
        {
            string file = Path.Combine(m_Folder, Path.HasExtension(name) ? name : name + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }
    }

    public class WWW : CustomYieldInstruction
    {
        private readonly string m_Url;

        public WWW(string url)
        {
            m_Url = url;
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public string error
        {
            get { return "Cannot resolve destination host: " + m_Url; }
        }

        // As in the engine, a failed download's texture is a small blank one.
        public Texture2D texture
        {
            get { return new Texture2D(8, 8); }
        }
    }
}
