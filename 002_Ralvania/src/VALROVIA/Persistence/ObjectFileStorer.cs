using System.IO;

namespace VALROVIA.Persistence
{
    /// <summary>
    /// Reads and writes one object as one file. A missing file reads as a new object; a write goes
    /// to a temporary file first, so a failed write leaves the old file whole.
    /// </summary>
    public class ObjectFileStorer
    {
        private readonly ISerializor<string> serializor;
        private readonly string path;
        private readonly bool prettyPrint;

        public ObjectFileStorer(ISerializor<string> serializor, string path, bool prettyPrint)
        {
            this.serializor = serializor;
            this.path = path;
            this.prettyPrint = prettyPrint;
        }

        public T LoadObject<T>() where T : new()
        {
            return File.Exists(path) ? serializor.Deserialize<T>(File.ReadAllText(path)) : new T();
        }

        public void SaveObject(object value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temporaryPath = path + ".tmp";
            File.WriteAllText(temporaryPath, serializor.Serialize(value, prettyPrint));
            File.Move(temporaryPath, path, true);
        }
    }
}
