using System.IO;

namespace ToolBarLib.utils
{
    /// <summary>
    /// Nothing here opens or disposes the stream, so whoever assigns OpenReadStrem owns it.
    /// </summary>
    public class StorageFile
    {
        public string Name { get; set; }
        public FileStream OpenReadStrem { get; set; }
    }
}
