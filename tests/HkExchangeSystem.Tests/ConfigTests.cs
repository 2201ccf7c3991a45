/*
 * Exercises the configuration layer. SystemDatabaseConfiguration creates AppConfig.config with
 * defaults when it is missing and stores the password encrypted. ConfigClass writes, overwrites
 * and deletes appSettings keys and custom sections. SystemConfiguration falls back to defaults
 * when the assembly's .config is absent and persists SetConfig. The tests also check that
 * Encryption and Decrypt round-trip.
 */
using System;
using System.IO;
using Xunit;
using HkExchangeSystem;
using LANDERA.Config;

namespace HkExchangeSystem.Tests
{
    /// <summary>
    /// 数据库设置（SystemDatabaseConfiguration、ConfigClass），系统设置（SystemConfiguration）
    /// </summary>
    public class ConfigTests
    {
        public ConfigTests() { TestDb.Start(); }

        [Fact]
        public void DatabaseSettingsFirstRunAndPasswordEncrypted()
        {
            // Deleting the file forces the first-run path, in which the constructor writes the
            // file with the default database name and user sa.
            File.Delete(Path.Combine(TestDb.Dir, "AppConfig.config"));
            SystemDatabaseConfiguration first = new SystemDatabaseConfiguration();
            Assert.True(File.Exists(Path.Combine(TestDb.Dir, "AppConfig.config")));
            Assert.Equal("DB_HZ_ABCSMSK", first.DataBase.databasename);
            Assert.Equal("sa", new ConfigClass().ReadValueD("UserName"));

            // The password contains an apostrophe and an @; the stored value must differ from it,
            // yet a fresh instance must decrypt it back unchanged.
            StructDatabaseParas paras = new StructDatabaseParas();
            paras.IP = "localhost"; paras.Username = "hk"; paras.password = "p@ss'1"; paras.databasename = "hkdb";
            first.SetConfig(paras);
            string stored = new ConfigClass().ReadValueD("PassWord");
            Assert.NotEqual("p@ss'1", stored);
            Assert.NotEmpty(stored);

            SystemDatabaseConfiguration again = new SystemDatabaseConfiguration();
            Assert.Equal("p@ss'1", again.DataBase.password);
            Assert.Equal("hk", again.DataBase.Username);
            // The database name is written quoted, which is the form AseConnection's Database
            // pattern extracts.
            Assert.Contains("Database='hkdb'", again.DbConnectionString);
        }

        [Fact]
        public void ConfigClassAppSettingsAndSections()
        {
            ConfigClass cfg = new ConfigClass();
            // Writing the same key twice overwrites the first value, so a fresh ConfigClass reads
            // 2.
            cfg.WriteValueD("Probe", "1");
            cfg.WriteValueD("Probe", "2");
            Assert.Equal("2", new ConfigClass().ReadValueD("Probe"));
            cfg.DeleteValueD("Probe");
            // After deletion ReadValueD throws NullReferenceException rather than returning null
            // for the missing key.
            Assert.Throws<NullReferenceException>(() => new ConfigClass().ReadValueD("Probe"));

            // The file declares a ReaderSet section handled by ConfigSectionData; ReadValue,
            // WriteValue and DeleteValue work on its value attribute.
            File.WriteAllText(Path.Combine(TestDb.Dir, "Section.config"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>" +
                "<section name=\"ReaderSet\" type=\"HkExchangeSystem.ConfigSectionData, HkExchangeSystem\" />" +
                "</configSections><ReaderSet value=\"COM3\" /></configuration>");
            Assert.Equal("COM3", new ConfigClass("Section.config").ReadValue("ReaderSet"));
            new ConfigClass("Section.config").WriteValue("ReaderSet", "COM4");
            Assert.Equal("COM4", new ConfigClass("Section.config").ReadValue("ReaderSet"));
            new ConfigClass("Section.config").DeleteValue("ReaderSet");
            // After DeleteValue the section reads back null or empty and the old text is gone from
            // the file, while an undeclared section name gives null.
            Assert.True(string.IsNullOrEmpty(new ConfigClass("Section.config").ReadValue("ReaderSet")));
            Assert.DoesNotContain("COM4", File.ReadAllText(Path.Combine(TestDb.Dir, "Section.config")));
            Assert.Null(new ConfigClass("Section.config").ReadValue("NoSuchSection"));
        }

        [Fact]
        public void SystemSettingsDefaultsThenSetConfig()
        {
            // SystemConfiguration keeps its settings in the test assembly's own .config, so the
            // file is saved first and restored in finally, and RefreshSection drops the cached
            // appSettings so later reads see the restored file.
            string cfgFile = typeof(TestDb).Assembly.Location + ".config";
            string saved = File.ReadAllText(cfgFile);
            try
            {
                File.Delete(cfgFile);
                Assert.False(AppConfig.IsExistConfigurationFile());
                SystemConfiguration sc = new SystemConfiguration();
                Assert.True(AppConfig.IsExistConfigurationFile());
                // With no file present, the defaults are COM1 at 115200, branch 0202 and a box
                // limit of 10.
                Assert.Equal("COM1", sc.ReaderPort);
                Assert.Equal(115200, sc.ReaderBand);
                Assert.Equal("0202", sc.BranchNo);
                Assert.Equal(10, sc.BoxMaxCount);

                StructConfigInfo info = new StructConfigInfo();
                info.UserMode = "1"; info.BranchNo = "0401"; info.ReaderPort = "COM5"; info.ReaderBand = 9600; info.PosPort = "COM6"; info.BoxMaxCount = 3;
                sc.SetConfig(info);
                // A second instance reads back every field passed to SetConfig.
                SystemConfiguration again = new SystemConfiguration();
                Assert.Equal("1", again.UserMode);
                Assert.Equal("0401", again.BranchNo);
                Assert.Equal("COM5", again.ReaderPort);
                Assert.Equal(9600, again.ReaderBand);
                Assert.Equal("COM6", again.PosPort);
                Assert.Equal(3, again.BoxMaxCount);
            }
            finally
            {
                File.WriteAllText(cfgFile, saved);
                System.Configuration.ConfigurationManager.RefreshSection("appSettings");
            }
        }

        [Fact]
        public void EncryptionRoundTrip()
        {
            SystemConfiguration sc = new SystemConfiguration();
            // Encrypting an empty string gives an empty string and decrypting null gives one too,
            // and SystemDatabaseConfiguration decrypts text produced by SystemConfiguration.
            string secret = sc.Encryption("密码123");
            Assert.NotEqual("密码123", secret);
            Assert.Equal("密码123", sc.Decrypt(secret));
            Assert.Equal("", sc.Encryption(""));
            Assert.Equal("", sc.Decrypt(null));
            Assert.Equal("密码123", new SystemDatabaseConfiguration().Decrypt(secret));
        }
    }
}
