using System.IO;

namespace ToolBarLib.utils
{
    /// <summary>
    /// Nothing here opens or disposes the stream, so whoever assigns OpenReadStream owns it.
    /// </summary>
    public class StorageFile
    {
        public string Name { get; set; }
        public FileStream OpenReadStream { get; set; }
    }
}
