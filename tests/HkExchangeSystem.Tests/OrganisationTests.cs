/*
 * Checks the organisation objects read from the test database. A bank lists its branches and
 * answers whether it contains one. A branch resolves one of its service points and throws for an
 * unknown one. A node loads its type, assigned terminal and lines. A line lists its nodes and the
 * subset of them in its rights list.
 */
using System;
using System.Linq;
using Xunit;
using HkExchangeSystem;

namespace HkExchangeSystem.Tests
{
    /// <summary>
    /// 机构：银行、分行、服务点、服务点类型、线路
    /// </summary>
    public class OrganisationTests
    {
        public OrganisationTests() { TestDb.Reset(); }

        [Fact]
        public void BankListsAndContainsItsBranches()
        {
            Bank bank = new Bank("02");
            Assert.Equal("农业银行", bank.BankName);
            // The test sorts by BranchNo instead of relying on the order of GetBranchList.
            Assert.Equal(new[] { "农行杭州分行", "农行宁波分行" }, bank.GetBranchList().OrderBy(b => b.BranchNo).Select(b => b.BranchName).ToArray());
            Assert.True(bank.IsContainBranch("0203"));
            // IsContainBranch takes either a branch number or a Branch, and 0401 belongs to
            // another bank.
            Assert.False(bank.IsContainBranch(new Branch("0401")));
        }

        [Fact]
        public void BranchFindsServicePointOfNode()
        {
            Branch branch = new Branch("0202");
            Assert.Equal("农行杭州分行", branch.BranchName);
            Assert.Equal("02", branch.OfBank.BankNo);
            Assert.Equal("西湖支行", branch.GetSysNodeInfo("000102").NodeName);
            // An unknown node number throws ApplicationException with 无所属服务点！ instead of returning
            // null.
            Assert.Equal("无所属服务点！", Assert.Throws<ApplicationException>(() => branch.GetSysNodeInfo("999999")).Message);
        }

        [Fact]
        public void NodeReadsTypeTerminalAndLines()
        {
            Node node = new Node("000101");
            // NodeNo 101 is a separate field from the six-digit SysNodeNo 000101.
            Assert.Equal("101", node.NodeNo);
            Assert.Equal("西湖支行", node.NodeName);
            Assert.Equal("杭州市西湖区", node.NodeFullName);
            Assert.Equal("0202", node.OfBranch.BranchNo);
            Assert.Equal("营业网点", node.Type.TypeName);
            Assert.Equal("1", node.Type.TypeNo);
            Assert.Equal("P101", node.AssignPos.PosNo);
            Assert.Equal("L001", node.GetLineList().Single().SysLineNo);
            // A node with no terminal assigned gives AssignPos null.
            Assert.Null(new Node("000103").AssignPos);
        }

        [Fact]
        public void LineListsNodesAndRights()
        {
            Line line = new Line("L001");
            Assert.Equal("01", line.LineNo);
            Assert.Equal("一号线", line.LineName);
            Assert.Equal("0202", line.OfBranch.BranchNo);
            Assert.Equal(new[] { "000101", "000102", "000103" }, line.GetNodeList().Select(n => n.SysNodeNo).OrderBy(n => n).ToArray());
            // GetNodeRightList is narrower than GetNodeList: 000103 is on the line but not in the
            // rights list.
            Assert.Equal(new[] { "000101", "000102" }, line.GetNodeRightList().Select(n => n.SysNodeNo).OrderBy(n => n).ToArray());
            Assert.True(line.IsContainNode(new Node("000103")));
            // IsContainNode accepts either a Node or a system node number.
            Assert.False(line.IsContainNode("000401"));
        }
    }
}
