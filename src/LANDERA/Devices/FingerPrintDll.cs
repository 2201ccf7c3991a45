/*
 * Declares the entry points of two native libraries. One handles the USB device: presence, image
 * capture, cancel, version and serial number, raw/bitmap conversion and base64. The other handles
 * feature extraction, template building and matching in base64, 512 and 256 forms. It also keeps a
 * table of 16-bit status codes, which GetErrMsg turns into readable messages. FingerPrint uses
 * only the presence, capture and 256-form calls.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace LANDERA.Devices
{
    public class FingerPrintDll
    {
        /// 
	    /// 操作正常结束。
	    /// 
        private const ushort ERR_OK = 0x9000;

        ///
        /// 数据校验错误。
        /// 
        private const ushort ERR_FP_CHECK = 0x8F71;

        /// 
        /// 命令解释错误。
        /// 
        private const ushort ERR_FP_CMD = 0x8F72;

        /// 
        /// 功能操作失败。
        /// 
        private const ushort ERR_FP_OPERATION = 0x8F73;

        /// 
        /// 有手指按下，生成图象失败。
        /// 
        private const ushort ERR_FP_IMG = 0x8F74;

        /// 
        /// 结果数据，没有指纹按下。
        /// 
        private const ushort ERR_FP_NULL_FP = 0x8F75;

        /// 
        /// 参数错误。
        /// 
        private const ushort ERR_FP_PARAM = 0x8F76;

        /// 
        /// 发送数据错误。
        /// 
        private const ushort ERR_FP_SENSBYTE = 0x8F77;

        /// 
        /// 接收数据错误。
        /// 
        private const ushort ERR_FP_RECVBYTE = 0x8F78;

        /// 
        /// 上位机通讯超时。
        /// 
        private const ushort ERR_FP_TIMEOUT = 0x8F79;

        /// 
        /// 包数据长度出错。
        /// 
        private const ushort ERR_FP_PACKETLEN = 0x8F7A;

        /// 
        /// 未曾初始化。
        /// 
        private const ushort ERR_FP_NOTINIT = 0x8F7B;

        /// 
        /// 图象处理失败。
        /// 
        private const ushort ERR_FP_DEAL_IMAGE = 0x8F80;

        /// 
        /// 获取特征失败。
        /// 
        private const ushort ERR_FP_GET_TZ = 0x8F81;

        /// 
        /// 生成模板失败。
        /// 
        private const ushort ERR_FP_CREATE_TMP = 0x8F82;

        /// 
        /// 指纹不匹配。
        /// 
        private const ushort ERR_FP_UNMATCHED = 0x8F83;

        /// 
        /// 指纹处理未知错误。
        /// 
        private const ushort ERR_FP_UNKNOW = 0x8F84;

        /// <summary>
        /// Each import names its entry point explicitly and uses default marshalling. byte[]
        /// arguments reach native code as pointers to caller-allocated buffers, so callers must
        /// size them for whatever the native side writes.
        /// </summary>
        [DllImport("mxUsbDriver.dll",EntryPoint="IsMxUsbDevice")]
        public static extern int IsMxUsbDevice();

        /// <summary>
        /// nTimeOut is passed through unchanged; FingerPrint.GetImage is called with 10000.
        /// </summary>
        [DllImport("mxUsbDriver.dll", EntryPoint = "mxUsbGetImage")]
        public static extern int mxUsbGetImage(byte[] imageBuf, int nTimeOut);

        [DllImport("mxUsbDriver.dll", EntryPoint = "mxCancelGetImage")]
        public static extern void mxCancelGetImage();

        [DllImport("mxUsbDriver.dll", EntryPoint = "IsMxGetImage")]
        public static extern int IsMxGetImage();

        /// <summary>
        /// A StringBuilder is marshalled as a writable character buffer, so it needs enough
        /// capacity before the call.
        /// </summary>
        [DllImport("mxUsbDriver.dll", EntryPoint = "mxGetDeviceVersion")]
        public static extern void mxGetDeviceVersion(StringBuilder szVersion);

        /// <summary>
        /// iLength is passed alongside the buffer so the native side knows how many characters to
        /// read.
        /// </summary>
        [DllImport("mxUsbDriver.dll", EntryPoint = "mxSetDeviceSN")]
        public static extern int mxSetDeviceSN(StringBuilder szDeviceNo, int iLength);

        [DllImport("mxUsbDriver.dll", EntryPoint = "mxGetDeviceSN")]
        public static extern int mxGetDeviceSN(StringBuilder szDeviceNo);

        /// <summary>
        /// X and Y give the image dimensions that the conversion works with.
        /// </summary>
        [DllImport("mxUsbDriver.dll", EntryPoint = "mxRaw2Bmp")]
        public static extern int mxRaw2Bmp(byte[] pBmp, byte[] pRaw, int X, int Y);

        [DllImport("mxUsbDriver.dll", EntryPoint = "mxBmp2Raw")]
        public static extern int mxBmp2Raw(byte[] pBmp, byte[] pRaw, int pW, int pH);

        /// <summary>
        /// outputbufsize tells the native encoder how much room pOutput has.
        /// </summary>
        [DllImport("mxUsbDriver.dll", EntryPoint = "mxBase64Encode")]
        public static extern int mxBase64Encode(byte[] pInput, int inputLen, byte[] pOutput, int outputbufsize);

        [DllImport("mxUsbDriver.dll", EntryPoint = "mxBase64Decode")]
        public static extern int mxBase64Decode(byte[] pInput, int inputLen, byte[] pOutput);

        /// <summary>
        /// These come in three parallel families. GetTz extracts a feature from an image, GetMB
        /// builds a template from up to three features, and FingerMatch compares a template with a
        /// feature at a level.
        /// </summary>
        [DllImport("mxFpDll.dll", EntryPoint = "mxGetTzBase64")]
        public static extern int mxGetTzBase64(byte[] input, byte[] tzBuf);

        [DllImport("mxFpDll.dll", EntryPoint = "mxGetTz512")]
        public static extern int mxGetTz512(byte[] input, byte[] tzBuf);

        /// <summary>
        /// Used by FingerPrint.GetCharacter with a 256-byte feature buffer.
        /// </summary>
        [DllImport("mxFpDll.dll", EntryPoint = "mxGetTz256")]
        public static extern int mxGetTz256(byte[] input, byte[] tzBuf );

        [DllImport("mxFpDll.dll", EntryPoint = "mxGetMBBase64")]
        public static extern int mxGetMBBase64(byte[] tzBuf1, byte[] tzBuf2, byte[] tzBuf3, byte[] mbBuf);

        [DllImport("mxFpDll.dll", EntryPoint = "mxGetMB512")]
        public static extern int mxGetMB512(byte[] tzBuf1, byte[] tzBuf2, byte[] tzBuf3, byte[] mbBuf);

        /// <summary>
        /// Used by FingerPrint.GetModelFrom3Character.
        /// </summary>
        [DllImport("mxFpDll.dll", EntryPoint = "mxGetMB256")]
        public static extern int mxGetMB256(byte[] tzBuf1, byte[] tzBuf2, byte[] tzBuf3, byte[] mbBuf);

        [DllImport("mxFpDll.dll", EntryPoint = "mxFingerMatchBase64")]
        public static extern int mxFingerMatchBase64(byte[] mb, byte[] tz, int level);

        [DllImport("mxFpDll.dll", EntryPoint = "mxFingerMatch512")]
        public static extern int mxFingerMatch512(byte[] mb, byte[] tz, int level);

        /// <summary>
        /// Used by FingerPrint.CompareFingerAndModel, which treats a return of 0 as a match.
        /// </summary>
        [DllImport("mxFpDll.dll", EntryPoint = "mxFingerMatch256")]
        public static extern int mxFingerMatch256(byte[] mb, byte[] tz, int level);
        
        /// <summary>
        /// 获取返回码的含义
        /// </summary>
        /// <param name="wdErrCode">返回码</param>
        /// <returns></returns>
        public string GetErrMsg(ushort wdErrCode)
        {
            // This is an instance method, so a caller needs a FingerPrintDll object even though
            // every import is static.
            string sRet;

            // Each private constant has its own case; any other value, including codes not in the
            // table, falls to the default message.
            switch (wdErrCode)
            {
                case ERR_OK:
                    sRet = "操作正常结束。";
                    break;

                case ERR_FP_CHECK:
                    sRet = "数据校验错误。";
                    break;

                case ERR_FP_CMD:
                    sRet = "命令解释错误。";
                    break;

                case ERR_FP_OPERATION:
                    sRet = "功能操作失败。";
                    break;

                case ERR_FP_IMG:
                    sRet = "有手指按下，生成图象失败。";
                    break;

                case ERR_FP_NULL_FP:
                    sRet = "结果数据，没有指纹按下。";
                    break;

                case ERR_FP_PARAM:
                    sRet = "参数错误。";
                    break;

                case ERR_FP_SENSBYTE:
                    sRet = "发送数据错误。";
                    break;

                case ERR_FP_RECVBYTE:
                    sRet = "接收数据错误。";
                    break;

                case ERR_FP_TIMEOUT:
                    sRet = "上位机通讯超时。";
                    break;

                case ERR_FP_PACKETLEN:
                    sRet = "包数据长度出错。";
                    break;

                case ERR_FP_NOTINIT:
                    sRet = "未曾初始化。";
                    break;

                case ERR_FP_DEAL_IMAGE:
                    sRet = "图象处理失败。";
                    break;

                case ERR_FP_GET_TZ:
                    sRet = "获取特征失败。";
                    break;

                case ERR_FP_CREATE_TMP:
                    sRet = "生成模板失败。";
                    break;

                case ERR_FP_UNMATCHED:
                    sRet = "指纹不匹配。";
                    break;

                case ERR_FP_UNKNOW:
                    sRet = "指纹处理未知错误。";
                    break;

                // The default keeps the method total: every input yields some text.
                default:
                    sRet = "未知错误。";
                    break;
            }
            // The code is appended as four uppercase hex digits, so 0x8F83 gives the mismatch text
            // followed by "(0x8F83)".
            return (string.Format("{0}(0x{1:X4})", sRet, wdErrCode));
        }
    }
}
