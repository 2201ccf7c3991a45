/*
 * Loads one employee from t_employee by system number at construction, and builds the linked Node
 * and EmpType objects from the stored keys; each of those runs its own queries. The photo bytes
 * become an Image on each read. The password is returned either as stored or after
 * CardOper.DesDecrypt. Menu rights come from t_rolemenu through the employee's type number.
 * GetAdmin runs a normal lookup and then overwrites most fields in memory.
 */
using System;
using System.Text;
using System.Drawing;
using System.IO;
using System.Collections.Generic;

using Sybase.Data.AseClient;
using LANDERA.Devices;
namespace HkExchangeSystem
{
    public class Employee
    {
        private string sysempno;
        private string empno;
        private string empname;
        private Sex sex;
        private string id;
        private string telephone;
        private string address;
        /// <summary>
        /// The property hands out this StringBuilder itself, so a caller's edits change the
        /// employee's memo.
        /// </summary>
        private StringBuilder memoinfo;
        private Node ofnode;
        private byte[] photo;
        private string password;
        private EmpType emptype;
        private UseState empstate;
        private string pressmode;

        /// <summary>
        /// 系统编号
        /// </summary>
        public string SysEmpNo { get { return sysempno; } }
        /// <summary>
        /// 员工编号
        /// </summary>
        public string EmpNo { get { return empno; } }
        /// <summary>
        /// 员工姓名
        /// </summary>
        public string EmpName { get { return empname; } }
        /// <summary>
        /// 性别
        /// </summary>
        public Sex Sex { get { return sex;} }
        /// <summary>
        /// 身份证号码
        /// </summary>
        public string ID { get { return id; } }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string Telephone { get { return telephone; } }
        /// <summary>
        /// 住址
        /// </summary>
        public string Address { get { return address; } }
        /// <summary>
        /// 备注
        /// </summary>
        public StringBuilder MemoInfo { get { return memoinfo; } }
        /// <summary>
        /// 服务点
        /// </summary>
        public Node OfNode { get { return ofnode; } }
        /// <summary>
        /// 照片
        /// </summary>
        public Image Photo
        {
            // Each read builds a new MemoryStream and Image from the stored bytes, and a missing
            // or empty photo gives null. The stream stays open because Image.FromStream needs it
            // alive for as long as the image is used.
            get
            {
                if (photo == null || photo.Length == 0) return null;
                MemoryStream ms = new MemoryStream(photo);
                return Image.FromStream(ms);
            }
        }
        /// <summary>
        /// 密码(加密)
        /// </summary>
        public string EncryptPassword { get { return password; } }
        /// <summary>
        /// The stored value is decrypted again on every access; nothing is cached.
        /// </summary>
        public string DecryptPassword { get { return CardOper.DesDecrypt(password); } }
        public EmpType EmpType { get { return emptype; } }
        /// <summary>
        /// 状态
        /// </summary>
        public UseState EmpState { get { return empstate; } }
        public string PressMode { get { return pressmode; } }
        /// <summary>
        /// 初始化工作人员信息
        /// </summary>
        private void DbGetEmpInfo()
        {
            // All fields are set only when the row exists. Node and EmpType are constructed from
            // their keys, so one employee load runs several further queries.
            string strSql = "select c_empno,c_empname,c_password,c_sex,c_id,c_telephone,c_address,c_ofnode,c_photo,c_memoinfo,c_emptype,c_state,c_pressmode from t_employee where c_sysempno = '" + SqlText.Escape(sysempno) + "'";
            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            if (dse.RowCount > 0)
            {
                empno = dse[0, "c_empno"].ToString();
                empname = dse[0, "c_empname"].ToString();
                password = dse[0, "c_password"].ToString();
                // c_sex is cast straight to bool: true gives Male and false gives Female.
                sex = (bool)dse[0, "c_sex"] ? Sex.Male : Sex.Female;
                id = dse[0, "c_id"].ToString();
                telephone = dse[0, "c_telephone"].ToString();
                address = dse[0, "c_address"].ToString();
                ofnode = new Node(dse[0,"c_ofnode"].ToString());
                // A NULL photo column leaves photo null, which the Photo getter reports as no
                // image.
                if (!(dse[0, "c_photo"] is DBNull)) photo = (byte[])dse[0, "c_photo"]; 
                memoinfo = new StringBuilder(dse[0,"c_memoinfo"].ToString());
                emptype = new EmpType(dse[0,"c_emptype"].ToString()); 
                empstate = (UseState)Enum.Parse(typeof(UseState), dse[0, "c_state"].ToString());
                pressmode = dse[0, "c_pressmode"].ToString();
            }
        }
        /// <summary>
        /// 取得管理员信息
        /// </summary>
        /// <returns></returns>
        public static Employee GetAdmin()
        {
            // The constructor still queries t_employee with this number. The assignments below
            // then overwrite the loaded name, number, type, sex, telephone, press mode, photo,
            // memo and node, while id, address, password and state keep whatever that lookup
            // produced.
            Employee empInfo = new Employee("000000000000");
            empInfo.empname = "超级管理员";
            empInfo.empno = "ADMIN";
            empInfo.emptype = new EmpType("020301");
            empInfo.sex = Sex.Male;
            empInfo.telephone = "";
            empInfo.pressmode = "1111";
            empInfo.photo = null;
            empInfo.memoinfo = new StringBuilder();
            // The administrator has no node, so code that reads OfNode must handle null.
            empInfo.ofnode = null;
            return empInfo;
        }
        public Employee(string sysempno) { this.sysempno = sysempno; DbGetEmpInfo(); }
        /// <summary>
        /// 指纹
        /// </summary>
        /// <returns></returns>
        public FingerInfo GetFingerPrint() { return FingerPrint.GetFingerModel(sysempno); }
        /// <summary>
        /// 获取分配的卡
        /// </summary>
        /// <returns></returns>
        public Card GetCardAssignInfo()
        {
            // Only the first row returned is used, and null comes back when no card has this
            // employee as c_ofobject.
            string strSql = "select c_cardno from t_card where c_ofobject = '" + SqlText.Escape(sysempno) + "'";
            DataSetEx dse = DbObject.GetDataSetEx(strSql);
            if (dse.RowCount > 0)
            {
                return new Card(dse[0, "c_cardno"].ToString());
            }
            return null;
        }
        /// <summary>
        /// 返回该员工有权限操作的菜单选项
        /// </summary>
        /// <returns></returns>
        public List<Menu> GetMenuRight()
        {
            List<Menu> lstMenu = new List<Menu>();
            // Needs emptype, which is set only when the employee row was found or by GetAdmin.
            // Rights are granted per employee type, not per employee.
            string strSql = "select c_menuid from t_rolemenu where c_emptype = '" + SqlText.Escape(emptype.TypeNo) + "'";
            // One Menu is built per c_menuid row, and the reader is closed once all rows have been
            // read.
            AseDataReader adr = DbObject.ExecReader(strSql);
            while (adr.Read())
            {
                lstMenu.Add(new Menu(adr["c_menuid"].ToString()));
            }
            adr.Close();
            return lstMenu;
        }
    }
}
