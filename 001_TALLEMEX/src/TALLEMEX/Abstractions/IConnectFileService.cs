/*
 * Contract returning three strings: a file location, a download directory and a photo file
 * location.
 */
namespace TALLEMEX.Abstractions
{
    public interface IConnectFileService
    {
        string ReadLocationFile();
        string ReadDownloadDir();
        string ReadLocationPhotoFile();


    }
}
