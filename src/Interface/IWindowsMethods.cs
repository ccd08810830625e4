/*
 * Declares a Windows-side operation for closing the app.
 */
namespace SOLMEREX.Interface
{
	public interface IWindowsMethods
	{
		void CloseApp();
	}
}
