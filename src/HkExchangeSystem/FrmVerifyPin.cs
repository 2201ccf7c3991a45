/*
 * A modal dialog that asks for a six-digit card password and checks it through the card reader. It
 * is built either from a Card, which shows the card number and, when the card's owner is an
 * Employee, that employee's number and name, or from a bare card number. On OK it connects the
 * reader with the ReaderPort and ReaderBand settings of SystemConfiguration, then passes the
 * UpSeat flag and the typed text to VerifyPin. DialogResult becomes OK only when VerifyPin returns
 * true; an ApplicationException is shown in a message box and the password is selected for
 * retyping.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDERA.Devices;

namespace HkExchangeSystem
{
    public class FrmVerifyPin : System.Windows.Forms.Form
    {
        private Card _CardInfo = null;
        private string _CardNo;

        private bool _UpSeat = false;
        /// <summary>
        /// The value is passed unchanged as the first argument of VerifyPin, so callers set it
        /// before the user presses OK.
        /// </summary>
        public bool UpSeat
        {
            get { return _UpSeat; }
            set { _UpSeat = value; }
        }

        private SystemConfiguration _ConfigInfo = new SystemConfiguration();
        private CardOper _CardOper = new CardOper();
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.MaskedTextBox mtxtPwd;
        private System.Windows.Forms.TextBox txtEmpInfo;
        private System.Windows.Forms.TextBox txtCardInfo;

        private System.ComponentModel.IContainer components = null;

        public FrmVerifyPin()
        {
            InitializeComponent();
        }

        public FrmVerifyPin(Card card):this()
        {          
            _CardInfo = card;
        }
        public FrmVerifyPin(string cardNo)
            : this()
        {
            _CardNo = cardNo;
        }

        private void FrmVerifyPin_Load(object sender, EventArgs e)
        {
            // Without a Card object only the raw number is shown, and the holder box stays empty.
            if (_CardInfo == null)
            {
                txtCardInfo.Text = _CardNo;
            }
            else
            {
                txtCardInfo.Text = _CardInfo.CardNo;
                // The as-cast yields null for any owner that is not an Employee, which leaves the
                // holder box blank.
                Employee emp = _CardInfo.OfObject as Employee;
                if(emp!=null)
                    txtEmpInfo.Text = emp.EmpNo + "("+emp.EmpName+")";
            }
        }
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                _CardOper.ConnectReader(_ConfigInfo.ReaderPort,_ConfigInfo.ReaderBand);
                // When VerifyPin returns false nothing else happens: the dialog stays open and
                // shows no message. Setting DialogResult closes a modal form.
                if (_CardOper.VerifyPin(_UpSeat, mtxtPwd.Text))
                    DialogResult = DialogResult.OK;
            }
            catch (ApplicationException ex)
            {
                // Only ApplicationException is caught here; any other exception from the reader
                // calls propagates out of the click handler.
                MessageBox.Show(ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                mtxtPwd.Focus();
                mtxtPwd.SelectAll();
            }
            finally
            {
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtEmpInfo = new System.Windows.Forms.TextBox();
            this.txtCardInfo = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.mtxtPwd = new System.Windows.Forms.MaskedTextBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 33);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "管理卡卡号：";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 73);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 12);
            this.label2.TabIndex = 1;
            this.label2.Text = "持卡人信息：";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtEmpInfo);
            this.groupBox1.Controls.Add(this.txtCardInfo);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.mtxtPwd);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(221, 148);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "验证密码";
            // 
            // txtEmpInfo
            // 
            this.txtEmpInfo.Enabled = false;
            this.txtEmpInfo.Location = new System.Drawing.Point(95, 69);
            this.txtEmpInfo.Name = "txtEmpInfo";
            this.txtEmpInfo.Size = new System.Drawing.Size(109, 21);
            this.txtEmpInfo.TabIndex = 5;
            // 
            // txtCardInfo
            // 
            this.txtCardInfo.Enabled = false;
            this.txtCardInfo.Location = new System.Drawing.Point(95, 29);
            this.txtCardInfo.Name = "txtCardInfo";
            this.txtCardInfo.Size = new System.Drawing.Size(109, 21);
            this.txtCardInfo.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(17, 113);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(77, 12);
            this.label3.TabIndex = 3;
            this.label3.Text = "输入卡密码：";
            // 
            // mtxtPwd
            // 
            this.mtxtPwd.Location = new System.Drawing.Point(95, 107);
            this.mtxtPwd.Mask = "000000";
            this.mtxtPwd.Name = "mtxtPwd";
            this.mtxtPwd.PasswordChar = '*';
            this.mtxtPwd.PromptChar = ' ';
            this.mtxtPwd.Size = new System.Drawing.Size(109, 21);
            this.mtxtPwd.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(158, 171);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(77, 171);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "确定(&O)";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // FrmVerifyPin
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(247, 207);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.Name = "FrmVerifyPin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "验证管理卡密码";
            this.Load += new System.EventHandler(this.FrmVerifyPin_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
