/*
 * Keeps device and branch settings in the application configuration through AppConfig: the
 * constructor writes a default set when no configuration file exists, then reads every value back
 * into configtype, which the read-only properties expose. SetConfig stores all six values as
 * strings. Encryption and Decrypt apply DES twice, with Base64 text between the passes, keyed by
 * the class constants.
 */
using System;
using System.Text;
using LANDERA.Config;
using System.Security.Cryptography;
using System.IO;

namespace HkExchangeSystem
{
    public  class SystemConfiguration
    {
        /// <summary>
        /// Filled only in the constructor; SetConfig writes the file but leaves this untouched, so
        /// the properties keep construction-time values until a new instance is made.
        /// </summary>
        private StructConfigInfo configtype;

        #region DES加密解密设置
        private const string KEY_64 = "CHANGEME";		// 注意了，是8个字符，64位
        private const string IV_64 = "CHANGEME";
        #endregion
        /// <summary>
        /// 获取系统配置信息
        /// </summary>
        public SystemConfiguration()
        {
            if (!AppConfig.IsExistConfigurationFile())
            {
                // The defaults are written through SetConfig and then read back by the code below,
                // so both paths fill configtype from the file.
                StructConfigInfo cfgInfo = new StructConfigInfo();
                {
                    cfgInfo.UserMode = "3";
                    cfgInfo.BranchNo = "0202";
                    cfgInfo.ReaderPort = "COM1";
                    cfgInfo.ReaderBand = 115200;
                    cfgInfo.PosPort = "COM2";
                    cfgInfo.BoxMaxCount = 10;
                }
                SetConfig(cfgInfo);
            }
            configtype.UserMode = AppConfig.GetAppConfig("UserMode");
            configtype.BranchNo = AppConfig.GetAppConfig("BranchNo");
            configtype.ReaderPort = AppConfig.GetAppConfig("ReaderPort");
            // int.Parse throws when ReaderBand is not numeric text, while BoxMaxCount uses
            // TryParse and falls back to 0.
            configtype.ReaderBand = int.Parse(AppConfig.GetAppConfig("ReaderBand"));
            configtype.PosPort = AppConfig.GetAppConfig("PosPort");
            int.TryParse(AppConfig.GetAppConfig("BoxMaxCount"), out configtype.BoxMaxCount);
        }

        /// <summary>
        /// 获取当前系统参数设置
        /// </summary>
        public string UserMode { get { return configtype.UserMode; } }
        public string BranchNo { get { return configtype.BranchNo; } }
        public string ReaderPort { get { return configtype.ReaderPort; } }
        public int ReaderBand { get { return configtype.ReaderBand; } }
        public string PosPort { get { return configtype.PosPort; } }
        public int BoxMaxCount { get { return configtype.BoxMaxCount; } }


        /// <summary>
        /// 设置系统参数
        /// </summary>
        /// <param name="ConfigInfo">系统参数</param>
        /// <returns>设置结果</returns>
        public bool SetConfig(StructConfigInfo ConfigInfo)
        {
            AppConfig.UpdateAppConfig("UserMode", ConfigInfo.UserMode);
            AppConfig.UpdateAppConfig("BranchNo", ConfigInfo.BranchNo);
            AppConfig.UpdateAppConfig("ReaderPort", ConfigInfo.ReaderPort);
            AppConfig.UpdateAppConfig("ReaderBand", ConfigInfo.ReaderBand.ToString());
            AppConfig.UpdateAppConfig("PosPort", ConfigInfo.PosPort);
            AppConfig.UpdateAppConfig("BoxMaxCount", ConfigInfo.BoxMaxCount.ToString());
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
            // The provider defaults to CBC mode with PKCS7 padding, so the output grows to the
            // next multiple of 8 bytes: 5 bytes of text become 8.
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateEncryptor(byKey, byIV), CryptoStreamMode.Write);

            StreamWriter sw = new StreamWriter(cst);
            sw.Write(data);
            // The writer is flushed before FlushFinalBlock so its buffered UTF-8 bytes reach the
            // CryptoStream ahead of the final padded block.
            sw.Flush();
            cst.FlushFinalBlock();
            sw.Flush();
            // GetBuffer returns the whole internal array, which can be longer than the data, so
            // only ms.Length bytes are encoded.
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
                // Text that is not valid Base64, or null, yields null here; a wrong key or bad
                // padding still throws later from ReadToEnd.
                return null;
            }

            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream(byEnc);
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateDecryptor(byKey, byIV), CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cst);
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
            // The second pass encrypts the Base64 text of the first: 5 bytes become 8 bytes and 12
            // characters, which then become 16 bytes and 24 characters.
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
            // Undoes Encryption in reverse order; when the outer pass returns null, the inner pass
            // receives null and also returns null.
            return Decode(Decode(data));
        }
    }
}
