// Stands in for EasyMobile.RuntimeManager: starting the plug-in brings up its store module (InAppPurchasing).
namespace EasyMobile
{
    public static class RuntimeManager
    {
        public static void Init()
        {
            InAppPurchasing.Initialize();
        }
    }
}
