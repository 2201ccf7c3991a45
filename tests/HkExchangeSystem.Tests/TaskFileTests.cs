/*
 * Tests the hex text form of a task file in both directions: CardArtInfo.BuildTaskInfo turns a
 * TaskStruct into one string, and ReduceTaskInfo, ReduceTaskFile and the block readers parse such
 * a string back for a list of node numbers. The file opens with a four-digit hex length, the
 * twelve-digit task number and four-digit block addresses, padded with zero words to byte 208.
 * Each block starts with its own length in bytes and the address of the next block in its chain,
 * and zero ends the chain. The Detail, Art and Block helpers build inputs by hand, and ReadFile
 * assembles a file that mixes the three layouts so that each reader path runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;
using HkExchangeSystem;

namespace HkExchangeSystem.Tests
{
    /// <summary>
    /// 生成工引任务文件（CardArtInfo.BuildTaskInfo），解析工引任务文件（ReduceTaskInfo 等）
    /// </summary>
    public class TaskFileTests
    {
        public TaskFileTests() { TestDb.Reset(); }

        /// <summary>
        /// Unit is null for a detail that belongs to a single point. The art entries are copied
        /// into a new list, so a test can add more entries afterwards.
        /// </summary>
        private static TaskDetailStruct Detail(string sysnodeno, string unit, ExchgMode mode, string ex1, string ex2, DateTime time, params TaskDetailArtInfoStruct[] arts)
        {
            TaskDetailStruct d = new TaskDetailStruct();
            d.SysNodeNo = sysnodeno; d.OfUnit = unit; d.ExchgMode = mode; d.NodeExhchger1 = ex1; d.NodeExhchger2 = ex2; d.ExchgTime = time;
            d.ArtInfo = arts.ToList();
            return d;
        }

        /// <summary>
        /// Number is taken from how many system article numbers are given, so it always matches the
        /// list. Menus stays null unless a detail list is wanted, as for the entry with menu
        /// 1000001.
        /// </summary>
        private static TaskDetailArtInfoStruct Art(string type, List<string> menus, params string[] sysartnos)
        {
            TaskDetailArtInfoStruct a = new TaskDetailArtInfoStruct();
            a.ArtTypeNo = type; a.Number = sysartnos.Length; a.SysArtNo = sysartnos.ToList(); a.DetailListNo = menus;
            return a;
        }

        /// <summary>
        /// One point with one UnFetch detail that holds two articles of one type; the other tests
        /// extend it or read it back.
        /// </summary>
        private static TaskStruct SinglePointTask()
        {
            TaskStruct ts = new TaskStruct();
            ts.TaskNo = "202612010001";
            ts.DetailInfo = new List<TaskDetailStruct> {
                Detail("000101", null, ExchgMode.UnFetch, "001001", "001002", new DateTime(2026, 12, 1, 9, 30, 0), Art("020201", null, "A0001", "A0002")) };
            return ts;
        }

        [Fact]
        public void BuildsPointsAndChainedUnitBlocks()
        {
            TaskStruct ts = SinglePointTask();
            ts.DetailInfo[0].ArtInfo.Add(Art("020205", null, "A0007"));
            // This Fetched detail for 000102 writes no block at all, which is why the second
            // header address points straight at the unit block.
            ts.DetailInfo.Add(Detail("000102", null, ExchgMode.Fetched, "001001", "001002", new DateTime(2026, 12, 1, 9, 45, 0), Art("020201", null, "A0011")));
            ts.DetailInfo.Add(Detail("000201", "000201", ExchgMode.UnFetch, "001003", "001004", new DateTime(2026, 12, 1, 10, 0, 0), Art("020201", null, "A0008")));
            ts.DetailInfo.Add(Detail("000201", "000201", ExchgMode.UnFetch, "001003", "001004", new DateTime(2026, 12, 1, 10, 5, 0), Art("020203", new List<string> { "1000001" }, "A0010")));

            // Header: 4+12+4+4 digits plus 98 zero words is 416 digits, or 208 bytes, so the first
            // block is at 0x00D0 = 208. That block is 0x2B = 43 bytes, which puts the unit block
            // at 251 = 0x00FB. The unit block is 34 bytes, so its chained successor is at 285 =
            // 0x011D, and with 40 more bytes the file ends at 325 = 0x0145, the leading length
            // word.
            string expected = "0145" + "202612010001" + "00D0" + "00FB" + string.Concat(Enumerable.Repeat("0000", 98))
                // 000101：43 字节，无后续块
                + "002B0000" + "001001000000" + "001002000000" + "261201093000" + "01020201" + "0002" + "100001100002" + "01020205" + "0001" + "50001" + "0"
                // 单位 000201：34 字节，下一块在 0x011D
                + "0022011D" + "000201" + "001003000000" + "001004000000" + "261201100000" + "01020201" + "0001" + "300001"
                // 单位 000201 的第二块：40 字节，票据箱写菜单数与菜单，补齐偶数位
                + "00280000" + "000201" + "001003000000" + "001004000000" + "261201100500" + "01020203" + "0001" + "300003" + "0001" + "1000001" + "0";
            Assert.Equal(expected, CardArtInfo.BuildTaskInfo(ts));

            // An empty task number makes BuildTaskInfo throw rather than write a header.
            ts.TaskNo = "";
            Assert.Equal("任务号不可为空！", Assert.Throws<ApplicationException>(() => CardArtInfo.BuildTaskInfo(ts)).Message);
        }

        [Fact]
        public void UnitBlocksChainPerPointPastOtherAndSkippedEntries()
        {
            // Unit details for points 000102 and 000201 are interleaved with Fetched ones. Reading
            // back gives 000201's two UnFetch entries in time order, then 000102's, and no Fetched
            // entry at all. Each point's blocks must therefore chain to one another past the other
            // point's block and past the entries that are not written.
            TaskStruct ts = new TaskStruct();
            ts.TaskNo = "202612010003";
            ts.DetailInfo = new List<TaskDetailStruct> {
                Detail("000102", "000201", ExchgMode.Fetched, "001003", "001004", new DateTime(2026, 12, 1, 10, 0, 0), Art("020201", null, "A0009")),
                Detail("000201", "000201", ExchgMode.UnFetch, "001003", "001004", new DateTime(2026, 12, 1, 10, 1, 0), Art("020201", null, "A0008")),
                Detail("000102", "000201", ExchgMode.UnFetch, "001003", "001004", new DateTime(2026, 12, 1, 10, 2, 0), Art("020201", null, "A0009")),
                Detail("000201", "000201", ExchgMode.UnFetch, "001003", "001004", new DateTime(2026, 12, 1, 10, 3, 0), Art("020201", null, "A0008")),
                Detail("000201", "000201", ExchgMode.Fetched, "001003", "001004", new DateTime(2026, 12, 1, 10, 4, 0), Art("020201", null, "A0008")) };
            TaskStruct back = new TaskStruct();
            CardArtInfo.ReduceTaskInfo(new StringBuilder(CardArtInfo.BuildTaskInfo(ts)), new List<string> { "000201", "000102" }, ref back);
            Assert.Equal(new[] { "000201 10:01 A0008", "000201 10:03 A0008", "000102 10:02 A0009" },
                back.DetailInfo.Select(d => d.SysNodeNo + d.ExchgTime.ToString(" HH:mm ") + d.ArtInfo.Single().SysArtNo.Single()).ToArray());
        }

        [Fact]
        public void BuiltFileReadsBackOnVersion01()
        {
            TaskStruct back = new TaskStruct();
            // Reading back the built file recovers every field, including both the written article
            // numbers and the system numbers, so the build output reads as version 01.
            CardArtInfo.ReduceTaskInfo(new StringBuilder(CardArtInfo.BuildTaskInfo(SinglePointTask())), new List<string> { "000101" }, ref back);
            Assert.Equal("202612010001", back.TaskNo);
            TaskDetailStruct d = back.DetailInfo.Single();
            Assert.Equal("000101", d.SysNodeNo);
            Assert.Equal(ExchgMode.UnFetch, d.ExchgMode);
            Assert.Equal("001001", d.NodeExhchger1);
            Assert.Equal("001002", d.NodeExhchger2);
            Assert.Equal(new DateTime(2026, 12, 1, 9, 30, 0), d.ExchgTime);
            TaskDetailArtInfoStruct a = d.ArtInfo.Single();
            Assert.Equal("020201", a.ArtTypeNo);
            Assert.Equal(2, a.Number);
            Assert.Equal(new[] { "100001", "100002" }, a.ArtNo);
            Assert.Equal(new[] { "A0001", "A0002" }, a.SysArtNo);
        }

        /// <summary>
        /// There are two hex digits per byte, so the length word counts data.Length / 2 bytes plus
        /// 4 for the length and next-address words. For block c, 60 digits give 30 + 4 = 34 =
        /// 0x0022.
        /// </summary>
        private static string Block(string data, int next) { return (data.Length / 2 + 4).ToString("X4") + next.ToString("X4") + data; }

        /// <summary>
        /// Each exchanger field is the six-digit number padded to twelve with zeros, followed by a
        /// twelve-digit time in the yyMMddHHmmss order that BuildTaskInfo writes. UnitEx puts the
        /// six-digit unit number in front of these fields.
        /// </summary>
        private const string Ex = "001001000000001002000000261201093000";
        private const string UnitEx = "000201001003000000001004000000261201100000";

        // 000101（版本01）：块 A 208、块 B 293（现金记录）；000102（版本02，单位 000201）：块 C 334、块 D 368（现金记录）；000401（其他版本）：块 E 406
        private static string ReadFile()
        {
            string a = Ex + "02020201" + "0002" + "100001100002" + "01020201" + "0001" + "100003" + "03020201" + "0001" + "100004"
                + "04020201" + "0001" + "100005" + "05020205" + "0001" + "50001" + "0" + "02020203" + "0001" + "300003" + "0001" + "1000001" + "0";
            string b = Ex + "A0" + "0001" + "100001" + "02" + "01" + "00010000" + "00" + "02" + "00000500" + "50";
            string c = UnitEx + "02020201" + "0001" + "300001";
            string d = UnitEx + "A0" + "0001" + "300001" + "01" + "01" + "00002000" + "00";
            string e = "100000000001100000000002261201110000" + "03020201" + "261130" + "00000001" + "400002" + "01020204" + "00000003";
            // The address words 0x00D0, 0x014E and 0x0196 are 208, 334 and 406, one for each entry
            // in Nodes, and 97 zero words bring the header to 208 bytes again. Block a is 85
            // bytes, so b begins at 208 + 85 = 293. Block c is 34 bytes, so it ends at 334 + 34 =
            // 368, where d begins. Blocks b and d end their chains with 0.
            return "01C3" + "202612010001" + "00D0" + "014E" + "0196" + string.Concat(Enumerable.Repeat("0000", 97))
                + Block(a, 293) + Block(b, 0) + Block(c, 368) + Block(d, 0) + Block(e, 0);
        }

        private static readonly List<string> Nodes = new List<string> { "000101", "000102", "000401" };

        [Fact]
        public void ReadsEachVersionIntoTaskDetails()
        {
            TaskStruct ts = new TaskStruct();
            // Records in block a that share a leading byte collapse into one detail, and details
            // follow the order in which each leading byte first appears. This way the two 02
            // records give the Fetched detail its types 020201 and 020203, and block b's cash
            // record attaches to that detail's first article.
            CardArtInfo.ReduceTaskInfo(new StringBuilder(ReadFile()), Nodes, ref ts);
            Assert.Equal("202612010001", ts.TaskNo);
            Assert.Equal(new[] { "000101Fetched", "000101UnFetch", "000101Enter", "000101Deliver", "000101Dispatch", "000102Fetched", "000401Enter", "000401UnFetch" },
                ts.DetailInfo.Select(x => x.SysNodeNo + x.ExchgMode).ToArray());

            TaskDetailStruct fetched = ts.DetailInfo[0];
            Assert.Equal("001001", fetched.NodeExhchger1);
            Assert.Equal(TaskDetailState.StateComplete, fetched.TaskDetailState);
            Assert.Equal(new[] { "020201", "020203" }, fetched.ArtInfo.Select(x => x.ArtTypeNo).ToArray());
            Assert.Equal(new[] { "A0001", "A0002" }, fetched.ArtInfo[0].SysArtNo);
            // The second cash entry joins eight integer digits and two decimal digits with a dot,
            // giving 00000500.50.
            MoneyData dollars = fetched.ArtInfo[0].MoneyInfo.Single().cashInfo[1];
            Assert.Equal(MoneyType.美元, dollars.moneyType);
            Assert.Equal("00000500.50", dollars.moneyNum);
            Assert.Equal(new[] { "1000001" }, fetched.ArtInfo[1].DetailListNo);
            // A number that resolves to no system article still keeps its place in SysArtNo as a
            // null entry.
            Assert.Equal(new string[] { null }, fetched.ArtInfo[1].SysArtNo);
            Assert.Equal(TaskDetailState.StateException, ts.DetailInfo[1].TaskDetailState);
            // The five-digit article number, written with a padding 0, is read back without the
            // pad.
            Assert.Equal("50001", ts.DetailInfo[4].ArtInfo.Single().ArtNo.Single());

            TaskDetailStruct unit = ts.DetailInfo[5];
            Assert.Equal("000201", unit.OfUnit);
            Assert.Equal("001003", unit.NodeExhchger1);
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), unit.ExchgTime);
            Assert.Equal("A0008", unit.ArtInfo.Single().SysArtNo.Single());
            Assert.Equal("00002000.00", unit.ArtInfo.Single().MoneyInfo.Single().cashInfo.Single().moneyNum);

            // Records in the other version keep all twelve exchanger digits and carry only a
            // six-digit date, so the Enter record's time is midnight of that day.
            TaskDetailStruct enter = ts.DetailInfo[6];
            Assert.Equal("100000000001", enter.NodeExhchger1);
            Assert.Equal(new DateTime(2026, 11, 30), enter.ExchgTime);
            Assert.Equal("A0012", enter.ArtInfo.Single().SysArtNo.Single());
            // A record with a count but no article numbers keeps Number from the count and leaves
            // ArtNo empty.
            Assert.Equal(3, ts.DetailInfo[7].ArtInfo.Single().Number);
            Assert.Empty(ts.DetailInfo[7].ArtInfo.Single().ArtNo);
        }

        [Fact]
        public void ReadsTimesUnderDayFirstCulture()
        {
            // The same file must give the same times under en-GB, so parsing must not depend on
            // the current culture's order of day and month.
            TestDb.UnderDayFirstCulture(() =>
            {
                TaskStruct ts = new TaskStruct();
                CardArtInfo.ReduceTaskInfo(new StringBuilder(ReadFile()), Nodes, ref ts);
                Assert.Equal(new DateTime(2026, 12, 1, 9, 30, 0), ts.DetailInfo[0].ExchgTime);
                Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), ts.DetailInfo[5].ExchgTime);
                Assert.Equal(new DateTime(2026, 11, 30), ts.DetailInfo[6].ExchgTime);
                Assert.Equal(new DateTime(2026, 12, 1, 11, 0, 0), ts.DetailInfo[7].ExchgTime);
            });
        }

        [Fact]
        public void TaskFileKeepsChainAndStopsAtBadAddress()
        {
            TaskFile tf = new TaskFile();
            CardArtInfo.ReduceTaskFile(new StringBuilder(ReadFile()), Nodes, ref tf);
            // TaskLength is 0x01C3 = 451, the leading length word of the file.
            Assert.Equal(451, tf.TaskLength);
            // Only the first block of each chain is listed by index, while each head keeps its own
            // next address: 293 and 368 continue the first two chains and 0 ends the third.
            Assert.Equal(new ushort[] { 208, 334, 406 }, tf.BlockIndexList);
            Assert.Equal(new ushort[] { 293, 368, 0 }, tf.BlockHeadList.Select(h => h.NextBlockAddress).ToArray());

            string file = ReadFile();
            tf = new TaskFile();
            // Characters 20 to 23 hold the second address word. Its new value, 0x0010 = 16, points
            // inside the 208-byte header, and reading stops there, dropping the third address as
            // well.
            CardArtInfo.ReduceTaskFile(new StringBuilder(file.Substring(0, 20) + "0010" + file.Substring(24)), Nodes, ref tf);
            Assert.Equal(new ushort[] { 208 }, tf.BlockIndexList);
        }

        [Fact]
        public void BrokenBlocksAreDropped()
        {
            string file = ReadFile();
            TaskStruct ts = new TaskStruct();
            // Cutting the last ten digits leaves block e shorter than its length word, so the
            // 000401 details are dropped while the six details from the other blocks remain.
            CardArtInfo.ReduceTaskInfo(new StringBuilder(file.Substring(0, file.Length - 10)), Nodes, ref ts);
            Assert.DoesNotContain(ts.DetailInfo, x => x.SysNodeNo == "000401");
            Assert.Equal(6, ts.DetailInfo.Count);

            TaskFile tf = new TaskFile();
            tf.BlockHeadList = new List<BlockHead>();
            // The 420 digits end four digits into the block at byte 208: enough for the length
            // word but not for the next address, so the head is added with length 0.
            CardArtInfo.ReduceBlockHead(new StringBuilder(file.Substring(0, 420)), 0, new Node("000101"), 208, ref tf);
            Assert.Equal(0, tf.BlockHeadList.Single().BlockHeadLength);

            BlockData bd = new BlockData();
            // ReduceBlockData, ReduceBlockData_ABC1 and ReduceBlockData_ABC2 return false rather
            // than throwing on these records, which have a leading byte not used anywhere above or
            // a count larger than the numbers that follow.
            Assert.False(CardArtInfo.ReduceBlockData("100000000001100000000002261201110000" + "07020201" + "00000001" + "400002", ref bd));
            Assert.False(CardArtInfo.ReduceBlockData("100000000001100000000002261201110000" + "01020201" + "00000002" + "400002", ref bd));
            Assert.False(CardArtInfo.ReduceBlockData_ABC1(Ex + "01020201" + "0002" + "100001", ref bd, -1, ref tf));
            Assert.False(CardArtInfo.ReduceBlockData_ABC2(UnitEx + "09020201" + "0001" + "300001", ref bd, -1, ref tf));
        }
    }
}
