/*
 * Contract that cancels a pushed notification identified by an integer id.
 */
namespace _TALLEMEX.Abstractions
{
    public interface IPushCancel
    {
        void CancelPush(int id);
    }
}
