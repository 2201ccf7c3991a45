/*
 * Supplies the database settings that DbObject uses: host, user, password and database name are
 * read through ConfigClass, with the password kept encrypted in storage and decrypted on load.
 * When AppConfig.config is absent, built-in defaults are stored through SetConfig instead.
 * DbConnectionString assembles a Sybase connection string from the current values.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace HkExchangeSystem
{
    public  class SystemDatabaseConfiguration
    {
        private ConfigClass _config = new ConfigClass();
      
        private StructDatabaseParas configtype= new StructDatabaseParas();

        #region DES加密解密设置
        private const string KEY_64 = "CHANGEME";		// 注意了，是8个字符，64位
        private const string IV_64 = "CHANGEME";
        #endregion
        /// <summary>
        /// 获取系统配置信息
        /// </summary>
        public SystemDatabaseConfiguration()
        {
            // The relative name resolves against the process's current directory, so starting from
            // another folder takes the default branch.
            if (!System.IO.File.Exists("AppConfig.config"))
            {
                configtype.IP = "lh.";
                configtype.Username = "sa";
                configtype.password = "";
                configtype.databasename = "DB_HZ_ABCSMSK";
                // SetConfig both stores the defaults, with the password encrypted, and copies them
                // back into configtype.
                SetConfig(configtype);
            }
            else {
                configtype.IP = _config.ReadValueD("HostIp");
                configtype.Username = _config.ReadValueD("UserName");
                // An empty stored value gives an empty password, and stored text that is not valid
                // Base64 gives null.
                configtype.password = Decrypt(_config.ReadValueD("PassWord"));
                configtype.databasename = _config.ReadValueD("DataBaseName");
            }
        }

        public string DbConnectionString
        {
            get 
            {
                // Values are quoted and the port is fixed at 5001; IP "host1", user "u", password
                // "p" and database "db" give Data
                // Source='host1';Port='5001';UID='u';PWD='p';Database='db';.
                return "Data Source='" + configtype.IP + "';Port='5001';UID='" + configtype.Username + "';PWD='" + configtype.password + "';Database='"+ configtype.databasename  +"';";
            }
        }

        /// <summary>
        /// 获取当前系统参数设置
        /// </summary>
        public StructDatabaseParas DataBase { get { return configtype; } }

        /// <summary>
        /// 设置系统参数
        /// </summary>
        /// <param name="ConfigInfo">系统参数</param>
        /// <returns>设置结果</returns>
        public bool SetConfig(StructDatabaseParas ConfigInfo)
        {
            // Only the password is encrypted before storing; configtype keeps the plain password
            // that DbConnectionString uses.
            _config.WriteValueD("HostIp", ConfigInfo.IP);
            _config.WriteValueD("UserName",ConfigInfo.Username);
            _config.WriteValueD("PassWord", Encryption(ConfigInfo.password));
            _config.WriteValueD("DataBaseName", ConfigInfo.databasename);
            configtype.IP = ConfigInfo.IP;
            configtype.Username = ConfigInfo.Username;
            configtype.password = ConfigInfo.password;
            configtype.databasename = ConfigInfo.databasename;
            return true;
        }

        /// <summary>       
        /// DES加密字符串       
        /// </summary>       
        /// <param name="data">待加密的字符串</param>       
        /// <returns>返回加密后的字符串</returns>
        private string Encode(string data)
        {
            byte[] byKey = System.Text.ASCIIEncoding.ASCII.GetBytes(KEY_64);
            byte[] byIV = System.Text.ASCIIEncoding.ASCII.GetBytes(IV_64);

            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream();
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateEncryptor(byKey, byIV), CryptoStreamMode.Write);

            StreamWriter sw = new StreamWriter(cst);
            sw.Write(data);
            sw.Flush();
            cst.FlushFinalBlock();
            sw.Flush();
            // Base64 turns the cipher bytes into storable text, and the length limit skips unused
            // buffer capacity.
            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }

        private string Decode(string data)
        {
            byte[] byKey = System.Text.ASCIIEncoding.ASCII.GetBytes(KEY_64);
            byte[] byIV = System.Text.ASCIIEncoding.ASCII.GetBytes(IV_64);

            byte[] byEnc;
            try
            {
                byEnc = Convert.FromBase64String(data);
            }
            catch
            {
                return null;
            }

            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream(byEnc);
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateDecryptor(byKey, byIV), CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cst);
            // StreamReader reads the plaintext bytes as UTF-8, which matches the StreamWriter
            // default used in Encode.
            return sr.ReadToEnd();
        } 
        /// <summary>       
        /// DES加密字符串,加密
        /// </summary>       
        /// <param name="data">待加密的字符串</param>       
        /// <returns>返回加密后的字符串，空串返回空串</returns>
        public string Encryption(string data)
        {
            if (string.IsNullOrEmpty(data))
                return string.Empty;
            // An empty password is stored as an empty string, which Decrypt maps back to empty.
            return Encode(Encode(data));
        }

        /// <summary>
        /// DES解密字符串,解密
        /// </summary>       
        /// <param name="data">待解密的字符串</param> 
        /// <returns>返回解密后的字符串，空串返回空串</returns>
        public  string Decrypt(string data)
        {
            if (string.IsNullOrEmpty(data))
                return string.Empty;
            return Decode(Decode(data));
        }
    }
}
