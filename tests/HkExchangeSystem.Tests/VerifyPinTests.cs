/*
 * Drives FrmVerifyPin through its real modal dialog. The constructor puts a card number and PIN
 * for each seat into environment variables, and Enter fills in the PIN and presses OK once the
 * form is shown. The tests then check the dialog result and the card and employee text the form
 * displayed. The second test calls CardOper directly to check the reader's messages for a wrong
 * PIN, an empty seat and an empty port.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using HkExchangeSystem;

namespace HkExchangeSystem.Tests
{
    /// <summary>
    /// 管理卡密码验证：FrmVerifyPin 经 CardOper 与读卡器替身（上卡座 C001、副卡座 C009）
    /// </summary>
    public class VerifyPinTests
    {
        public VerifyPinTests()
        {
            TestDb.Reset();
            // Both variables are set again before every test, so a test that clears one does not
            // affect the next test in this class.
            Environment.SetEnvironmentVariable("HKDEVICE_UPSEAT", "C001:123456");
            Environment.SetEnvironmentVariable("HKDEVICE_ASSTSEAT", "C009:654321");
        }

        private static T Field<T>(FrmVerifyPin form, string name)
        {
            // Controls are reached by their private field names, so renaming a field in the form
            // makes GetField return null and these tests fail with a null reference.
            return (T)typeof(FrmVerifyPin).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        // 打开对话框，输入密码并按确定；十秒内没有关闭（例如弹出了错误框）就关闭所有窗口
        private static DialogResult Enter(FrmVerifyPin form, string pin, out string cardInfo, out string empInfo)
        {
            string card = null, emp = null;
            // The Windows Forms timer ticks on the dialog's message loop, and closing every open
            // form also closes any error box shown over the dialog, so a failed check ends the
            // test instead of hanging it.
            Timer guard = new Timer { Interval = 10000 };
            guard.Tick += (s, e) => { guard.Stop(); foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close(); };
            // The texts are captured in Shown, before the PIN is typed, so they reflect what the
            // form filled in from the card.
            form.Shown += (s, e) =>
            {
                card = Field<TextBox>(form, "txtCardInfo").Text;
                emp = Field<TextBox>(form, "txtEmpInfo").Text;
                Field<MaskedTextBox>(form, "mtxtPwd").Text = pin;
                Field<Button>(form, "btnOk").PerformClick();
            };
            guard.Start();
            DialogResult result = form.ShowDialog();
            // The timer is stopped once the dialog returns, so it cannot fire later and close
            // forms belonging to another test.
            guard.Stop();
            cardInfo = card; empInfo = emp;
            return result;
        }

        [Fact]
        public void RightPinClosesDialogForCardAndCardNo()
        {
            string cardInfo, empInfo;
            FrmVerifyPin form = new FrmVerifyPin(new Card("C001"));
            form.UpSeat = true;
            Assert.Equal(DialogResult.OK, Enter(form, "123456", out cardInfo, out empInfo));
            Assert.Equal("C001", cardInfo);
            Assert.Equal("1001(张三)", empInfo);

            // A form built from a card number alone shows no employee, and with UpSeat left unset
            // the check passes with the assistant seat's PIN.
            form = new FrmVerifyPin("C009");
            Assert.Equal(DialogResult.OK, Enter(form, "654321", out cardInfo, out empInfo));
            Assert.Equal("C009", cardInfo);
            Assert.Equal("", empInfo);
        }

        [Fact]
        public void WrongPinEmptySeatAndNoReaderGiveReaderMessages()
        {
            CardOper oper = new CardOper();
            oper.ConnectReader("COM1", 115200);
            Assert.True(oper.VerifyPin(true, "123456"));
            // A wrong PIN throws, with the reader's status code in the message.
            Assert.Equal("卡密码错误(0x63C0)", Assert.Throws<ApplicationException>(() => oper.VerifyPin(true, "654321")).Message);
            // Clearing the variable leaves the assistant seat without a card.
            Environment.SetEnvironmentVariable("HKDEVICE_ASSTSEAT", null);
            Assert.Equal("卡座中没有卡(0x8001)", Assert.Throws<ApplicationException>(() => oper.VerifyPin(false, "654321")).Message);
            Assert.Throws<ApplicationException>(() => oper.ConnectReader("", 115200));
        }
    }
}
