/*
 * Builds and parses a task file kept as a hex string. The file is an 8-byte header, a table of up
 * to 100 two-byte block addresses, and chained blocks; each block is a 4-byte head (length, next
 * address) followed by block data that lists articles by exchange mode. BuildTaskInfo turns a
 * TaskStruct's UnFetch details into this layout and serializes it. ReduceTaskInfo goes the other
 * way: it calls ReduceTaskFile, which reads the address table and hands each address to
 * ReduceBlockHead. ReduceBlockHead walks each node's chain and chooses a block-data parser by the
 * node's POS version, and every block is appended to one shared TaskFile.BlockHeadList that the
 * ABC parsers also read back to attach cash amounts. A DataSet subclass adds cell and row-count
 * access to its first table.
 */
using System;

using System.Text;
using System.Data.Sql;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Data.Odbc;
using System.Data;
using System.Globalization;
using Sybase.Data.AseClient;
using System.Net.NetworkInformation;

namespace HkExchangeSystem
{
    /// <summary>
    /// 读取工引文件
    /// </summary>
    public class CardArtInfo
    {//工引文件信息--BlockHead块--BlockData块--ArtData块

        private int times = 1;

        #region method

        # region build

        /// <summary>
        /// 构建工引任务文件信息
        /// </summary>
        /// <returns></returns>
        public static string BuildTaskInfo(TaskStruct tcs)
        {
            // The check comes before any TaskFile exists. A null or empty task number throws
            // ApplicationException before any detail is read.
            if (string.IsNullOrEmpty(tcs.TaskNo)) throw new ApplicationException("任务号不可为空！");

            TaskFile tf = new TaskFile();
            tf.TaskNo = tcs.TaskNo;
            tf.BlockIndexList = new List<ushort>();
            tf.BlockHeadList = new List<BlockHead>();

            // Blocks start after the fixed header: 8 bytes for the 2-byte length and the
            // 12-character task number, then 100 two-byte entries of the address table. The first
            // block therefore sits at byte 208. Every address here counts bytes, i.e. pairs of hex
            // characters, which is how ReduceBlockHead reads them back.
            ushort address = 8 + 2 * 100;
            int start = 0; string sysNodeNo = string.Empty;
            // First pass: details without OfUnit. Each UnFetch detail becomes its own block with
            // its own slot in the address table. Details in any other mode are skipped here and in
            // the second pass, so only UnFetch details are ever written.
            for (int i = 0; i < tcs.DetailInfo.Count; i++)
            {
                if (string.IsNullOrEmpty(tcs.DetailInfo[i].OfUnit))
                {//单个网点
                    if (tcs.DetailInfo[i].ExchgMode != ExchgMode.UnFetch) continue;

                    BlockData bd = new BlockData();
                    bd.NodeExchger1 = tcs.DetailInfo[i].NodeExhchger1;
                    bd.NodeExchger2 = tcs.DetailInfo[i].NodeExhchger2;
                    bd.ExchgTime = tcs.DetailInfo[i].ExchgTime;
                    bd.ArtDataList = new List<ArtData>();
                    foreach (TaskDetailArtInfoStruct tdais in tcs.DetailInfo[i].ArtInfo)
                    {
                        ArtData ad = new ArtData();
                        ad.ExchgMode = tcs.DetailInfo[i].ExchgMode;
                        ad.ArtType = tdais.ArtTypeNo;
                        ad.ArtNum = tdais.Number;
                        ad.ListMenu = tdais.DetailListNo;
                        ad.ArtMoneyInfo = tdais.MoneyInfo;
                        // Each system article number is turned into the article number stored in
                        // the file. ReduceTaskInfo rebuilds system numbers from these with
                        // Article.GetSysArtNo.
                        ad.ArtNoList = tdais.SysArtNo.ConvertAll<string>((string sysartno) => { return new Article(sysartno).ArtNo; });
                        bd.ArtDataList.Add(ad);
                    }
                    // The slot takes address before it is advanced, so it points at the start of
                    // this block.
                    tf.BlockIndexList.Add(address);
                    // The block length in bytes is half the block data's length plus 4 for the
                    // head. This matches ReduceBlockHead, which reads (length - 4) * 2 characters
                    // after an 8-character head. The ushort cast truncates, and address += bdl
                    // wraps past 65535 in C#'s default unchecked context.
                    ushort bdl = (ushort)(bd.Length / 2 + 4);
                    tf.BlockHeadList.Add(new BlockHead(bdl, 0, bd, 0));

                    address += bdl;
                }
            }           

            // Second pass: details with OfUnit. Several details with the same SysNodeNo share one
            // address-table slot and are linked through their heads' NextBlockAddress. Their
            // blocks follow all blocks from the first pass.
            start = 0; sysNodeNo = string.Empty;
            // Maps a SysNodeNo to the BlockHeadList index of its most recent block, so the next
            // block for that node can be linked from it.
            Dictionary<string, int> lastBlock = new Dictionary<string, int>();//网点最后写入的数据块在块列表中的位置
            for (int i = 0; i < tcs.DetailInfo.Count; i++)
            {
                if (!string.IsNullOrEmpty(tcs.DetailInfo[i].OfUnit))
                {//多网点
                    if (tcs.DetailInfo[i].ExchgMode != ExchgMode.UnFetch) continue;

                    BlockData bd = new BlockData();
                    bd.OfUnit = tcs.DetailInfo[i].OfUnit;
                    bd.NodeExchger1 = tcs.DetailInfo[i].NodeExhchger1;
                    bd.NodeExchger2 = tcs.DetailInfo[i].NodeExhchger2;
                    bd.ExchgTime = tcs.DetailInfo[i].ExchgTime;
                    bd.ArtDataList = new List<ArtData>();
                    foreach (TaskDetailArtInfoStruct tdais in tcs.DetailInfo[i].ArtInfo)
                    {
                        ArtData ad = new ArtData();
                        ad.ExchgMode = tcs.DetailInfo[i].ExchgMode;
                        ad.ArtType = tdais.ArtTypeNo;
                        ad.ArtNum = tdais.Number;
                        ad.ListMenu = tdais.DetailListNo;
                        ad.ArtMoneyInfo = tdais.MoneyInfo;
                        ad.ArtNoList = tdais.SysArtNo.ConvertAll<string>((string sysartno) =>
                        { return new Article(sysartno).ArtNo; });
                        bd.ArtDataList.Add(ad);
                    }

                    // Looks for an earlier UnFetch detail with the same SysNodeNo, so only the
                    // first such detail gets a table slot; later ones are reachable only through
                    // the chain. The search covers all earlier details, including those handled by
                    // the first pass.
                    start = -1;
                    for (int s = 0; s < i; s++)
                    {
                        if (tcs.DetailInfo[s].SysNodeNo == tcs.DetailInfo[i].SysNodeNo && tcs.DetailInfo[s].ExchgMode == ExchgMode.UnFetch)
                        {
                            start = s;
                            break;
                        }
                    }
                    if (start < 0)
                    {
                        // The slot takes the current address, where this block is about to be
                        // placed.
                        tf.BlockIndexList.Add(address);
                    }
                    // sysNodeNo is the lastBlock key, so chaining follows SysNodeNo, not OfUnit.
                    sysNodeNo = tcs.DetailInfo[i].SysNodeNo;
                    ushort bdl = (ushort)(bd.Length / 2 + 4);

                    // TryGetValue overwrites start, setting it to 0 when the key is missing.
                    // Inside this branch start is only the list index of the previous head.
                    if (lastBlock.TryGetValue(sysNodeNo, out start))
                    {//同网点的上一数据块链到本块
                        // The previous head is copied out, changed and stored back, so the new
                        // NextBlockAddress reaches the list even if BlockHead is a value type.
                        // Example: node N has blocks of 40 bytes at 238 and then one at 278. The
                        // second block finds the first in lastBlock, sets its NextBlockAddress to
                        // 278, and gets no table slot of its own.
                        BlockHead bh = tf.BlockHeadList[start];
                        bh.NextBlockAddress = address;
                        tf.BlockHeadList[start] = bh;
                    }
                    // Recorded before Add, so Count is the index the new head is about to take.
                    lastBlock[sysNodeNo] = tf.BlockHeadList.Count;
                    tf.BlockHeadList.Add(new BlockHead(bdl, 0, bd, 0));
                    // Only the address advances here. The link to this block is written when a
                    // later block of the same node arrives.
                    address += bdl;
                }
            }
            while (tf.BlockIndexList.Count < 100) tf.BlockIndexList.Add(0);

            // The table was just padded with zero entries up to 100, and ReduceTaskFile stops at
            // the first entry below 208, so those zeros end the table on reading. TaskLength is
            // set last because it is half the whole serialized length, which needs all blocks and
            // padding in place.
            tf.TaskLength = (ushort)(tf.Length / 2);
            return tf.ToString();
        }

        #endregion

        #region reduce

        /// <summary>
        /// 解析工引任务文件信息
        /// </summary>
        /// <param name="sbData">数据信息</param>
        /// <param name="ts">工引任务</param>
        public static void ReduceTaskInfo(StringBuilder sbData, List<string> sysNodeList, ref TaskStruct ts)
        {
            // ReduceTaskFile fills tf from the string. Each article entry of each block then
            // becomes a detail row, merged with an existing row when key, mode and time match.
            TaskFile tf = new TaskFile(); ReduceTaskFile(sbData, sysNodeList, ref tf);

            ts.TaskNo = tf.TaskNo;
            ts.DetailInfo = new List<TaskDetailStruct>();
            foreach (BlockHead bh in tf.BlockHeadList)
            {
                // A zero-length head is the placeholder ReduceBlockHead adds when no complete head
                // could be read. It carries no block data.
                if (bh.BlockHeadLength == 0)
                {
                    continue;
                }

                foreach (ArtData ad in bh.BlockData.ArtDataList)
                {
                    TaskDetailStruct tds = new TaskDetailStruct();
                    // Exchanger width depends on the node's bank number: "04" keeps 12 characters,
                    // and every other value keeps 6.
                    int exchgerLength = 6;

                    switch (new Node(sysNodeList[bh.BlockIndex]).OfBranch.OfBank.BankNo)
                    {
                        case "08":                              
                            exchgerLength = 6;   break;
                        case "02":
                            exchgerLength = 6; break;
                        case "04":
                            exchgerLength = 12; break;
                        default:
                            exchgerLength = 6; break;
                    }

                    // BlockIndex is the table position set in ReduceTaskFile, which pairs table
                    // slot i with sysNodeList[i].
                    tds.SysNodeNo = sysNodeList[bh.BlockIndex];
                    tds.OfUnit = bh.BlockData.OfUnit;
                    // Substring throws when the stored exchanger is shorter than exchgerLength.
                    // For example, the ABC parsers store only 6 characters, which is too short
                    // when the bank number is "04".
                    tds.NodeExhchger1 = bh.BlockData.NodeExchger1.Substring(0, exchgerLength);
                    tds.NodeExhchger2 = bh.BlockData.NodeExchger2.Substring(0, exchgerLength);
                    tds.ExchgTime = bh.BlockData.ExchgTime;
                    tds.ArtInfo = new List<TaskDetailArtInfoStruct>();
                    tds.ExchgMode = ad.ExchgMode;

                    // Every row starts as complete. Enter takes the block's fetch date as its
                    // time, UnFetch marks the row as an exception, and the other modes keep the
                    // block's time.
                    tds.TaskDetailState = TaskDetailState.StateComplete;
                    switch (ad.ExchgMode)
                    {
                        case ExchgMode.Enter:
                            tds.ExchgTime = ad.FetchDate; break;
                        case ExchgMode.UnFetch:
                            tds.TaskDetailState = TaskDetailState.StateException; break;
                        case ExchgMode.Fetched:
                            break;
                        case ExchgMode.Deliver:
                            break;
                    }
                    // Rows merge when their key (OfUnit, or SysNodeNo when OfUnit is empty), mode
                    // and time all match. On a match the existing row is reused, and the new tds
                    // contributes only its article info.
                    int index = ts.DetailInfo.FindIndex((s) => {   //任务头明细文件中SysNodeNo非同一网点/单位原则上是区分条目支持多次指令（网点不同、去程触发时间不同、回程触发时间不同 三个原则符合其中两个则指令条目重复）
                        return (string.IsNullOrEmpty(s.OfUnit) ? s.SysNodeNo : s.OfUnit) == (string.IsNullOrEmpty(tds.OfUnit) ? tds.SysNodeNo : tds.OfUnit) && s.ExchgMode == tds.ExchgMode && s.ExchgTime == tds.ExchgTime;
                    });
                    if (index < 0)
                    {
                        ts.DetailInfo.Add(tds);
                        index = ts.DetailInfo.Count - 1;
                    }

                    TaskDetailArtInfoStruct tdais = new TaskDetailArtInfoStruct();
                    tdais.ArtTypeNo = ad.ArtType;
                    tdais.Number = ad.ArtNum;
                    tdais.ArtNo = ad.ArtNoList;
                    tdais.DetailListNo = ad.ListMenu;
                    tdais.MoneyInfo = ad.ArtMoneyInfo;
                    // System article numbers are rebuilt from the same key, the article type and
                    // each article number. The lambda runs after tdais.ArtTypeNo is set.
                    tdais.SysArtNo = ad.ArtNoList.ConvertAll<string>(ArtNo => { return Article.GetSysArtNo(string.IsNullOrEmpty(tds.OfUnit) ? tds.SysNodeNo : tds.OfUnit, tdais.ArtTypeNo, ArtNo); });

                    // The article info is added through the list reference, so it lands in the
                    // stored row whether that row was just added or found.
                    ts.DetailInfo[index].ArtInfo.Add(tdais);
                }
            }
        }

        /// <summary>
        /// 解析工引文件块头信息
        /// </summary>
        /// <param name="sbData">数据信息</param>
        /// <param name="nIndex">网点索引</param>
        /// <param name="node">网点</param>
        /// <param name="nAddrIndex">指定地址</param>
        /// <param name="tf">工引文件信息</param>
        public static void ReduceBlockHead(StringBuilder sbData, int nIndex, Node node, int nAddrIndex, ref TaskFile tf)
        {
            BlockHead bh = new BlockHead();
            // A head needs 8 characters starting at nAddrIndex * 2: 4 for the length and 4 for the
            // next address. Addresses count bytes, hence the doubling.
            bool hasHead = nAddrIndex >= 0 && nAddrIndex * 2 + 8 <= sbData.Length;
            if (hasHead)
                bh.BlockHeadLength = (ushort)CardOper.Hex2Int(sbData.ToString(nAddrIndex * 2, 4), 4);

            // The block is also rejected when its stated byte length is larger than the bytes left
            // from its start. Example: length 40 at address 300 in a 660-character string leaves
            // (660 - 600) / 2 = 30 bytes, so it fails.
            if (!hasHead || bh.BlockHeadLength > (sbData.Length - nAddrIndex * 2) / 2) //包含数据不全
            {
                // On a broken head, the most recently added head is taken out and re-added with
                // NextBlockAddress 0, marking the chain as cut. With an empty list, a zero-length
                // head is added instead, which ReduceTaskInfo skips. No data from the broken head
                // is kept.
                if (tf.BlockHeadList.Count > 0)
                {//舍弃不完整的块头数据
                    bh = tf.BlockHeadList[tf.BlockHeadList.Count - 1];
                    tf.BlockHeadList.RemoveAt(tf.BlockHeadList.Count - 1);
                }
                else bh.BlockHeadLength = 0;//没有完整的块头数据
                bh.NextBlockAddress = 0; tf.BlockHeadList.Add(bh); return;//游标地址断裂设置
            }

            // The next-block address is the 4 hex characters after the length. A value of 0, or
            // one not above nAddrIndex, ends the chain below.
            bh.NextBlockAddress = (ushort)CardOper.Hex2Int(sbData.ToString(nAddrIndex * 2 + 4, 4), 4);

            // Every head of one chain gets the same nIndex, which ties it to one node.
            bh.BlockIndex = nIndex;
            bh.BlockData = new BlockData();
            bool isReducBD = false;
            // The parser is chosen by the node's POS version: "01" and "02" use the ABC parsers,
            // the two special versions parse nothing and fall into the failure branch, and any
            // other version uses ReduceBlockData. Block data starts after the 8-character head and
            // spans (BlockHeadLength - 4) * 2 characters.
            switch (node.AssignPos.PosVersion.VersionNO)
            {
                case "01":
                    // The ABC parsers get the index of the last head already in the list, because
                    // this head has not been added yet. The index is -1 when the list is empty.
                    isReducBD = ReduceBlockData_ABC1(sbData.ToString(nAddrIndex * 2 + 8, (bh.BlockHeadLength - 4) * 2), ref bh.BlockData, tf.BlockHeadList.Count - 1, ref tf); break;
                case "02":
                    isReducBD = ReduceBlockData_ABC2(sbData.ToString(nAddrIndex * 2 + 8, (bh.BlockHeadLength - 4) * 2), ref bh.BlockData, tf.BlockHeadList.Count - 1, ref tf); break;
                case "特殊版本一":
                    break;
                case "特殊版本二":
                    break;
                default:
                    isReducBD = ReduceBlockData(sbData.ToString(nAddrIndex * 2 + 8, (bh.BlockHeadLength - 4) * 2), ref bh.BlockData); break;
            }

            if (isReducBD)
            {//解析块数据成功
                // A parsed block with no article entries is not stored, but its chain is still
                // followed.
                if (bh.BlockData.ArtDataList.Count > 0) tf.BlockHeadList.Add(bh);

                // Only forward links are followed, so a chain cannot loop. Each link recurses
                // once, so recursion depth equals chain length.
                if (bh.NextBlockAddress > 0 && bh.NextBlockAddress > nAddrIndex)
                {//游标地址为链有效
                    ReduceBlockHead(sbData, nIndex, node, bh.NextBlockAddress, ref tf);
                }
            }
            else
            {
                // Same placeholder handling as for an incomplete head: the last head is re-added
                // with a cut chain, or an empty head is added.
                if (tf.BlockHeadList.Count > 0)
                {//舍弃不完整的块头数据
                    bh = tf.BlockHeadList[tf.BlockHeadList.Count - 1];
                    tf.BlockHeadList.RemoveAt(tf.BlockHeadList.Count - 1);
                }
                else bh.BlockHeadLength = 0;//没有完整的块头数据
                bh.NextBlockAddress = 0; tf.BlockHeadList.Add(bh); return;//游标地址断裂设置
            }
        }



        /// <summary>
        /// 解析工引文件数据块信息--ABC1
        /// </summary>
        /// <param name="szData">数据内容</param>
        /// <param name="blockData">文件快数据信息</param>
        /// <returns>解析成功否</returns>
        public static bool ReduceBlockData_ABC1(string szData, ref BlockData blockData, int tfnIndex, ref TaskFile tf)
        {
            // ABC1 layout: exchanger 1 at 0 and exchanger 2 at 12, keeping only the first 6
            // characters of each; a 12-character yyMMddHHmmss time at 24; then article entries
            // from 36. At least one character past this header is required.
            if (szData.Length <= 36) return false;
            blockData.NodeExchger1 = szData.Substring(0, 6);
            blockData.NodeExchger2 = szData.Substring(12, 6);
            string dts = szData.Substring(24, 12);
            // The two-digit groups are joined with slashes, a space and colons to match the
            // pattern. A failed parse is ignored and leaves ExchgTime at default(DateTime).
            DateTime.TryParseExact(dts.Substring(0, 2) + "/" + dts.Substring(2, 2) + "/" + dts.Substring(4, 2)
                + " " + dts.Substring(6, 2) + ":" + dts.Substring(8, 2) + ":" + dts.Substring(10, 2), "yy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out blockData.ExchgTime);
            blockData.ArtDataList = new List<ArtData>();

            // curDataLength counts unread characters and start is the read position. Each read
            // checks the remaining count first and returns false when it is short.
            int curDataLength = szData.Length - 36;
            int start = 36;
            //                取下个 2位部分：交接方式。
            //              交接方式：
            //              01 -- 未交接
            //              02 -- 上交
            //              03 -- 入库接收
            //              04 -- 下发
            //              05 -- 出库分发
            while (curDataLength > 0)
            {
                ArtData ad = new ArtData();
                if (curDataLength < 2)  return false;
                string exchgMode = szData.Substring(start, 2);//交接方式
                // An unknown mode code fails the whole block, and ReduceBlockHead then discards
                // it.
                switch (exchgMode)
                {
                    case "01":
                        ad.ExchgMode = ExchgMode.UnFetch; break;
                    case "02":
                        ad.ExchgMode = ExchgMode.Fetched; break;
                    case "03":
                        ad.ExchgMode = ExchgMode.Enter; break;
                    case "04":
                        ad.ExchgMode = ExchgMode.Deliver; break;
                    case "05":
                        ad.ExchgMode = ExchgMode.Dispatch; break;
                    case "A0":
                        ad.ExchgMode = ExchgMode.CashFetched; break;
                    default:
                        return false;
                }
                start += 2; curDataLength -= 2;
                //取下个 6位部分：工引类型引_统一编码。

                if (exchgMode == "A0")
                {
                    // An A0 entry carries cash amounts for an earlier block (tfnIndex) instead of
                    // articles. The same characters from cashStart are parsed twice: once for the
                    // first Fetched entry of type "现金箱", and once for the first Fetched entry of
                    // type "现金票据箱".
                    int cashStart = start; int cashLength = curDataLength;
                    // Setting i to Count after a match ends the loop, so only the first matching
                    // entry in each pass is filled.
                    for (int i = 0; i < tf.BlockHeadList[tfnIndex].BlockData.ArtDataList.Count; i++)
                    {
                        if (tf.BlockHeadList[tfnIndex].BlockData.ArtDataList[i].ExchgMode == ExchgMode.Fetched
                           && new ArtType(tf.BlockHeadList[tfnIndex].BlockData.ArtDataList[i].ArtType).TypeName == "现金箱")
                        {
                            if (curDataLength < 4) return false;
                            // Cash layout: a 4-digit box count, then for each box a 6-character
                            // article number, a 2-digit amount count and 12 characters per amount.
                            // int.Parse throws FormatException on non-digit text instead of
                            // returning false.
                            int boxCount = int.Parse(szData.Substring(start, 4)); start += 4; curDataLength -= 4;
                            for (int j = 0; j < boxCount; j++)
                            {
                                int nArtLength = 6;

                                if (curDataLength < nArtLength) return false;
                                string artNo = szData.Substring(start, nArtLength);
                                start += nArtLength; curDataLength -= nArtLength;

                                if (curDataLength < 2) return false;
                                int moneyCount = int.Parse(szData.Substring(start, 2)); start += 2; curDataLength -= 2;
                                CashInfos ci = new CashInfos();
                                ci.cashInfo = new List<MoneyData>();
                                for (int s = 0; s < moneyCount; s++)
                                {
                                    if (curDataLength < 12) return false;
                                    MoneyData md = new MoneyData();
                                    // Each amount is a 2-character type, parsed by Enum.Parse
                                    // (which also accepts numeric text), plus 8 integer and 2
                                    // fraction digits joined with a dot. Example: "00001500" and
                                    // "00" give "00001500.00".
                                    md.moneyType = (MoneyType)Enum.Parse(typeof(MoneyType), szData.Substring(start, 2));
                                    md.moneyNum = szData.Substring(start + 2, 8) + "." + szData.Substring(start + 10, 2);
                                    start += 12; curDataLength -= 12;
                                    ci.cashInfo.Add(md);
                                }
                                // The box's amounts are added to every matching article number of
                                // the target entry. ArtMoneyInfo was created when that entry was
                                // parsed as a cash type.
                                foreach (string an in tf.BlockHeadList[tfnIndex].BlockData.ArtDataList[i].ArtNoList)
                                {
                                    if (artNo == an)
                                        tf.BlockHeadList[tfnIndex].BlockData.ArtDataList[i].ArtMoneyInfo.Add(ci);
                                }
                            }
                            i = tf.BlockHeadList[tfnIndex].BlockData.ArtDataList.Count;
                        }
                    }
                    // Restored so the second pass reads the same characters as the first.
                    start = cashStart; curDataLength = cashLength;
                    for (int i = 0; i < tf.BlockHeadList[tfnIndex].BlockData.ArtDataList.Count; i++)
                    {
                        if (tf.BlockHeadList[tfnIndex].BlockData.ArtDataList[i].ExchgMode == ExchgMode.Fetched
                           && new ArtType(tf.BlockHeadList[tfnIndex].BlockData.ArtDataList[i].ArtType).TypeName == "现金票据箱")
                        {
                            if (curDataLength < 4) return false;
                            int boxCount = int.Parse(szData.Substring(start, 4)); start += 4; curDataLength -= 4;
                            for (int j = 0; j < boxCount; j++)
                            {
                                int nArtLength = 6;

                                if (curDataLength < nArtLength) return false;
                                string artNo = szData.Substring(start, nArtLength);
                                start += nArtLength; curDataLength -= nArtLength;

                                if (curDataLength < 2) return false;
                                int moneyCount = int.Parse(szData.Substring(start, 2)); start += 2; curDataLength -= 2;
                                CashInfos ci = new CashInfos();
                                ci.cashInfo = new List<MoneyData>();
                                for (int s = 0; s < moneyCount; s++)
                                {
                                    if (curDataLength < 12) return false;
                                    MoneyData md = new MoneyData();
                                    md.moneyType = (MoneyType)Enum.Parse(typeof(MoneyType), szData.Substring(start, 2));
                                    md.moneyNum = szData.Substring(start + 2, 8) + "." + szData.Substring(start + 10, 2);
                                    start += 12; curDataLength -= 12;
                                    ci.cashInfo.Add(md);
                                }
                                foreach (string an in tf.BlockHeadList[tfnIndex].BlockData.ArtDataList[i].ArtNoList)
                                {
                                    if (artNo == an)
                                        tf.BlockHeadList[tfnIndex].BlockData.ArtDataList[i].ArtMoneyInfo.Add(ci);
                                }
                            }
                            i = tf.BlockHeadList[tfnIndex].BlockData.ArtDataList.Count;
                        }
                    }
                    // break leaves the while loop. An A0 entry therefore ends the block, and the
                    // method returns true with any further characters unread.
                    break;
                }

                // A normal entry is a 6-character type, a 4-digit count, then count article
                // numbers whose width comes from ArtType.ArtNoLength. When that width is 0, no
                // numbers are read.
                if (curDataLength < 6) return false;
                ad.ArtType = szData.Substring(start, 6);
                start += 6; curDataLength -= 6;
                //取下个 4位部分：工引数量。
                if (curDataLength < 4) return false;
                ad.ArtNum = int.Parse(szData.Substring(start, 4));
                start += 4; curDataLength -= 4;
                //循环n优先读取工引统一编号列表，否则工本卡面号列表
                ad.ArtNoList = new List<string>();
                int nArtLen = new ArtType(ad.ArtType).ArtNoLength;
                if (nArtLen > 0)
                {
                    for (int i = 0; i < ad.ArtNum; i++)
                    {
                        if (curDataLength < nArtLen) return false;
                        ad.ArtNoList.Add(szData.Substring(start, nArtLen));
                        start += nArtLen; curDataLength -= nArtLen;
                    }
                    //工引文件工引统一编号区域为N/A、A、N/N/A、A/A整字节对齐，不是偶数个16进制数的要做单字节对齐操作
                    if (ad.ArtNum * nArtLen % 2 == 1)
                    {
                        // Pads odd runs to whole bytes: 3 numbers of 7 characters take 21, so one
                        // more character is skipped to reach 22.
                        start++; curDataLength--;
                    }
                }
                //如果工引类型为现金票据箱，票据箱 表内容字段列表
                if (new ArtType(ad.ArtType).TypeName == "现金票据箱" || new ArtType(ad.ArtType).TypeName == "票据箱")
                {
                    // Bill-box types add a 4-digit list count and that many 7-character list
                    // entries, padded the same way. A count of 3 takes 21 characters plus 1.
                    if (curDataLength < 4) return false;
                    int listCount = int.Parse(szData.Substring(start, 4));
                    start += 4; curDataLength -= 4;
                    ad.ListMenu = new List<string>();
                    for (int i = 0; i < listCount; i++)
                    {
                        if (curDataLength < 7) return false;
                        ad.ListMenu.Add(szData.Substring(start, 7));
                        start += 7; curDataLength -= 7;
                    }
                    //网点处理机指令字段为N/A、A、N/N/A、A/A整字节对齐，不是偶数个16进制数的要做单字节对齐操作
                    if (listCount * 7 % 2 == 1)
                    {
                        start++; curDataLength--;
                    }
                }

                if (new ArtType(ad.ArtType).TypeName == "现金票据箱" || new ArtType(ad.ArtType).TypeName == "现金箱")
                {
                    // Cash types get an empty amount list here so that an A0 entry in a later
                    // block can fill it.
                    ad.ArtMoneyInfo = new List<CashInfos>();
                }

                blockData.ArtDataList.Add(ad);
            }

            // Reached once the characters run out after complete entries. An A0 entry returns here
            // early through its break.
            return true;
        }

        /// <summary>
        /// 解析工引文件数据块信息--ABC2
        /// </summary>
        /// <param name="szData">数据内容</param>
        /// <param name="blockData">文件快数据信息</param>
        /// <returns>解析成功否</returns>
        public static bool ReduceBlockData_ABC2(string szData, ref BlockData blockData, int tfnIndex, ref TaskFile tf)
        {
            // ABC2 adds a 6-character OfUnit in front. The exchangers sit at 6 and 18 (6
            // characters kept each), the time at 30, and entries start at 42.
            if (szData.Length <= 36 + 6) return false;
            blockData.OfUnit = szData.Substring(0, 6);
            blockData.NodeExchger1 = szData.Substring(6, 6);
            blockData.NodeExchger2 = szData.Substring(18, 6);
            string dts = szData.Substring(30, 12);
            DateTime.TryParseExact(dts.Substring(0, 2) + "/" + dts.Substring(2, 2) + "/" + dts.Substring(4, 2)
                + " " + dts.Substring(6, 2) + ":" + dts.Substring(8, 2) + ":" + dts.Substring(10, 2), "yy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out blockData.ExchgTime);
            blockData.ArtDataList = new List<ArtData>();

            int curDataLength = szData.Length - 36 - 6;
            int start = 36 + 6;
            //                取下个 2位部分：交接方式。
            //              交接方式：
            //              01 -- 未交接
            //              02 -- 上交
            //              03 -- 入库接收
            //              04 -- 下发
            //              05 -- 出库分发
            while (curDataLength > 0)
            {
                ArtData ad = new ArtData();

                if (curDataLength < 2)
                    return false;
                string exchgMode = szData.Substring(start, 2);//交接方式
                switch (exchgMode)
                {
                    case "01":
                        ad.ExchgMode = ExchgMode.UnFetch; break;
                    case "02":
                        ad.ExchgMode = ExchgMode.Fetched; break;
                    case "03":
                        ad.ExchgMode = ExchgMode.Enter; break;
                    case "04":
                        ad.ExchgMode = ExchgMode.Deliver; break;
                    case "05":
                        ad.ExchgMode = ExchgMode.Dispatch; break;
                    case "A0":
                        ad.ExchgMode = ExchgMode.CashFetched; break;
                    default:
                        return false;
                }
                start += 2; curDataLength -= 2;
                //取下个 6位部分：工引类型引_统一编码。

                if (exchgMode == "A0")
                {
                    // The cash target here is the first head in the list whose OfUnit equals this
                    // block's, with index 0 when none matches. The two passes then work as in
                    // ABC1.
                    int cashStart = start; int cashLength = curDataLength;

                    int unitIndex = 0;
                    for (int i = 0; i < tf.BlockHeadList.Count; i++)
                    {
                        if (tf.BlockHeadList[i].BlockData.OfUnit == blockData.OfUnit)
                        {
                            unitIndex = i;
                            break;
                        }
                    }
                    for (int i = 0; i < tf.BlockHeadList[unitIndex].BlockData.ArtDataList.Count; i++)
                    {
                        if (tf.BlockHeadList[unitIndex].BlockData.ArtDataList[i].ExchgMode == ExchgMode.Fetched
                           && new ArtType(tf.BlockHeadList[unitIndex].BlockData.ArtDataList[i].ArtType).TypeName == "现金箱")
                        {
                            if (curDataLength < 4) return false;
                            int boxCount = int.Parse(szData.Substring(start, 4)); start += 4; curDataLength -= 4;
                            for (int j = 0; j < boxCount; j++)
                            {
                                int nArtLength = 6;

                                if (curDataLength < nArtLength) return false;
                                string artNo = szData.Substring(start, nArtLength);
                                start += nArtLength; curDataLength -= nArtLength;

                                if (curDataLength < 2) return false;
                                int moneyCount = int.Parse(szData.Substring(start, 2)); start += 2; curDataLength -= 2;
                                CashInfos ci = new CashInfos();
                                ci.cashInfo = new List<MoneyData>();
                                for (int s = 0; s < moneyCount; s++)
                                {
                                    if (curDataLength < 12) return false;
                                    MoneyData md = new MoneyData();
                                    md.moneyType =
                                        (MoneyType)Enum.Parse(typeof(MoneyType), szData.Substring(start, 2));
                                    md.moneyNum = szData.Substring(start + 2, 8) + "." +
                                                  szData.Substring(start + 10, 2);
                                    start += 12;
                                    curDataLength -= 12;
                                    ci.cashInfo.Add(md);
                                }
                                foreach (string an in tf.BlockHeadList[unitIndex].BlockData.ArtDataList[i].ArtNoList)
                                {
                                    if (artNo == an)
                                        tf.BlockHeadList[unitIndex].BlockData.ArtDataList[i].ArtMoneyInfo.Add(ci);
                                }
                            }
                            i = tf.BlockHeadList[unitIndex].BlockData.ArtDataList.Count;
                        }
                    }
                    // Restored so the "现金票据箱" pass reads the same characters as the "现金箱" pass.
                    start = cashStart; curDataLength = cashLength;
                    for (int i = 0; i < tf.BlockHeadList[unitIndex].BlockData.ArtDataList.Count; i++)
                    {
                        if (tf.BlockHeadList[unitIndex].BlockData.ArtDataList[i].ExchgMode == ExchgMode.Fetched
                           && new ArtType(tf.BlockHeadList[unitIndex].BlockData.ArtDataList[i].ArtType).TypeName == "现金票据箱")
                        {
                            if (curDataLength < 4) return false;
                            int boxCount = int.Parse(szData.Substring(start, 4)); start += 4; curDataLength -= 4;
                            for (int j = 0; j < boxCount; j++)
                            {
                                int nArtLength = 6;

                                if (curDataLength < nArtLength) return false;
                                string artNo = szData.Substring(start, nArtLength);
                                start += nArtLength; curDataLength -= nArtLength;

                                if (curDataLength < 2) return false;
                                int moneyCount = int.Parse(szData.Substring(start, 2)); start += 2; curDataLength -= 2;
                                CashInfos ci = new CashInfos();
                                ci.cashInfo = new List<MoneyData>();
                                for (int s = 0; s < moneyCount; s++)
                                {
                                    if (curDataLength < 12) return false;
                                    MoneyData md = new MoneyData();
                                    md.moneyType =
                                        (MoneyType)Enum.Parse(typeof(MoneyType), szData.Substring(start, 2));
                                    md.moneyNum = szData.Substring(start + 2, 8) + "." +
                                                  szData.Substring(start + 10, 2);
                                    start += 12;
                                    curDataLength -= 12;
                                    ci.cashInfo.Add(md);
                                }
                                foreach (string an in tf.BlockHeadList[unitIndex].BlockData.ArtDataList[i].ArtNoList)
                                {
                                    if (artNo == an)
                                        tf.BlockHeadList[unitIndex].BlockData.ArtDataList[i].ArtMoneyInfo.Add(ci);
                                }
                            }
                            i = tf.BlockHeadList[unitIndex].BlockData.ArtDataList.Count;
                        }
                    }
                    // As in ABC1, an A0 entry ends the block.
                    break;
                }

                if (curDataLength < 6) return false;
                ad.ArtType = szData.Substring(start, 6);
                start += 6; curDataLength -= 6;
                //取下个 4位部分：工引数量。
                if (curDataLength < 4) return false;
                ad.ArtNum = int.Parse(szData.Substring(start, 4));
                start += 4; curDataLength -= 4;
                //循环n优先读取工引统一编号列表，否则工本卡面号列表
                ad.ArtNoList = new List<string>();
                // Unlike ABC1, no pad character is skipped after an odd-length run of article
                // numbers. The list entries below are still padded.
                int nArtLen = new ArtType(ad.ArtType).ArtNoLength;
                if (nArtLen > 0)
                {
                    for (int i = 0; i < ad.ArtNum; i++)
                    {
                        if (curDataLength < nArtLen) return false;
                        ad.ArtNoList.Add(szData.Substring(start, nArtLen));
                        start += nArtLen; curDataLength -= nArtLen;
                    }
                }
                //如果工引类型为现金票据箱，票据箱 表内容字段列表
                if (new ArtType(ad.ArtType).TypeName == "现金票据箱" || new ArtType(ad.ArtType).TypeName == "票据箱")
                {
                    if (curDataLength < 4) return false;
                    int listCount = int.Parse(szData.Substring(start, 4));
                    start += 4; curDataLength -= 4;
                    ad.ListMenu = new List<string>();
                    for (int i = 0; i < listCount; i++)
                    {
                        if (curDataLength < 7) return false;
                        ad.ListMenu.Add(szData.Substring(start, 7));
                        start += 7; curDataLength -= 7;
                    }
                    //网点处理机指令字段为N/A、A、N/N/A、A/A整字节对齐，不是偶数个16进制数的要做单字节对齐操作
                    if (listCount * 7 % 2 == 1)
                    {
                        start++; curDataLength--;
                    }
                }

                // Cash types get an empty amount list for a later A0 entry to fill.
                if (new ArtType(ad.ArtType).TypeName == "现金票据箱" || new ArtType(ad.ArtType).TypeName == "现金箱")
                {
                    ad.ArtMoneyInfo = new List<CashInfos>();
                }

                blockData.ArtDataList.Add(ad);
            }

            return true;
        }

        /// <summary>
        /// 解析自动处理机工引文件信息
        /// </summary>
        /// <param name="szData">数据内容</param>
        /// <param name="blockData">文件快数据信息</param>
        /// <returns>解析成功否</returns>
        public static bool ReduceBlockData(string szData, ref BlockData blockData)
        {
            // Default layout: two 12-character exchangers at 0 and 12, the time at 24, entries
            // from 36. Entries have no list menu, no padding and no separate cash section, so an
            // A0 code is read like any other entry.
            if (szData.Length <= 36) return false;
            blockData.NodeExchger1 = szData.Substring(0, 12);
            blockData.NodeExchger2 = szData.Substring(12, 12);
            string dts = szData.Substring(24, 12);
            DateTime.TryParseExact(dts.Substring(0, 2) + "/" + dts.Substring(2, 2) + "/" + dts.Substring(4, 2)
                + " " + dts.Substring(6, 2) + ":" + dts.Substring(8, 2) + ":" + dts.Substring(10, 2), "yy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out blockData.ExchgTime);
            blockData.ArtDataList = new List<ArtData>();

            int curDataLength = szData.Length - 36;
            int start = 36;

            //                取下个 2位部分：交接方式。
            //              交接方式：
            //              01 -- 未交接
            //              02 -- 上交
            //              03 -- 入库接收
            //              04 -- 下发
            //              05 -- 出库分发
            while (curDataLength > 0)
            {
                ArtData ad = new ArtData();

                if (curDataLength < 2)
                    return false;
                string exchgMode = szData.Substring(start, 2);//交接方式
                switch (exchgMode)
                {
                    case "01":
                        ad.ExchgMode = ExchgMode.UnFetch; break;
                    case "02":
                        ad.ExchgMode = ExchgMode.Fetched; break;
                    case "03":
                        ad.ExchgMode = ExchgMode.Enter; break;
                    case "04":
                        ad.ExchgMode = ExchgMode.Deliver; break;
                    case "05":
                        ad.ExchgMode = ExchgMode.Dispatch; break;
                    case "A0":
                        ad.ExchgMode = ExchgMode.CashFetched; break;
                    default:
                        return false;
                }
                start += 2; curDataLength -= 2;
                //取下个 6位部分：工引类型引_统一编码。
                if (curDataLength < 6) return false;
                ad.ArtType = szData.Substring(start, 6);

                start += 6; curDataLength -= 6;

                //如果上2位部分交接方式字符等于"入库接收"，则取下个 6位部分：入库日期
                switch (ad.ExchgMode)
                {
                    // Only Enter entries carry a 6-character yyMMdd fetch date between type and
                    // count. A failed parse leaves FetchDate at default(DateTime).
                    case ExchgMode.Enter:
                        if (curDataLength < 6) return false;
                        string fetched = szData.Substring(start, 6);
                        DateTime.TryParseExact(fetched.Substring(0, 2) + "/" + fetched.Substring(2, 2) + "/" + fetched.Substring(4, 2), "yy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out ad.FetchDate);

                        start += 6; curDataLength -= 6; break;
                }

                //取下个 8位部分：工引数量。
                if (curDataLength < 8) return false;
                // The count takes 8 digits here, not 4 as in the ABC layouts.
                ad.ArtNum = int.Parse(szData.Substring(start, 8));
                start += 8; curDataLength -= 8;

                //循环n优先读取工引统一编号列表，否则工本卡面号列表
                ad.ArtNoList = new List<string>();
                int nArtLen = new ArtType(ad.ArtType).ArtNoLength;
                if (nArtLen > 0)
                {
                    for (int i = 0; i < ad.ArtNum; i++)
                    {
                        if (curDataLength < nArtLen) return false;
                        ad.ArtNoList.Add(szData.Substring(start, nArtLen));
                        start += nArtLen; curDataLength -= nArtLen;
                    }
                }
                // Entries are added only after they parse fully. A failure part-way returns false,
                // and the caller drops the whole block.
                blockData.ArtDataList.Add(ad);
            }
            return true;
        }

        /// <summary>
        /// 解析工引文件信息
        /// </summary>
        /// <param name="sbData">指定地址数据</param>
        /// <param name="tf">工引文件信息</param>
        public static void ReduceTaskFile(StringBuilder sbData, List<string> sysNodeList, ref TaskFile tf)
        {
            // The first 4 hex characters are the task length. The next 12 characters are taken as
            // the task number text without conversion.
            tf.TaskLength = (ushort)CardOper.Hex2Int(sbData.ToString(0, 4), 4);
            tf.TaskNo = sbData.ToString(4, 12);
            tf.BlockIndexList = new List<ushort>();
            tf.BlockHeadList = new List<BlockHead>();

            // The address table starts at byte 8 (character 16), with 4 characters per entry. For
            // example, entry 2 is read from characters 24 to 27.
            int maxNodeSize = 100;//支持网点块数
            int adr = 4 * 2;

            for (int i = 0; i < sysNodeList.Count; i++)
            {
                if (i >= maxNodeSize) break;
                // Reading stops at the 100th entry, at the end of sysNodeList, or at the first
                // address below 208, which would point into the header or table. The zero padding
                // written by BuildTaskInfo ends the table this way.
                ushort address = (ushort)CardOper.Hex2Int(sbData.ToString(i * 4 + adr * 2, 4), 4);

                if (address < 8 + maxNodeSize * 2) break;//"指定分支机构的"块头"起始地址"
                tf.BlockIndexList.Add(address);
            }

            // Slot i is parsed as the chain of sysNodeList[i]. All chains append to the same
            // BlockHeadList in table order.
            for (int i = 0; i < tf.BlockIndexList.Count; i++)
            {
                ReduceBlockHead(sbData, i, new Node(sysNodeList[i]), tf.BlockIndexList[i], ref tf);
            }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// 这个类派生自DataSet类。为它添加附加功能是有帮助的。
    /// </summary>
    public class DataSetEx : DataSet
    {
        /// <summary>
        /// 返回指定单元格位置数据信息。
        /// </summary>
        public object this[int row, int column]
        {
            // A negative index gives null. Any other position is looked up in the first table,
            // which must exist, and a row past the end throws.
            get
            {
                if (row < 0 || column < 0)
                    return null;
                return this.Tables[0].Rows[row][column];
            }
        }

        /// <summary>
        /// 返回指定单元格位置数据信息。
        /// </summary>
        public object this[int row, string sColumn]
        {
            // Same rule with a column name; only the row index is checked for being negative.
            get
            {
                if (row < 0)
                    return null;
                return this.Tables[0].Rows[row][sColumn];
            }
        }

        /// <summary>
        /// 返回行数
        /// </summary>
        public int RowCount
        {
            // Counts the rows of the first table only.
            get { return this.Tables[0].Rows.Count; }
        }
    }
}
