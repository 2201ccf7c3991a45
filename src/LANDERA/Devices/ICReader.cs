/*
 * Declares card reader functions exported by HkDevice.dll for managed callers, using stdcall and
 * ANSI strings, so StringBuilder arguments serve as buffers that the native side fills. Most
 * functions return a UInt16 status code, and GetErrMsg takes such a code together with a
 * StringBuilder. Only IcrAPDU has a managed body: it supplies a 256-byte unmanaged receive buffer
 * to the native exchange, copies out as many bytes as the device reports and frees the buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LANDERA.Devices
{
    public static class ICReader
    {
        #region --连接ICReader外部接口函数
        /*
		 * function :IcrConnect 连接ICReader函数
		 * @param1 : szPort      传入端口
		 * @param2 : nBaud    传入波特率
		 * 
		 ***/
        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern bool IcrConnect(string szPort, int nBaud);

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void IcrCut();

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern short SearchCard();

        /// <summary>
        /// pCardType is written back by reference, and pCardNo must be created with enough capacity
        /// before the call, since the native code writes into that buffer.
        /// </summary>
        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 ResetCard(bool bUpSeat, ref int pCardType, StringBuilder pCardNo);

        /// <summary>
        /// Native form of the exchange: the reply goes to a raw pointer supplied by the wrapper
        /// below, and nRecvs is passed by reference so the native side can report the reply length.
        /// </summary>
        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern UInt16 IcrAPDU(bool bUpSeat, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = 256)]Byte[] pSend, byte nSends, IntPtr pRecv, ref byte nRecvs);

        public static UInt16 IcrAPDU(bool bUpSeat, Byte[] pSend, byte nSends, out Byte[] pRecv, out byte nRecvs)
        {
            // An out parameter must be assigned before it can be passed on by ref; the native call
            // then overwrites this value.
            nRecvs = 0;
            // 256 bytes covers every count nRecvs can hold, since a byte tops out at 255.
            IntPtr ptr = Marshal.AllocHGlobal(256);
            UInt16 err = IcrAPDU(bUpSeat, pSend, nSends, ptr, ref nRecvs);
            // Only the reported count is copied, so a 2-byte reply gives a 2-element array; the
            // copy happens whatever err holds.
            pRecv = new Byte[nRecvs];
            for (int i = 0; i < nRecvs; i++)
                pRecv[i] = Marshal.ReadByte(ptr, i);
            Marshal.FreeHGlobal(ptr);
            return err;
        }

        /// <summary>
        /// Text form of the exchange: the command goes in as a string and the reply is written into
        /// pRecv, whose capacity the caller must set.
        /// </summary>
        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 IcrAPDUH(bool bUpSeat, [MarshalAs(UnmanagedType.LPStr)]string pSend, StringBuilder pRecv);

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 AuthCard(bool bUpSeat, [MarshalAs(UnmanagedType.I2)]Int16 nAuthKeyID, [MarshalAs(UnmanagedType.I2)]Int16 nKeyID);

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 ChangePIN(bool bUpSeat, [MarshalAs(UnmanagedType.LPStr)]string pOldPIN, [MarshalAs(UnmanagedType.LPStr)]string pNewPIN);

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 ResetPIN();

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 VerifyPIN(bool bUpSeat, [MarshalAs(UnmanagedType.LPStr)]string pPIN);

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void Hex2Asc(Byte[] pszHex, StringBuilder pszAsc, int nHexLen);

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 Asc2Hex([MarshalAs(UnmanagedType.LPStr)]string pszAsc, StringBuilder pszHex);

        /// <summary>
        /// szRet receives the result, so the caller must size it before the call; UTDes below takes
        /// the same arguments.
        /// </summary>
        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void TDes([MarshalAs(UnmanagedType.LPStr)]string szKey, [MarshalAs(UnmanagedType.LPStr)]string szData, StringBuilder szRet);

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void UTDes([MarshalAs(UnmanagedType.LPStr)]string szKey, [MarshalAs(UnmanagedType.LPStr)]string szData, StringBuilder szRet);

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void GetErrMsg([MarshalAs(UnmanagedType.I2)]UInt16 wdErrCode, StringBuilder pszMsg);

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 IssuePSAM([MarshalAs(UnmanagedType.LPStr)]string pszCardNO);

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 IssueExchange([MarshalAs(UnmanagedType.LPStr)]string pszCardNO);

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 IssueAdminCard([MarshalAs(UnmanagedType.LPStr)]string pszCardNO);

        [DllImport("HkDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt16 IssueCorpCard([MarshalAs(UnmanagedType.LPStr)]string pszCardNO);
        #endregion
    }
}
