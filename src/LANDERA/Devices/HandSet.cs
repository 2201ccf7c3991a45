/*
 * Drives a handheld terminal over a serial port with a small byte protocol. HSConnect opens the
 * port at 57600 with no parity and probes the device. Every exchange starts with a handshake: send
 * 0xAA, wait for 0x06, echo 0x06. After that comes either a bare command frame from HSCommand or a
 * data frame from HSData with an XOR checksum, and a two-byte reply is read. Each public method
 * connects, sends one or more frames and closes the port. The BCD and string helpers build the
 * byte payloads that the article, currency, node and POS downloads send.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Threading;


namespace LANDERA.Devices
{
    public class HandSet
    {
        /// <summary>
        /// The only state kept. HSConnect opens it, and the public methods close it on their normal
        /// return paths, so an instance uses at most one open port at a time.
        /// </summary>
        private SerialPort _HsSerialPort = null;

        /// <summary>
        /// COMM_HEADER and COMM_ACK are the handshake bytes, the COMM_ERR_* values appear in
        /// replies, and 0x83 to 0x96 are command codes. COMM_ERR_LEN and COMM_SET_NODENO_LEN share
        /// 0x83, but one appears only in replies and the other only as a command.
        /// </summary>
        const byte COMM_HEADER = 0xAA;//通讯头

        const byte COMM_MCU_HEADER = 0x55;//通讯头

        const byte COMM_ACK = 0x06;//返回码

        const byte COMM_ERR_OK = 0x00;//正常

        const byte COMM_ERROR = 0xFF;//异常

        const byte COMM_ERR_DATA = 0x01;//校验错误

        const byte COMM_ERR_BLOCK = 0x82;//格式错误

        const byte COMM_ERR_LEN = 0x83;//长度错误

        const byte COMM_ERR_WAIT = 0x02;//等待状态

        const byte COMM_SET_NODENO_LEN = 0x83; //设置节点号长度。手持机COMM_CONF_ID_LEN

        const byte COMM_SET_OPERNO_LEN = 0x84;//设置操作员号长度。手持机COMM_CONF_OPNO_LEN

        const byte COMM_SET_EXCHOPERNO_LEN = 0x85; //设置物品编号长度。手持机COMM_CONF_EXCHOPNO_LEN

        const byte COMM_SET_NETNODE = 0x86;//设置节点号。手持机COMM_CONF_NODENO

        const byte COMM_NAME_OPERTYPE = 0x87;//命名操作类型。手持机COMM_CONF_OPERNAME

        const byte COMM_RES_OPER = 0x88; //清除操作列表。手持机 COMM_CLR_OPLIST

        const byte COMM_CMD_DOWN_ARTNO = 0x89; //下载物品信息

        const byte COMM_CLR_PREREC = 0x90;     //清除预处理操作流水

        const byte COMM_CMD_DOWN_NODEINFO = 0x91; //下载节点信息

        const byte COMM_CMD_DOWN_POSINFO = 0x92; //下载POS编号

        const byte COMM_CMD_TIMESYNC = 0x93; //同步时间

        const byte COMM_CMD_ERASEREC = 0x94; //清除全部采集记录

        const byte COMM_SETNET_MODE = 0x95; //设置网络模式

        const byte COMM_DOWN_CURRENCY = 0x96; //下载兑换币信息


        /// <summary>
        /// An already open port returns true at once without a new probe. Otherwise a fresh port
        /// gets one-second read and write timeouts, and HSCommand(COMM_ACK) serves as a probe. A
        /// false result or any exception, such as a read timeout, closes the port and raises one
        /// general Exception. So this method either returns true or throws.
        /// </summary>
        private bool HSConnect(string sPort)
        {
            if (_HsSerialPort != null && _HsSerialPort.IsOpen)
                return true;
            _HsSerialPort = new SerialPort(sPort, 57600, Parity.None);
            _HsSerialPort.ReadTimeout = 1000;
            _HsSerialPort.WriteTimeout = 1000;
            _HsSerialPort.Open();
            // Clears stale bytes so that the first reply read belongs to this exchange.
            _HsSerialPort.DiscardInBuffer();
            _HsSerialPort.DiscardOutBuffer();
            try
            {
                if (!HSCommand(COMM_ACK))
                    throw new Exception();
            }
            catch
            {
                _HsSerialPort.Close();
                throw new Exception("手持机未准备好，请确认手持机是否连接。");
            }
            return true;
        }

        /// <summary>
        /// The frame is [0, command, 0]. This is the HSData layout with zero data bytes, where the
        /// XOR checksum of no bytes is 0.
        /// </summary>
        private bool HSCommand(byte bytCmd)
        {
            byte[] bytTmp = { 0x00, bytCmd, 0x00 };
            byte[] bytRd = new byte[8];
            if (!HSHandShake())
                return false;
            _HsSerialPort.Write(bytTmp, 0, 3);
            System.Threading.Thread.Sleep(100);
            _HsSerialPort.Read(bytRd, 0, 2);
            // Success needs both reply bytes to equal COMM_ERR_OK (0x00).
            return (bytRd[0] == COMM_ERR_OK) & (bytRd[1] == COMM_ERR_OK);
        }

        /// <summary>
        /// Sends the header byte, waits 100 ms and reads one byte. ReadByte throws a timeout after
        /// one second if nothing arrives. Only 0x06 is answered, by echoing 0x06, and returns true.
        /// </summary>
        private bool HSHandShake()
        {
            byte[] bytRd = new byte[8];
            bytRd[0] = COMM_HEADER;
            _HsSerialPort.Write(bytRd, 0, 1);
            System.Threading.Thread.Sleep(100);
            int iRd = _HsSerialPort.ReadByte();
            if (iRd == COMM_ACK)
            {
                bytRd[0] = COMM_ACK;
                _HsSerialPort.Write(bytRd, 0, 1);
                return true;
            }
            return false;
            
        }
        
        /// <summary>
        /// The frame is [len, cmd, data[0..len-1], XOR of those data bytes]. For example, len 1
        /// with data {0x02} for COMM_SET_NODENO_LEN sends 01 83 02 02. data needs at least len
        /// bytes, and len above 253 runs past the 256-byte buffer.
        /// </summary>
        private bool HSData(byte bytCmd, byte len, byte[] data)
        {
            byte[] bytWr = new byte[256];
            byte[] bytRd = new byte[8];

            if(!HSHandShake())
                return false;
            byte bytCrc = 0;
            bytWr[0] = len;
            bytWr[1] = bytCmd;
            int i;
            for (i = 0; i < len; i++)
            {
                bytWr[i + 2] = data[i];
                bytCrc ^= bytWr[i + 2];
            }
            bytWr[len + 2] = bytCrc; 
            _HsSerialPort.Write(bytWr, 0, len + 3);
            System.Threading.Thread.Sleep(100);
            _HsSerialPort.Read(bytRd, 0, 2);
            // The first reply byte must be 0x00; the second carries the status handled below.
            if (bytRd[0] != COMM_ERR_OK)
            {
                return false;
            }
            switch (bytRd[1])
            {
                case COMM_ERR_OK:  
                    return true;
                case COMM_ERR_DATA:
                    return false;
                // A wait status is polled up to 20 times, 100 ms apart, reading one byte into slot
                // 1. The loop stops at the first byte that is not a wait status. Only COMM_ERR_OK
                // then counts as success, so a device still waiting after 20 polls fails.
                case COMM_ERR_WAIT :
                    for (i = 0; i < 20; i++)
                    {
                        System.Threading.Thread.Sleep(100);
                        bytRd[1] = COMM_ERROR;
                        _HsSerialPort.Read(bytRd, 1, 1);
                        if(bytRd[1] != COMM_ERR_WAIT)
                            break;
                    }
                    if(bytRd[1] != COMM_ERR_OK)
                        return false;
                    break;
                default:
                    return false;
             }
             return true;
        }

        /// <summary>
        /// 设置节点号长度
        /// </summary>
        /// <param name="nLen">1-2</param>
        /// <returns></returns>
        public bool HSSetNodeNoLen(string sPort, int nLen)
        {
            // nLen becomes ASCII digits, and masking the first with 0x0F turns '2' (0x32) into 2.
            // Only that one byte is sent, so 12 would arrive as 1.
            byte[] bytTmp = Encoding.ASCII.GetBytes(nLen.ToString());
            bytTmp[0] = (byte)(bytTmp[0] & 0x0f);
            // Without braces, the close after the inner if runs on both the failure path and the
            // false-return path; HSConnect throws rather than returning false.
            if (HSConnect(sPort))
                if (HSData(COMM_SET_NODENO_LEN, 1, bytTmp))
                {
                    _HsSerialPort.Close();
                    return true;
                }
            _HsSerialPort.Close();
            return false;
        }

        /// <summary>
        /// 设置操作员号长度
        /// </summary>
        /// <param name="nLen">1-4</param>
        /// <returns></returns>
        public bool HSSetOperNoLen(string sPort, int nLen)
        {
            byte[] bytTmp = Encoding.ASCII.GetBytes(nLen.ToString());
            bytTmp[0] = (byte)(bytTmp[0] & 0x0f);
            if (HSConnect(sPort))
                if (HSData(COMM_SET_OPERNO_LEN, 1, bytTmp))
                {
                    _HsSerialPort.Close();
                    return true;
                }
            _HsSerialPort.Close();           
            return false;
        }

        /// <summary>
        /// 设置物品编号长度
        /// </summary>
        /// <param name="nLen">1-4</param>
        /// <returns></returns>
        public bool HSSetExchgNoLen(string sPort,int nLen)
        {
            byte[] bytTmp = Encoding.ASCII.GetBytes(nLen.ToString());
            bytTmp[0] = (byte)(bytTmp[0] & 0x0f);
            if (HSConnect(sPort))
                if (HSData(COMM_SET_EXCHOPERNO_LEN, 1, bytTmp))
                {
                    _HsSerialPort.Close();
                    return true;
                }
            _HsSerialPort.Close();
            return false;
        }

        /// <summary>
        /// 设置节点号
        /// </summary>
        /// <param name="NetNode">1-9</param>
        public bool HSSetNetNode(string sPort,int NetNode)
        {
            byte[] bytTmp = Encoding.ASCII.GetBytes(NetNode.ToString());
            bytTmp[0] = (byte)(bytTmp[0] & 0x0f);
            if (HSConnect(sPort))
                if (HSData(COMM_SET_NETNODE, 1, bytTmp))
                {
                    _HsSerialPort.Close();
                    return true;
                }
            _HsSerialPort.Close();
            return false;
        }
        /// <summary>
        /// 命名操作类型
        /// </summary>
        /// <param name="typeName">操作类型名称</param>
        /// <returns></returns>
        public bool HSSetOperTypeName(string sPort, string typeName)
        {
            // The gb2312 byte count is cast to a byte to form the frame length, so a long name
            // overflows the frame buffer.
            byte[] bytTmp = System.Text.Encoding.GetEncoding("gb2312").GetBytes(typeName);
            if (HSConnect(sPort))
                if (HSData(COMM_NAME_OPERTYPE, (byte)bytTmp.Length, bytTmp))
                {
                    _HsSerialPort.Close();
                    return true;
                }
            _HsSerialPort.Close();
            return false;
        }
        /// <summary>
        /// 清除操作列表
        /// </summary>
        /// <returns></returns>
        public bool HSClearOper(string sPort)
        {
            if (HSConnect(sPort))
                if (HSCommand(COMM_RES_OPER))
                {
                    _HsSerialPort.Close();
                    return true;
                }
            _HsSerialPort.Close();
            return false;
        }
        /// <summary>
        /// 写物品数据
        /// </summary>
        /// <param name="artname">物资名称</param>
        /// <param name="artno">物资编号</param>
        /// <param name="artMaxNum">数量</param>
        /// <param name="artNoLen"></param>
        /// <returns></returns>
        public bool HSSetArtInfo(string sPort, string[] artname, string[] artno, string[] artMaxNum, string[] artNoLen, string[] artNext)
        {
            // Builds up to ten 20-byte records: count, index, 3 BCD bytes of artno, 1 BCD byte of
            // artNoLen, 2 BCD bytes of artMaxNum, 1 BCD byte of artNext, the name's byte length,
            // and the name padded with spaces to 10 bytes. That totals exactly 20 bytes.
            byte[][] bytTmp = new byte[10][];
            byte[] bytSub;
            int n=0;
            if (artMaxNum.Length > 10)
                throw new ApplicationException("物品种类太多");

           for (int i =0;i<artMaxNum.Length;i++)
           {
               bytTmp[i] = new byte[20];
               n = 0;
               bytTmp[i][n++] = Convert.ToByte(artMaxNum.Length);
               bytTmp[i][n++] = Convert.ToByte(i);

               // artno is padded on the right with zeros to six digits, so "12" becomes "120000"
               // and is sent as 12 00 00.
               if (artno[i].Length > 6)    ///物资编号
                   throw new ApplicationException("物品编号字符太多");
               string strTmp = artno[i] + Fill("0", 6 - artno[i].Length);
               bytSub = StringToBcd(strTmp);
               for (int j = 0; j < bytSub.Length; j++)
               {

                   bytTmp[i][n++] = bytSub[j];
               }

               if (artNoLen[i].Length > 6)   ///物资编号长度
                   throw new ApplicationException("物品编号长度字符太多");
               // Padded on the left to two digits, so "5" becomes 0x05, and only the first BCD
               // byte goes into the record.
               strTmp = Fill("0", 2 - artNoLen[i].Length) + artNoLen[i];
               bytSub = StringToBcd(strTmp);
               bytTmp[i][n++] = bytSub[0];

               if (artMaxNum[i].Length > 4)     ///最大数量
                   throw new ApplicationException("物品最大数量字符太多");
               // Padded on the left to four digits, so "50" becomes 00 50.
               strTmp = Fill("0", 4 - artMaxNum[i].Length) + artMaxNum[i];
               bytSub = StringToBcd(strTmp);
               for (int j = 0; j < bytSub.Length; j++)
               {

                   bytTmp[i][n++] = bytSub[j];
               }
               // artNext has no length check. A value whose padded length is odd, such as "123",
               // makes StringToBcd throw.
               strTmp = Fill("0", 2 - artNext[i].Length) + artNext[i];
               bytSub = StringToBcd(strTmp);
               for (int j = 0; j < bytSub.Length; j++)
               {

                   bytTmp[i][n++] = bytSub[j];
               }
               // Length is measured in gb2312 bytes, where a Chinese character counts as two, so
               // the limit is 10 bytes rather than 10 characters.
               if (GetByteLength(artname[i]) > 10)    ///物资名称
                   throw new ApplicationException("名称字符太长");
               bytTmp[i][n++] = (byte)GetByteLength(artname[i]);
               bytSub = StringToByte(artname[i] + Fill(" ", 10 - GetByteLength(artname[i])));
               for (int j = 0; j < bytSub.Length; j++)
               {

                   bytTmp[i][n++] = bytSub[j];
               }
           }
           // Each record goes over its own connection: connect, send, close. A failed record
           // returns false at once, and records already sent stay on the device. The other arrays
           // must be at least as long as artMaxNum.
           for (int i = 0; i < artMaxNum.Length; i++ )
                if (HSConnect(sPort))
                {
                    if (!HSData(COMM_CMD_DOWN_ARTNO, 20, bytTmp[i]))
                    {
                        _HsSerialPort.Close();
                        return false;
                    }
                    _HsSerialPort.Close();
                }
          _HsSerialPort.Close();
          
          return true;
       }
        /// <summary>
        /// 清除预处理流水
        /// </summary>
        /// <returns></returns>
        public bool HSClearPreRec(string sPort)
        {
            if (HSConnect(sPort))
                if (HSCommand(COMM_CLR_PREREC))
                {
                    _HsSerialPort.Close();
                    return true;
                }
            _HsSerialPort.Close();
            return false;
        }
        /// <summary>
        /// 下载节点信息
        /// </summary>
        /// <param name="nodeno">节点号</param>
        /// <param name="nodename">节点名称</param>
        /// <returns></returns>
        public bool HSSetNodeInfo(string sPort,string nodeno,string nodename)
        {
            // The payload is the BCD of nodeno followed by the gb2312 bytes of nodename in a
            // 30-byte buffer, with the rest left zero. The full 30 bytes are always sent. nodeno
            // needs an even length, and combined data over 30 bytes throws.
            byte[] bytTmp1 = StringToBcd(nodeno);
            byte[] bytTmp2 = StringToByte(nodename);
            byte[] bytTmp  = new byte[30];
            
            for (int i = 0; i < bytTmp1.Length; i++)
            {
                bytTmp[i] = bytTmp1[i];
            }
            for (int i = 0; i < bytTmp2.Length; i++)
            {
                bytTmp[i + bytTmp1.Length] = bytTmp2[i];
            }
            if (HSConnect(sPort))
            {
                if (HSData(COMM_CMD_DOWN_NODEINFO, 30, bytTmp))
                {
                    _HsSerialPort.Close();
                    return true;
                }
            }
            _HsSerialPort.Close();
            return false;
        }
        /// <summary>
        /// 设置Pos编号
        /// </summary>
        /// <param name="posno">Pos编号</param>
        /// <returns></returns>
        public bool HSSetPosInfo(string sPort,string posno)
        {
            byte[] bytSrc = Encoding.GetEncoding("gb2312").GetBytes(posno);
            for (int k = 0; k < bytSrc.Length / 2; k++)
            {
			    // Packs pairs of characters in place into the front of the array, using the low
			    // nibble of each. For example, "1234567890" puts 12 34 56 78 90 into the first
			    // five bytes, which HSData then sends. posno must encode to at least five bytes.
			    bytSrc[k] = (byte)((bytSrc[2 * k] << 4) & 0xF0 | (bytSrc[2 * k + 1] & 0x0F));
            }
            if (HSConnect(sPort))
                if (HSData(COMM_CMD_DOWN_POSINFO, 5, bytSrc))
                {
                    _HsSerialPort.Close();
                    return true;
                }
            _HsSerialPort.Close();
            return false;
        }
        /// <summary>
        /// 同步时间
        /// </summary>
        /// <returns></returns>
        public bool HSTimeSync(string sPort)
        {
            // The local time is sent as 12 ASCII digits, without BCD packing.
            string strTime = System.DateTime.Now.ToString("yyMMddHHmmss");
            byte[] bytTmp = System.Text.Encoding.GetEncoding("gb2312").GetBytes(strTime);
            if (HSConnect(sPort))
                if (HSData(COMM_CMD_TIMESYNC, 12, bytTmp))
                {
                    _HsSerialPort.Close();
                    return true;
                }
            _HsSerialPort.Close();
            return false;

        }

        /// <summary>
        /// 流水全部清除
        /// </summary>
        /// <returns></returns>
        public bool HSClearRec(string sPort)
        {
            if (HSConnect(sPort))
                if (HSCommand(COMM_CMD_ERASEREC))
                {
                    _HsSerialPort.Close();
                    return true;
                }
            _HsSerialPort.Close();
            return false;
        }
        /// <summary>
        /// 下载兑换币信息
        /// </summary>
        /// <returns></returns>
        public bool HSSetCurrencyInfo(string sPort, string[] artno, string[] artname)
        {
            // Builds records of [count, index, 1 BCD byte of the code, name byte length, name
            // bytes up to 16], which fills at most 20 bytes; unused bytes stay zero.
            byte[][] bytTmp = new byte[10][];
            byte[] bytSub;
            int n = 0;
            if (artno.Length > 10)
                throw new ApplicationException("币种太多");

            for (int i = 0; i < artno.Length; i++)
            {
                bytTmp[i] = new byte[20];
                n = 0;
                bytTmp[i][n++] = Convert.ToByte(artno.Length);
                bytTmp[i][n++] = Convert.ToByte(i);

                // Exactly two characters are required, so the Fill below adds nothing.
                if (artno[i].Length != 2)    ///币种编号
                    throw new ApplicationException("物品编号为2位字符");
                string strTmp = artno[i] + Fill("0", 2 - artno[i].Length);
                bytSub = StringToBcd(strTmp);
                for (int j = 0; j < bytSub.Length; j++)
                {
                    bytTmp[i][n++] = bytSub[j];
                }
                if (GetByteLength(artname[i]) > 16)    // 名称
                    throw new ApplicationException("名称字符太长");
                bytTmp[i][n++] = (byte)GetByteLength(artname[i]);
                // An empty name makes StringToByte throw.
                bytSub = StringToByte(artname[i]);
                for (int j = 0; j < bytSub.Length; j++)
                {
                    bytTmp[i][n++] = bytSub[j];
                }
            }
            // Same pattern as the article download: one connection per record, and the first
            // failure returns false.
            for (int i = 0; i < artno.Length; i++)
                if (HSConnect(sPort))
                {
                    if (!HSData(COMM_DOWN_CURRENCY, 20, bytTmp[i]))
                    {
                        _HsSerialPort.Close();
                        return false;
                    }
                    _HsSerialPort.Close();
                }
            _HsSerialPort.Close();

            return true;
        }
        #region 通用子程序
        /// <summary>
        /// Repeats s num times; a num of zero or less gives an empty string.
        /// </summary>
        public static string Fill(string s, int num)
        {
            StringBuilder strBuild = new StringBuilder(null);
            while (num-- > 0)
                strBuild.Append(s);
            return strBuild.ToString();
        }
        /// <summary>
        /// 将字符串转为BCD码
        /// </summary>
        /// <param name="Value">要转换的数值</param>
        /// <returns>结果</returns>
        private byte[] StringToBcd(string Value)
        {
            // Non-empty, even-length input is required. Each pair becomes one byte, with the high
            // nibble from the first character's low four bits, so "12" (0x31 0x32) becomes 0x12.
            // Non-digits are packed by their low nibbles too.
            if (Value.Length < 1)
            {
                throw new Exception("没有转BCD码的数据！");
            }
            if (Value.Length % 2 != 0)
            {
                throw new Exception("转BCD码的长度不是偶数！");
            }
            byte[] TempArr = StringToByte(Value);
            byte[] ResultArr = new byte[Value.Length / 2];
            for (int k = 0; k < Value.Length / 2; k++)
            {
                ResultArr[k] = (byte)(((TempArr[2 * k] << 4) & 0xF0) | (TempArr[2 * k + 1] & 0x0F));
            }
            return ResultArr;
        }

        /// <summary>
        /// Counts gb2312 bytes, so the results match what StringToByte sends.
        /// </summary>
        private static int GetByteLength(string text)
        {
            return System.Text.Encoding.GetEncoding("gb2312").GetBytes(text).Length;
        }
        /// <summary>
        /// 将字符串转换成字节数组
        /// </summary>
        /// <param name="Value">要转换的数值</param>
        /// <returns>结果</returns>
        private byte[] StringToByte(string Value)
        {
            // Null or empty input throws here, so every caller needs at least one character.
            if ((Value == null) || (Value == string.Empty))
            {
                throw new Exception("要转Byte的字符串不能为空！");
            }
            return System.Text.Encoding.GetEncoding("gb2312").GetBytes(Value);
        }
        #endregion
        }
}
