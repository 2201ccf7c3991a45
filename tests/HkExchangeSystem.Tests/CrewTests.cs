/*
 * Checks crew groups and scheduling. ExchgGroup loads its driver, exchangers and guards as
 * Employee objects and lists a person's groups, either in any role or in one given role. Tactic
 * maps a date and line to groups, and a date and group to lines, by calendar day. The same lookups
 * are repeated under a day-first culture and must not change. TaskExchgGroup loads a task's crew,
 * leaving an empty slot null.
 */
using System;
using System.Linq;
using Xunit;
using HkExchangeSystem;

namespace HkExchangeSystem.Tests
{
    /// <summary>
    /// 配送小组与排班：ExchgGroup、Tactic、TaskExchgGroup
    /// </summary>
    public class CrewTests
    {
        public CrewTests() { TestDb.Reset(); }

        [Fact]
        public void GroupReadsMembersAsEmployees()
        {
            ExchgGroup group = new ExchgGroup("CAR01");
            Assert.Equal(new DateTime(2026, 11, 1, 8, 0, 0), group.AddTime);
            Assert.Equal("一组", group.GroupName);
            Assert.Equal("0202", group.OfBranch.BranchNo);
            Assert.Equal("钱七", group.Driver.EmpName);
            Assert.Equal("1001", group.Exchanger1.EmpNo);
            Assert.Equal("李四", group.Exchanger2.EmpName);
            Assert.Equal("王五", group.Guard1.EmpName);
            Assert.Equal("赵六", group.Guard2.EmpName);
            // MemoInfo is compared through its ToString text.
            Assert.Equal("早班", group.MemoInfo.ToString());
        }

        /// <summary>
        /// Without a role, E001 is in CAR01 only; with a role, only the groups where the employee
        /// holds that slot count, so E001 as second exchanger finds CAR03, and E005 shows up as
        /// driver of CAR01 and as second guard of CAR03.
        /// </summary>
        [Theory]
        [InlineData("E001", null, "CAR01")]
        [InlineData("E005", ExchgGroup.EmpRole.Driver, "CAR01")]
        [InlineData("E001", ExchgGroup.EmpRole.Exchanger2, "CAR03")]
        [InlineData("E002", ExchgGroup.EmpRole.Guard1, "CAR03")]
        [InlineData("E005", ExchgGroup.EmpRole.Guard2, "CAR03")]
        public void ActiveGroupsByRole(string sysempno, ExchgGroup.EmpRole? role, string carno)
        {
            Employee emp = new Employee(sysempno);
            var list = role.HasValue ? ExchgGroup.GetExchgGroupList(emp, role.Value) : ExchgGroup.GetExchgGroupList(emp);
            Assert.Equal(carno, list.Single().CarNo);
        }

        [Fact]
        public void TacticByDay()
        {
            Line line = new Line("L001");
            // The lookup goes by calendar day, so the same time on the next day finds no group for
            // the line.
            Assert.Equal("CAR01", Tactic.GetExchgGroup(new DateTime(2026, 12, 1, 15, 30, 0), line).Single().CarNo);
            Assert.Empty(Tactic.GetExchgGroup(new DateTime(2026, 12, 2, 15, 30, 0), line));
            ExchgGroup group = new ExchgGroup("CAR01");
            // GetLine also goes by day: one minute before midnight gives L001, and one second
            // after midnight gives L002.
            Assert.Equal("L001", Tactic.GetLine(new DateTime(2026, 12, 1, 23, 59, 0), group).Single().SysLineNo);
            Assert.Equal("L002", Tactic.GetLine(new DateTime(2026, 12, 2, 0, 0, 1), group).Single().SysLineNo);
        }

        [Fact]
        public void TacticByDayUnderDayFirstCulture()
        {
            // These are the TacticByDay lookups run through TestDb.UnderDayFirstCulture, and they
            // must give the same group and line.
            TestDb.UnderDayFirstCulture(() =>
            {
                Assert.Equal("CAR01", Tactic.GetExchgGroup(new DateTime(2026, 12, 1, 15, 30, 0), new Line("L001")).Single().CarNo);
                Assert.Equal("L002", Tactic.GetLine(new DateTime(2026, 12, 2, 0, 0, 1), new ExchgGroup("CAR01")).Single().SysLineNo);
            });
        }

        [Fact]
        public void TaskGroupKeepsMissingExchangerNull()
        {
            // The task's second exchanger slot has no member and stays null, while the other slots
            // still load.
            TaskExchgGroup group = new TaskExchgGroup("202612010001");
            Assert.Equal("CAR01", group.CarNo);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 5, 0), group.OperTime);
            Assert.Equal("一组", group.GroupName);
            Assert.Equal("钱七", group.Driver.EmpName);
            Assert.Equal("张三", group.Exchanger1.EmpName);
            Assert.Null(group.Exchanger2);
            Assert.Equal("赵六", group.Guard2.EmpName);
        }
    }
}
