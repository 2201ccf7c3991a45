/*
 * Checks that employee objects load their fields, node, type, branch, grade and photo from the
 * test data, that a stored password comes back through the system encryption, and that the admin,
 * card assignment and menu rights match the rows in the test data. The constructor calls
 * TestDb.Reset before every test so the library's connection string names the shared test
 * database.
 */
using System;
using System.Linq;
using Xunit;
using HkExchangeSystem;

namespace HkExchangeSystem.Tests
{
    /// <summary>
    /// 员工：员工、员工类型、员工级别、菜单
    /// </summary>
    public class StaffTests
    {
        public StaffTests() { TestDb.Reset(); }

        [Fact]
        public void EmployeeReadsRowTypeAndPhoto()
        {
            Employee emp = new Employee("E001");
            Assert.Equal("1001", emp.EmpNo);
            Assert.Equal("张三", emp.EmpName);
            Assert.Equal(Sex.Male, emp.Sex);
            Assert.Equal("330101199001010011", emp.ID);
            Assert.Equal("000101", emp.OfNode.SysNodeNo);
            Assert.Equal("组长", emp.MemoInfo.ToString());
            Assert.Equal(UseState.StateUseful, emp.EmpState);
            Assert.Equal("1111", emp.PressMode);
            Assert.Equal(2, emp.Photo.Width);
            Assert.Equal(3, emp.Photo.Height);
            Assert.Equal("管理员", emp.EmpType.TypeName);
            Assert.Equal("0202", emp.EmpType.OfBranch.BranchNo);
            Assert.Equal("一级", emp.EmpType.OfGrade.GradeName);

            // E002 covers the other branches: a female employee with no photo stored, and a type
            // with no grade, which comes back as null rather than as an empty grade.
            Employee other = new Employee("E002");
            Assert.Equal(Sex.Female, other.Sex);
            Assert.Null(other.Photo);
            Assert.Null(other.EmpType.OfGrade);
        }

        [Fact]
        public void DecryptsStoredPassword()
        {
            // The value is written with the same SystemConfiguration.Encryption that the class
            // uses, so EncryptPassword returns the stored text and DecryptPassword must reverse it
            // to the plain value.
            DbObject.ExecSql("update t_employee set c_password = '" + new SystemConfiguration().Encryption("123456") + "' where c_sysempno = 'E002'");
            Employee emp = new Employee("E002");
            Assert.NotEqual("123456", emp.EncryptPassword);
            Assert.Equal("123456", emp.DecryptPassword);
        }

        [Fact]
        public void AdminCardAndMenus()
        {
            Employee admin = Employee.GetAdmin();
            Assert.Equal("ADMIN", admin.EmpNo);
            Assert.Equal("超级管理员", admin.EmpName);
            Assert.Equal("020301", admin.EmpType.TypeNo);
            Assert.Null(admin.OfNode);

            Employee emp = new Employee("E001");
            Assert.Equal("C001", emp.GetCardAssignInfo().CardNo);
            // E004 has no card assigned, so GetCardAssignInfo gives null instead of throwing.
            Assert.Null(new Employee("E004").GetCardAssignInfo());
            // Names are sorted before the comparison because the test does not fix the order in
            // which GetMenuRight returns menus.
            Assert.Equal(new[] { "任务管理", "系统设置" }, emp.GetMenuRight().Select(m => m.MenuName).OrderBy(n => n).ToArray());
            Assert.Empty(new Employee("E002").GetMenuRight());
        }
    }
}
