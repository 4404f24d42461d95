// Stand-in for Awesome.Iiko.ViewSession, the library that runs the plugin's windows inside iikoFront; no window runs here.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
        }

        public static void Shutdown()
        {
        }
    }
}
