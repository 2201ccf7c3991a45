using System;
using System.Configuration;

namespace HkExchangeSystem
{
    #region ConfigSectionData 类
    /// <summary>
    /// A custom section with a single value attribute, read and written by ConfigClass.ReadValue
    /// and WriteValue.
    /// </summary>
    public class ConfigSectionData : System.Configuration.ConfigurationSection
    {
        /// <summary>
        /// The property name must match the attribute name written in the config file for the
        /// section.
        /// </summary>
        [ConfigurationProperty("value")]
        public string value
        {
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }
    }
    #endregion

    #region ConfigClass 类

    public class ConfigClass
    {
        /// <summary>
        /// The default file name, resolved against the application base directory by the
        /// constructor.
        /// </summary>
        public const string CfgFileName = @"AppConfig.config";

        public System.Configuration.ExeConfigurationFileMap conFile;
        public System.Configuration.Configuration Config;

        public ConfigClass()
            : this(CfgFileName)
        { }

        public ConfigClass(string filename)
        {
            conFile = new System.Configuration.ExeConfigurationFileMap();
            // The path is the base directory text followed directly by filename.
            conFile.ExeConfigFilename = AppDomain.CurrentDomain.BaseDirectory + filename;
            // ConfigurationUserLevel.None opens the file itself rather than a per-user copy.
            // Config keeps that object for every later read and save.
            Config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(conFile, System.Configuration.ConfigurationUserLevel.None);
        }

        public string ReadValueD(string KeyName)
        {
            // For a key missing from appSettings, the indexer yields null, and reading Value then
            // throws NullReferenceException.
            return Config.AppSettings.Settings[KeyName].Value;
        }

        public void WriteValueD(string KeyName, string SectionValue)
        {
            // Removing the key first leaves it holding exactly the new value.
            Config.AppSettings.Settings.Remove(KeyName);
            Config.AppSettings.Settings.Add(KeyName, SectionValue);
            // Minimal mode writes only changed settings. Every write saves immediately, so two
            // writes mean two file saves.
            Config.Save(System.Configuration.ConfigurationSaveMode.Minimal);
        }

        public void DeleteValueD(string KeyName)
        {
            Config.AppSettings.Settings.Remove(KeyName);
            Config.Save(System.Configuration.ConfigurationSaveMode.Minimal);
        }

        public string ReadValue(string SectionName)
        {
            // GetSection gives null for a section that is not declared, which makes this method
            // return null. A section of another type makes the cast throw.
            ConfigSectionData tmpSection = (ConfigSectionData)Config.GetSection(SectionName);
            return tmpSection == null ? null : tmpSection.value;
        }

        public void WriteValue(string SectionName, string SectionValue)
        {
            // The section must already exist as a ConfigSectionData. Its value is changed in place
            // before the save (Mono keeps a removed section's declaration, so adding it back fails).
            ConfigSectionData tmpSection = (ConfigSectionData)Config.GetSection(SectionName);
            tmpSection.value = SectionValue;
            Config.Save(System.Configuration.ConfigurationSaveMode.Minimal);
        }

        public void DeleteValue(string SectionName)
        {
            // Removes the section from Config and saves the file straight away (forced: Mono skips a
            // Minimal save in which only a removal changed).
            Config.Sections.Remove(SectionName);
            Config.Save(System.Configuration.ConfigurationSaveMode.Minimal, true);
        }
    }
    #endregion
}
