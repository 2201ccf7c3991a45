/*
 * Provides static helpers that build fixed-width text fields and parse hex, plus instance methods
 * that drive the IC card reader through ICReader. A caller connects with ConnectReader and then
 * checks a PIN with VerifyPin. Both methods report failure by throwing ApplicationException, so
 * VerifyPin never returns false.
 */
using System;
using System.Text;
using LANDERA.Devices;

namespace HkExchangeSystem
{
    /// <summary>
    /// 卡操作：工引文件字段的拼装与解析，读卡器连接与管理卡密码校验
    /// </summary>
    public class CardOper
    {
        /// <summary>
        /// This is the ISO 7816 status word for success, and it is the only reader return that
        /// counts as a correct PIN.
        /// </summary>
        private const ushort ERR_OK = 0x9000;

        /// <summary>
        /// 定长字段：左对齐，右补'0'至len位，超长截断（null为len个'0'）
        /// </summary>
        public static string BuildStr(string s, int len)
        {
            // For example, ("AB", 5) gives "AB000", ("ABCDEF", 4) gives "ABCD", and (null, 3)
            // gives "000". A negative len throws.
            return (s ?? string.Empty).PadRight(len, '0').Substring(0, len);
        }

        /// <summary>
        /// 时间字段：按yyMMddHHmmss写入定长字段
        /// </summary>
        public static string BuildStr(DateTime dt, int len)
        {
            // The formatted time has 12 characters. A len of 6 keeps only yyMMdd, and a len of 14
            // adds "00" at the end.
            return BuildStr(dt.ToString("yyMMddHHmmss"), len);
        }

        /// <summary>
        /// 取前len位16进制数的值
        /// </summary>
        public static int Hex2Int(string hex, int len)
        {
            // For example, ("1Aff", 2) gives 26. A len longer than hex throws
            // ArgumentOutOfRangeException, and a non-hex digit throws FormatException.
            return Convert.ToInt32(hex.Substring(0, len), 16);
        }

        /// <summary>
        /// DES解密字符串（SystemConfiguration.Encryption加密的密码）
        /// </summary>
        public static string DesDecrypt(string data)
        {
            return new SystemConfiguration().Decrypt(data);
        }

        /// <summary>
        /// 连接读卡器
        /// </summary>
        /// <param name="port">端口</param>
        /// <param name="baud">波特率</param>
        public void ConnectReader(string port, int baud)
        {
            if (!ICReader.IcrConnect(port, baud))
                throw new ApplicationException("读卡器连接失败，请检查读卡器端口" + port + "！");
        }

        /// <summary>
        /// 校验卡密码
        /// </summary>
        /// <param name="upSeat">上卡座</param>
        /// <param name="pin">密码</param>
        /// <returns>密码正确返回true，否则抛出读卡器返回的错误信息</returns>
        public bool VerifyPin(bool upSeat, string pin)
        {
            ushort ret = ICReader.VerifyPIN(upSeat, pin);
            if (ret == ERR_OK)
                return true;
            StringBuilder msg = new StringBuilder(256);
            // GetErrMsg fills the 256-character buffer with the reader's text for the failing
            // code, and that text becomes the exception message.
            ICReader.GetErrMsg(ret, msg);
            throw new ApplicationException(msg.ToString());
        }
    }
}
