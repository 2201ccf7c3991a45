/*
 * Checks task loading and task numbering against the test data: a task with its line, times, state
 * and exchange group, its details with their exchangers and times, and each detail's articles with
 * their bag numbers. It also checks that a new number follows the highest one of the day, and that
 * tasks are found by line, state and employee. The last test repeats the date-based queries under
 * a day-first culture, so that date handling cannot depend on the thread's culture.
 */
using System;
using System.Linq;
using Xunit;
using HkExchangeSystem;

namespace HkExchangeSystem.Tests
{
    /// <summary>
    /// 任务：Task、TaskDetail、TaskArtInfo
    /// </summary>
    public class TaskTests
    {
        public TaskTests() { TestDb.Reset(); }

        [Fact]
        public void TaskReadsDetailsAndArticles()
        {
            Task task = new Task("202612010001");
            Assert.Equal("L001", task.Line.SysLineNo);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), task.StartTime);
            Assert.Equal(new DateTime(2026, 12, 1, 17, 0, 0), task.EndTime);
            // This task is still in StateDispatch, and its missing completion time is reported as
            // DateTime.MinValue rather than as null.
            Assert.Equal(DateTime.MinValue, task.CompleteTime);
            Assert.Equal(TaskState.StateDispatch, task.State);
            Assert.Equal("CAR01", task.TaskExchgGroup.CarNo);

            // Single also fails the test if the task has more than one UnFetch detail.
            TaskDetail detail = task.GetTaskDetail().Single(d => d.ExchgMode == ExchgMode.UnFetch);
            Assert.Equal("000101", detail.NodeInfo.SysNodeNo);
            Assert.Equal("1001", detail.NodeExchger1);
            Assert.Equal("1002", detail.NodeExchger2);
            Assert.Equal(new DateTime(2026, 12, 1, 9, 30, 0), detail.ExchgTime);
            Assert.Equal(TaskDetailState.StateDispatch, detail.State);
            // The pairs are sorted before the comparison because the test does not fix the order
            // of GetTaskArtInfo.
            Assert.Equal(new[] { "100001/B01", "100002/B02" },
                detail.GetTaskArtInfo().Select(a => a.Article.ArtNo + "/" + a.BagNo).OrderBy(s => s).ToArray());
        }

        [Fact]
        public void NewTaskNoFollowsHighestOfDay()
        {
            // A task number is the date digits plus a four-digit sequence. The test day already
            // has 0001 and 0002, so the next is 0003, and a day with no tasks starts at 0001.
            Assert.Equal("202612010003", Task.NewTaskNo(new DateTime(2026, 12, 1, 10, 0, 0)));
            Assert.Equal("202612050001", Task.NewTaskNo(new DateTime(2026, 12, 5)));
        }

        [Fact]
        public void TasksByLineStateAndEmployee()
        {
            DateTime day = new DateTime(2026, 12, 1, 12, 0, 0);
            Assert.Equal("202612010001", Task.GetTaskByLine(day, new Line("L001")).Single().TaskNo);
            // A null line means every line, and the optional state narrows the result, here to the
            // one task still in StateGenerate.
            Assert.Equal(new[] { "202612010001", "202612010002" }, Task.GetTaskByLine(day, null).Select(t => t.TaskNo).OrderBy(n => n).ToArray());
            Assert.Equal("202612010002", Task.GetTaskByLine(day, null, TaskState.StateGenerate).Single().TaskNo);
            Assert.Equal("202612010001", Task.GetTaskByEmployee(day, new Employee("E001"), TaskState.StateDispatch).Single().TaskNo);
            // E001 is only on the dispatched task, so asking for StateGenerate gives an empty list
            // rather than null.
            Assert.Empty(Task.GetTaskByEmployee(day, new Employee("E001"), TaskState.StateGenerate));
        }

        [Fact]
        public void TaskDayUnderDayFirstCulture()
        {
            TestDb.UnderDayFirstCulture(() =>
            {
                DateTime day = new DateTime(2026, 12, 1, 12, 0, 0);
                Assert.Equal("202612010003", Task.NewTaskNo(day));
                Assert.Equal("202612010001", Task.GetTaskByLine(day, new Line("L001")).Single().TaskNo);
                Assert.Equal("202612010001", Task.GetTaskByEmployee(day, new Employee("E001"), TaskState.StateDispatch).Single().TaskNo);
            });
        }
    }
}
