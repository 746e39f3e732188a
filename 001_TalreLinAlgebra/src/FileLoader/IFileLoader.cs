/*
 * Declares reading a file's whole text by name; with no access modifier it is internal to its
 * assembly.
 */
namespace TalreLin.Algebra.FileLoader
{
    interface IFileLoader
    {
        string ReadFileText(string _Filename);
    }
}
