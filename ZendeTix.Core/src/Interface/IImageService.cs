/*
 * Platform contract that resizes images to fit maximum width and height, file-to-file or
 * stream-to-stream, asynchronously.
 */
using System.IO;
using System.Threading.Tasks;

namespace ZendeTix.Core.Interface
{
    public interface IImageService
    {
        Task ResizeImageFile(string sourceFile, string targetFile, float maxWidth, float maxHeight);
        
		Task<Stream> ResizeImageStream(Stream sourceStream, float maxWidth, float maxHeight);
    }
}
