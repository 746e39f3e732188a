using UnityEngine;

namespace TalreLin.Algebra.FileLoader
{
    /// <summary>
    /// Reads text assets from one Resources folder, e.g. "LevelDB2"; a missing file gives null.
    /// </summary>
    class ResourceFileLoader : IFileLoader
    {
        private readonly string m_Folder;

        public ResourceFileLoader(string _Folder)
        {
            m_Folder = _Folder;
        }

        public string ReadFileText(string _Filename)
        {
            TextAsset asset = Resources.Load<TextAsset>(m_Folder + "/" + _Filename);
            return asset != null ? asset.text : null;
        }
    }
}
