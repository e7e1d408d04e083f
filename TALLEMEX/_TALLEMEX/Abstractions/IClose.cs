/*
 * Contract with a single call that closes the application.
 */
namespace _TALLEMEX.Abstractions
{
    public interface IClose
    {
        void closeApplication();
    }
}
