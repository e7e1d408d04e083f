/*
 * Contract returning three strings: a file location, a download directory and a photo file
 * location.
 */
namespace _TALLEMEX.Abstractions
{
    public interface IConnectFileService
    {
        string ReadLocationFile();
        string ReadDownloadDir();
        string ReadLocationPhotoFile();


    }
}
