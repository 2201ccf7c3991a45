/*
 * Four structs build one nested text record by serializing inward. TaskFile writes its length, its
 * code and its start-block table, then each BlockHead. Each BlockHead writes its length and next
 * address as hex, then its BlockData. BlockData writes the unit, two operators and a time, then
 * each ArtData. The Length properties re-run ToString on every read, so they always match the
 * current field values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace HkExchangeSystem
{
    /// <summary>
    /// One item record inside a data block, serialized as mode, type, an optional date, a count,
    /// then a variable tail of item and detail numbers.
    /// </summary>
    public struct ArtData
    {
        /// <summary>
        /// 业务类型
        /// </summary>
        public ExchgMode ExchgMode;
        /// <summary>
        /// 物品类型
        /// </summary>
        public string ArtType;
        /// <summary>
        /// 入库日期
        /// </summary>
        public DateTime FetchDate;
        /// <summary>
        /// 物品数量
        /// </summary>
        public int ArtNum;
        /// <summary>
        /// 物品编号列表
        /// </summary>
        public List<string> ArtNoList;
        /// <summary>
        /// 点钞信息
        /// </summary>
        public List<CashInfos> ArtMoneyInfo;
        /// <summary>
        /// 明细编号列表
        /// </summary>
        public List<string> ListMenu;
        /// <summary>
        /// The whole record is rebuilt on each read, so the cost grows with the list sizes.
        /// </summary>
        public int Length
        {
            get
            {
                return this.ToString().Length;
            }
        }
        public override string ToString()
        {
            StringBuilder strBld = new StringBuilder(512);
            // The mode is written as at least two decimal digits, so enum value 1 becomes "01".
            strBld.AppendFormat("{0:D2}", (int)this.ExchgMode);
            strBld.Append(this.ArtType);
            // Only Enter records carry the six-digit date, so records of other modes are six
            // characters shorter.
            if (this.ExchgMode == ExchgMode.Enter)
                strBld.Append(this.FetchDate.ToString("yyMMdd"));
            // D4 is a minimum width: 25 becomes "0025", and 12345 stays five digits.
            strBld.AppendFormat("{0:D4}", this.ArtNum);
            StringBuilder strBld1 = new StringBuilder(512);
            // All spaces are removed from each number. ArtNoList must not be null, because foreach
            // over null throws.
            foreach (var no in this.ArtNoList)
                strBld1.Append(no.Replace(" ", string.Empty));
            string branchNo = new ArtType(this.ArtType).OfBranch.BranchNo;
            // Types whose TypeNo is the branch number followed by "03" or "02" get a four-digit
            // detail count, which is "0000" when ListMenu is null.
            if (new ArtType(this.ArtType).TypeNo == branchNo + "03" || new ArtType(this.ArtType).TypeNo == branchNo + "02")
                strBld1.AppendFormat("{0:D4}", this.ListMenu == null ? 0 : this.ListMenu.Count);
            if (ListMenu != null && ListMenu.Count > 0)
            {
                foreach (string menu in this.ListMenu)
                {

                    strBld1.Append(menu);
                }

            }
            // Only the tail is padded: a seven-character tail gets a trailing "0" to reach eight
            // characters.
            if (strBld1.Length % 2 != 0)
                strBld1.Append("0");
            strBld.Append(strBld1);
            return strBld.ToString();
        }
    }

    public struct BlockData
    {
        /// <summary>
        /// 所属单位
        /// </summary>
        public string OfUnit;
        /// <summary>
        /// 操作员1编号
        /// </summary>
        public string NodeExchger1;
        /// <summary>
        /// 操作员2编号
        /// </summary>
        public string NodeExchger2;
        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime ExchgTime;
        /// <summary>
        /// 数据块
        /// </summary>
        public List<ArtData> ArtDataList;
        public int Length
        {
            get
            {
                return this.ToString().Length;
            }
        }

        public override string ToString()
        {
            StringBuilder strBld = new StringBuilder(2048);
            // The unit is skipped when null or empty, so the operator fields then start the
            // record.
            if (!string.IsNullOrEmpty(this.OfUnit))
                strBld.Append(this.OfUnit);
            // Both operators and the time pass through CardOper.BuildStr with width 12.
            strBld.Append(CardOper.BuildStr(this.NodeExchger1, 12));
            strBld.Append(CardOper.BuildStr(this.NodeExchger2, 12));
            strBld.Append(CardOper.BuildStr(this.ExchgTime, 12));
            // ArtDataList must be non-null; the records are joined in list order with no
            // separators.
            foreach (var artData in this.ArtDataList)
                strBld.Append(artData.ToString());
            return strBld.ToString();
        }
    }

    public struct BlockHead
    {
        /// <summary>
        /// 块长度(包含2个字节自身长度)
        /// </summary>
        public ushort BlockHeadLength;
        /// <summary>
        /// 下一数据块地址
        /// </summary>
        public ushort NextBlockAddress;
        /// <summary>
        /// 块数据
        /// </summary>
        public BlockData BlockData;
        /// <summary>
        /// 数据块的序号，
        /// </summary>
        public Int32 BlockIndex;

        public BlockHead(ushort blockHeadLength, ushort nextBlockAddress, BlockData blockData, Int32 blockIndex)
        {
            this.BlockHeadLength = blockHeadLength;
            this.NextBlockAddress = nextBlockAddress;
            this.BlockData = blockData;
            this.BlockIndex = blockIndex;
        }

        public override string ToString()
        {
            StringBuilder strBld = new StringBuilder(2048);
            // X4 writes uppercase hex, so a length of 300 becomes "012C". BlockIndex is not
            // written.
            strBld.AppendFormat("{0:X4}{1:X4}{2}", this.BlockHeadLength, this.NextBlockAddress, this.BlockData.ToString());
            return strBld.ToString();
        }
    }

    public struct TaskFile
    {
        /// <summary>
        /// 任务长度
        /// </summary>
        public ushort TaskLength;
        /// <summary>
        /// 任务代码
        /// </summary>
        public string TaskNo;
        /// <summary>
        /// 数据起始块号表
        /// </summary>
        public List<ushort> BlockIndexList;
        /// <summary>
        /// 数据块缓存列表
        /// </summary>
        public List<BlockHead> BlockHeadList;
        public int Length
        {
            get
            {
                return this.ToString().Length;
            }
        }
        public override string ToString()
        {
            StringBuilder strBld = new StringBuilder(8000);
            // The stored TaskLength is written as-is. It is not computed from the rest of the
            // output.
            strBld.AppendFormat("{0:X4}", this.TaskLength);
            strBld.Append(this.TaskNo);
            // Each start block number takes four hex digits, in list order.
            foreach (ushort index in this.BlockIndexList)
                strBld.AppendFormat("{0:X4}", index);
            foreach (BlockHead head in this.BlockHeadList)
                strBld.Append(head.ToString());
            return strBld.ToString();
        }
    }
}
