/*
 * Gives one shared access point to the appSettings section of this assembly's own .config file,
 * which is opened from the assembly's location rather than the host executable's.
 */
using System.Configuration;
using System.Reflection;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack
{
    public sealed class AppSettings
    {
        private static readonly AppSettings instance = new AppSettings();
        private AppSettings() { }
        public static AppSettings Instance { get { return instance; } }

        /// <summary>
        /// Static initializers run in textual order, so instance must stay declared above this
        /// field; otherwise instance.GetType() would run on null and type initialization would
        /// fail.
        /// </summary>
        private static System.Configuration.Configuration dllConfig =
          System.Configuration.ConfigurationManager.OpenExeConfiguration(instance.GetType().Assembly.Location);
        private static AppSettingsSection dllConfigAppSettings =
          (AppSettingsSection)dllConfig.GetSection("appSettings");

        public AppSettingsSection GetAppSettings
        {
            get
            {
                return dllConfigAppSettings;
            }
        }


    }
}
