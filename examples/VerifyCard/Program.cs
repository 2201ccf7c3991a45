/*
 * Takes a card number from the command line, loads that card with its type and holder from the
 * database, prints them, and then opens the PIN check dialog. The dialog's result becomes the exit
 * code: 0 when the PIN is correct, 1 when the check fails or the card is unknown, and 2 when no
 * argument is given.
 */
using System;
using System.Windows.Forms;
using HkExchangeSystem;

namespace VerifyCard
{
    /// <summary>
    /// 示例：按卡号从数据库读出卡，显示卡类型与持卡人，打开管理卡密码验证对话框并打印其结果。
    /// 用法：VerifyCard 卡号 [up|asst]（卡在上卡座或副卡座，默认上卡座）
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("用法：VerifyCard 卡号 [up|asst]");
                return 2;
            }
            Card card = new Card(args[0]);
            // Card leaves CardType null when t_card has no row for the number.
            if (card.CardType == null)
            {
                Console.WriteLine("没有卡号为 " + args[0] + " 的卡");
                return 1;
            }
            Console.WriteLine("卡号：" + card.CardNo);
            Console.WriteLine("卡类型：" + card.CardType.TypeName + "（" + card.CardType.CardTypeEnum + "）");
            Employee emp = card.OfObject as Employee;
            Node node = card.OfObject as Node;
            // Card builds OfObject as a Node for enterprise and SAM cards and as an Employee for
            // every other type, so exactly one of emp and node is non-null here.
            Console.WriteLine("持卡人：" + (emp != null ? emp.EmpNo + "(" + emp.EmpName + ")" : node.NodeNo + "(" + node.NodeName + ")"));

            FrmVerifyPin frm = new FrmVerifyPin(card);
            // Any second argument other than "asst", including a misspelling, selects the upper
            // seat; for example, "VerifyCard 123 asst" gives false.
            frm.UpSeat = args.Length < 2 || args[1] != "asst";
            DialogResult result = frm.ShowDialog();
            Console.WriteLine("验证结果：" + (result == DialogResult.OK ? "密码正确" : "未通过验证") + "（" + result + "）");
            return result == DialogResult.OK ? 0 : 1;
        }
    }
}
