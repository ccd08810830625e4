// Stand-in for Xamarin.Essentials Permissions (not the real package). The project only names it in
// `using static Xamarin.Essentials.Permissions;` and asks for no permission, so it holds nothing.
namespace Xamarin.Essentials
{
    public static class Permissions
    {
    }
}
