// Stands in for EasyMobile.NativeUI: a native alert box is only written to the log.
namespace EasyMobile
{
    public static class NativeUI
    {
        public static void Alert(string title, string message)
        {
            System.Console.Error.WriteLine("[NativeUI.Alert] " + title + ": " + message);
        }
    }
}
