// Stand-in for Syncfusion's WPF controls: the licence call and the skin manager switch, both without effect.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>Accepts any key and does nothing.</summary>
        public static void RegisterLicense(string key)
        {
        }
    }
}

namespace Syncfusion.SfSkinManager
{
    public static class SfSkinManager
    {
        /// <summary>Only stored; no styles are applied.</summary>
        public static bool ApplyStylesOnApplication { get; set; }
    }
}
