/*
 * Checks that Card, Pos, Article and ArtType objects built from a system number read their fields
 * and linked objects from the test database, and that Article.GetSysArtNo finds system numbers
 * either from an article number or as the first N for an exchange mode. xUnit builds a new
 * instance of the class for each test, so the constructor's TestDb.Reset call runs before every
 * case.
 */
using System;
using System.Linq;
using Xunit;
using HkExchangeSystem;

namespace HkExchangeSystem.Tests
{
    /// <summary>
    /// 卡、终端机、物品
    /// </summary>
    public class CardTests
    {
        public CardTests() { TestDb.Reset(); }

        /// <summary>
        /// Corporate and PSAM cards are owned by a node and are checked through SysNodeNo; admin,
        /// exchange and unknown-type cards are owned by an employee and are checked through
        /// SysEmpNo, which is why OfObject is cast two ways.
        /// </summary>
        [Theory]
        [InlineData("C001", CardTypeEnum.AdminCard, "E001")]
        [InlineData("C004", CardTypeEnum.ExchangeCard, "E002")]
        [InlineData("C002", CardTypeEnum.CorpCard, "000101")]
        [InlineData("C003", CardTypeEnum.PsamCard, "000102")]
        [InlineData("C005", CardTypeEnum.CardUnknow, "E003")]
        public void CardTypeAndOwner(string cardno, CardTypeEnum type, string owner)
        {
            Card card = new Card(cardno);
            Assert.Equal(type, card.CardType.CardTypeEnum);
            if (type == CardTypeEnum.CorpCard || type == CardTypeEnum.PsamCard)
                Assert.Equal(owner, ((Node)card.OfObject).SysNodeNo);
            else
                Assert.Equal(owner, ((Employee)card.OfObject).SysEmpNo);
        }

        [Fact]
        public void UnknownCardLeavesTypeAndOwnerNull()
        {
            // A card number with no row gives null for both CardType and OfObject instead of
            // throwing.
            Card card = new Card("C999");
            Assert.Null(card.CardType);
            Assert.Null(card.OfObject);
        }

        [Fact]
        public void PosAndVersion()
        {
            Pos pos = new Pos("P102");
            Assert.Equal("000102", pos.OfNode.SysNodeNo);
            // The version and its bank are reached through the terminal, two object hops away.
            Assert.Equal("02", pos.PosVersion.VersionNO);
            Assert.Equal("ABC2", pos.PosVersion.VersionName);
            Assert.Equal("02", pos.PosVersion.OfBank.BankNo);
        }

        [Fact]
        public void ArticleAndType()
        {
            Article art = new Article("A0003");
            Assert.Equal("100003", art.ArtNo);
            Assert.Equal("000101", art.OfNode.SysNodeNo);
            Assert.Equal(ArtPlace.At银行库房, art.ArtPlace);
            Assert.Equal("现金箱", art.ArtType.TypeName);
            Assert.Equal("现金箱", art.ArtType.ToString());
            Assert.Equal("0202", art.ArtType.OfBranch.BranchNo);
            Assert.Equal(10, art.ArtType.MaxArtNum);
            Assert.Equal(6, art.ArtType.ArtNoLength);
            // Unlike the cash box type, with limits 10 and 6, type 020204 reads both MaxArtNum and
            // ArtNoLength as 0.
            ArtType bag = new ArtType("020204");
            Assert.Equal(0, bag.MaxArtNum);
            Assert.Equal(0, bag.ArtNoLength);
        }

        [Fact]
        public void SysArtNoByNumberAndTopN()
        {
            // The lookup by article number is scoped to the node, so the same type and number
            // under node 000102 give null.
            Assert.Equal("A0002", Article.GetSysArtNo("000101", "020201", "100002"));
            Assert.Null(Article.GetSysArtNo("000102", "020201", "100002"));
            // The count overload returns up to N numbers: UnFetch lists them ascending and Deliver
            // descending, and asking for 10 under Fetched returns 5, so N is a ceiling.
            Assert.Equal(new[] { "A0001", "A0002", "A0003" }, Article.GetSysArtNo("000101", "020201", 3, ExchgMode.UnFetch));
            Assert.Equal(new[] { "A0005", "A0004", "A0003" }, Article.GetSysArtNo("000101", "020201", 3, ExchgMode.Deliver));
            Assert.Equal(5, Article.GetSysArtNo("000101", "020201", 10, ExchgMode.Fetched).Count);
        }
    }
}
