/*
 * Declares file access: a path, an existence check, raw and typed loading and writing, and
 * deletion.
 */
namespace SelviTo.IO
{
    internal interface IFile
    {
        string FilePath { get; }
        bool Exists { get; }
        void Write(string data);
        string Load();
        T Load<T>();
        void Write<T>(T data);
        void DeleteFile();
    }
}
