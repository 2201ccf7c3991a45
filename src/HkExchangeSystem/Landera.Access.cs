/*
 * Menu looks up its name in t_menu by menu id as soon as it is constructed; Right, RoleMenuRight
 * and RoleOperRight declare no members.
 */
using Sybase.Data.AseClient;

namespace HkExchangeSystem
{
    public class Menu
    {
        private string menuid;    //系统菜单ID
        private string menuname;  //系统菜单名称

        public string MenuID { get { return menuid; } }
        public string MenuName { get { return menuname; } }

        public Menu(string menuid)
        {
            this.menuid = menuid;
            DbGetMenuInfo();
        }

        private void DbGetMenuInfo()
        {
            string sql = "select c_menuname from t_menu where c_menuid = @menuid";
            DataSetEx dsEx = DbObject.GetDataSetEx(sql, new AseParameter("@menuid", menuid));
            // With no matching row menuname stays null, so MenuName returns null.
            if (dsEx.RowCount > 0) menuname = dsEx[0, "c_menuname"].ToString();
        }
    }

    public class Right
    { 
    
    }

    public class RoleMenuRight
    { 
    
    }

    public class RoleOperRight
    {
    
    }
}
