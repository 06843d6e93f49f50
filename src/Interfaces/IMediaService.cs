/*
 * Saves image bytes to a file under the given name.
 */
namespace PriraZo.Interfaces
{
    public interface IMediaService
    {
        void SaveImageFromByte(byte[] imageByte, string filename);
    }
}
