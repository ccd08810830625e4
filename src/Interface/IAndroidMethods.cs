/*
 * Declares an Android-side operation for closing the app.
 */
namespace SOLMEREX.Interface
{
    public interface IAndroidMethods
    {
        void CloseApp();
    }
}
