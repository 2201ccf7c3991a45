/*
 * Reads and writes the appSettings of the running executable's configuration file. Each read opens
 * the configuration again, and an update replaces any existing entry for the key, saves only what
 * changed, and refreshes the section.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.IO;

namespace LANDERA.Config
{
    public static class AppConfig
    {
        /// <summary>
        /// The path is the entry assembly's location with .config appended, e.g. Ex.exe gives
        /// Ex.exe.config.
        /// </summary>
        private static string CfgFile
        {
            get
            {
                Assembly assembly = Assembly.GetEntryAssembly();
                return assembly.Location + ".config";
            }
        }

        /// <summary>
        /// 配置文件中的appSettings（每次从文件读取：Mono的RefreshSection不会重新读取文件）
        /// </summary>
        private static KeyValueConfigurationCollection AppSettings
        {
            get { return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings; }
        }

        /// <summary>
        /// 判断配置文件是否存在
        /// </summary>
        public static bool IsExistConfigurationFile()
        {
            return File.Exists(CfgFile);
        }

        /// <summary>
        /// 获取Key对应的Value,如果该KeyValue对不存在,则返回空
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public static string GetAppConfig(string strKey)
        {
            // Keys match exactly and case-sensitively through ==, and an unknown key returns null.
            // Every AppSettings access reopens the file, so the loop and the indexer each read it
            // again.
            foreach (string key in AppSettings.AllKeys)
            {
                if (key == strKey)
                {
                    return AppSettings[strKey].Value;
                }
            }
            return null;
        }

        public static void UpdateAppConfig(string newKey, string newValue)
        {
            bool exist = false;
            foreach (string key in AppSettings.AllKeys)
            {
                if (key == newKey)
                {
                    exist = true;
                }
            }
            // Removing an existing key first means the saved entry holds only newValue. Save with
            // Modified writes the change, and RefreshSection makes later ConfigurationManager
            // reads of appSettings pick it up.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (exist)
            {
                config.AppSettings.Settings.Remove(newKey);
            }
            config.AppSettings.Settings.Add(newKey, newValue);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }

}
