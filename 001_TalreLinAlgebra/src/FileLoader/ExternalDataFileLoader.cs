using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.FileLoader
{
    /// <summary>
    /// Reads the ".txt" files of the external Data folder next to the application, where the editor saves.
    /// </summary>
    class ExternalDataFileLoader : IFileLoader
    {
        public string ReadFileText(string _Filename)
        {
            return FileUtility.LoadFileInTxt(_Filename + ".txt");
        }
    }
}
