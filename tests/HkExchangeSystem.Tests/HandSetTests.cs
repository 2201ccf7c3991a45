/*
 * Sends each HandSet HS* command over a serial port to a separate handset program started per
 * test, then compares the log it writes with the expected command codes, lengths and decoded
 * fields. StartHandset launches TestDb.Dir/handset with a log path and a mode and takes the port
 * name from the program's first output line. Dispose kills the program after each test.
 * Entry-length checks are exercised with the port name "x", and mute mode covers the error when
 * the handset does not respond.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using LANDERA.Devices;

namespace HkExchangeSystem.Tests
{
    /// <summary>
    /// 手持机设置：HandSet 的每个 HS* 方法经串口（伪终端）发给手持机替身，从替身的日志读回
    /// </summary>
    public class HandSetTests : IDisposable
    {
        /// <summary>
        /// This holds the process for the current test; xUnit calls Dispose on each test instance,
        /// which kills it.
        /// </summary>
        private Process handset;

        public HandSetTests() { TestDb.Start(); }

        private string StartHandset(string log, string mode)
        {
            // The old log is removed so only this run's lines are read.
            File.Delete(log);
            ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(TestDb.Dir, "handset"), log + " " + mode);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            handset = Process.Start(psi);
            // The program's first output line is the port name passed to every HS* call.
            return handset.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            if (handset != null) handset.Kill();
        }

        [Fact]
        public void EveryCommandReachesHandset()
        {
            string log = Path.Combine(TestDb.Dir, "handset.log");
            string port = StartHandset(log, "");
            HandSet hs = new HandSet();
            Assert.True(hs.HSSetNodeNoLen(port, 2));
            Assert.True(hs.HSSetOperNoLen(port, 4));
            Assert.True(hs.HSSetExchgNoLen(port, 3));
            Assert.True(hs.HSSetNetNode(port, 7));
            Assert.True(hs.HSSetOperTypeName(port, "交接"));
            Assert.True(hs.HSClearOper(port));
            // Each article travels as a 20-byte record: the number is padded on the right with
            // zeros to 6 (2002 becomes 200200), length and maximum count are zero-padded on the
            // left to 2 and 4 digits, and the next-item flag 1 or 0 appears as 01 or 00.
            Assert.True(hs.HSSetArtInfo(port, new[] { "现金票据箱", "凭证" }, new[] { "100001", "2002" }, new[] { "10", "500" }, new[] { "6", "4" }, new[] { "1", "0" }));
            Assert.True(hs.HSClearPreRec(port));
            Assert.True(hs.HSSetNodeInfo(port, "0101", "西湖支行"));
            // The 10-digit POS number goes in a 5-byte payload.
            Assert.True(hs.HSSetPosInfo(port, "1234567890"));
            Assert.True(hs.HSTimeSync(port));
            Assert.True(hs.HSClearRec(port));
            Assert.True(hs.HSSetCurrencyInfo(port, new[] { "01", "02" }, new[] { "人民币", "美元" }));

            // Lines ending in 连接 are dropped so that only command entries are compared.
            string[] lines = File.ReadAllLines(log).Where(l => !l.EndsWith("连接")).ToArray();
            Assert.Equal(new[] {
                "命令 0x83 长度 1: 节点号长度 2",
                "命令 0x84 长度 1: 操作员号长度 4",
                "命令 0x85 长度 1: 物品编号长度 3",
                "命令 0x86 长度 1: 节点号 7",
                "命令 0x87 长度 4: 操作类型名称 交接",
                "命令 0x88 长度 0: 清除操作列表",
                "命令 0x89 长度 20: 物品 1/2 编号 100001 编号长度 06 最大数量 0010 下一项 01 名称 现金票据箱",
                "命令 0x89 长度 20: 物品 2/2 编号 200200 编号长度 04 最大数量 0500 下一项 00 名称 凭证",
                "命令 0x90 长度 0: 清除预处理流水",
                "命令 0x91 长度 30: 节点信息 节点号 0101 名称 西湖支行",
                "命令 0x92 长度 5: POS编号 1234567890" }, lines.Take(11).ToArray());
            // The time-sync payload changes from run to run, so only its shape is matched: length
            // 12 and twelve digits.
            Assert.Matches(@"^命令 0x93 长度 12: 时间 \d{12}$", lines[11]);
            Assert.Equal(new[] {
                "命令 0x94 长度 0: 清除全部采集记录",
                "命令 0x96 长度 20: 兑换币 1/2 编号 01 名称 人民币",
                "命令 0x96 长度 20: 兑换币 2/2 编号 02 名称 美元" }, lines.Skip(12).ToArray());
        }

        [Fact]
        public void TooLongEntriesAndSilentHandset()
        {
            HandSet hs = new HandSet();
            string[] one = { "1" };
            // Article numbers longer than 6 characters, length or count entries of 7 characters,
            // and a 6-character name all raise ApplicationException, and the port "x" is never
            // reached.
            Assert.Equal("物品编号字符太多", Assert.Throws<ApplicationException>(() => hs.HSSetArtInfo("x", new[] { "箱" }, new[] { "1234567" }, one, one, one)).Message);
            Assert.Equal("物品编号长度字符太多", Assert.Throws<ApplicationException>(() => hs.HSSetArtInfo("x", new[] { "箱" }, new[] { "12" }, one, new[] { "1234567" }, one)).Message);
            Assert.Equal("物品最大数量字符太多", Assert.Throws<ApplicationException>(() => hs.HSSetArtInfo("x", new[] { "箱" }, new[] { "12" }, new[] { "1234567" }, one, one)).Message);
            Assert.Equal("名称字符太长", Assert.Throws<ApplicationException>(() => hs.HSSetArtInfo("x", new[] { "现金票据箱子" }, new[] { "12" }, one, one, one)).Message);
            // Currency numbers must be exactly 2 characters, and a 9-character name is too long.
            Assert.Equal("物品编号为2位字符", Assert.Throws<ApplicationException>(() => hs.HSSetCurrencyInfo("x", one, new[] { "元" })).Message);
            Assert.Equal("名称字符太长", Assert.Throws<ApplicationException>(() => hs.HSSetCurrencyInfo("x", new[] { "01" }, new[] { "人民币人民币人民币" })).Message);
            // Fill repeats the character to the given width, and width 0 gives an empty string.
            Assert.Equal("000", HandSet.Fill("0", 3));
            Assert.Equal("", HandSet.Fill(" ", 0));

            string port = StartHandset(Path.Combine(TestDb.Dir, "mute.log"), "mute");
            // With the handset in mute mode, HSClearRec throws a plain Exception asking to check
            // the connection instead of returning false.
            Assert.Equal("手持机未准备好，请确认手持机是否连接。", Assert.Throws<Exception>(() => hs.HSClearRec(port)).Message);
        }
    }
}
