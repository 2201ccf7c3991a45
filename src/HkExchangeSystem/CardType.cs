namespace HkExchangeSystem
{
    #region CardType 类 卡片类型
    //卡片类型
    public class CardType : DbType
    {
        //卡片类型枚举
        public CardTypeEnum CardTypeEnum
        {
            get
            {
                // Maps the Chinese name read from t_cardtype to the enum by exact match. For
                // example, 'SAM卡' written without the space falls through to CardUnknow.
                switch (typename)
                {
                    case "交接卡":
                        return CardTypeEnum.ExchangeCard;
                    case "管理卡":
                        return CardTypeEnum.AdminCard;
                    case "SAM 卡":
                        return CardTypeEnum.PsamCard;
                    case "企业卡":
                        return CardTypeEnum.CorpCard;
                }
                return CardTypeEnum.CardUnknow;
            }
        }

        //构造函数：对象初始化
        public CardType(string typeno)
            : base(typeno)
        {
        }

        //方法：查询数据库取信息
        protected override void DbGetType()
        {
            string sqlstr = "select c_cardtypename from t_cardtype " +
                            "where c_cardtypeno = @typeno";
            DataSetEx ds = DbObject.GetDataSetEx(sqlstr, DbObject.MakeParam("@typeno", typeno));

            // When no row matches, typename stays empty, so CardTypeEnum yields CardUnknow.
            if (ds.RowCount > 0)
            {
                typename = ds[0, "c_cardtypename"].ToString();
            }
        }
    }
    #endregion
}
