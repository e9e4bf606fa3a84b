// Replaces the maker's library net.TBMSP.Lib.File, which is not to be had: only the call that
// CompView makes, writing the bytes to the path.
namespace net.TBMSP.Lib.File
{
    public static class FileBase
    {
        public static void SaveSingleByteRoot(string path, byte[] data)
        {
            System.IO.File.WriteAllBytes(path, data);
        }
    }
}
