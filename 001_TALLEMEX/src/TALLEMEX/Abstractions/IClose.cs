/*
 * Contract with a single call that closes the application.
 */
namespace TALLEMEX.Abstractions
{
    public interface IClose
    {
        void closeApplication();
    }
}
