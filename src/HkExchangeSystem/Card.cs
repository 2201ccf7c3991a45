using System;

namespace HkExchangeSystem
{
    #region Card 类 卡片对象
    //卡片对象
    public class Card
    {
        private string cardno;
        private CardType cardtype;
        private object ofobject;
        private UseState cardstate;

        //属性：卡片号
        public string CardNo
        {
            get { return cardno; }
        }

        //属性：卡片类型
        public CardType CardType
        {
            get { return cardtype; }
        }

        //属性：所属对象
        public object OfObject
        {
            get { return ofobject; }
        }

        //构造函数：属性初始化
        public Card(string cardno)
        {
            this.cardno = cardno;

            // One constructor call runs the t_card query, then the CardType query, then the Node
            // or Employee construction for the owner.
            DbGetCardInfo();
        }

        //方法：查询数据库取卡片信息
        private void DbGetCardInfo()
        {
            string sqlstr = "select c_cardtype,c_ofobject,c_state from t_card " +
                            "where c_cardno = @cardno";
            DataSetEx ds = DbObject.GetDataSetEx(sqlstr, DbObject.MakeParam("@cardno", cardno));

            // If the card number is not in t_card, CardType and OfObject stay null, so callers
            // must check them before use.
            if (ds.RowCount > 0)
            {
                this.cardtype = new CardType(ds[0, "c_cardtype"].ToString());
                // The owner key in c_ofobject is built as a Node for enterprise and SAM cards.
                // Every other type becomes an Employee, including CardUnknow through the default
                // branch.
                switch (cardtype.CardTypeEnum)
                {
                    case CardTypeEnum.CorpCard:
                    case CardTypeEnum.PsamCard:
                        this.ofobject = new Node(ds[0, "c_ofobject"].ToString());
                        break;
                    case CardTypeEnum.AdminCard:
                    case CardTypeEnum.ExchangeCard:
                    default:
                        this.ofobject = new Employee(ds[0, "c_ofobject"].ToString());
                        break;
                }
                // Enum.Parse accepts the stored text as a name or as a number: '1' gives
                // StateUseful and '0' gives StateForbidden. Text that is neither a number nor a
                // UseState name throws ArgumentException.
                this.cardstate = (UseState)Enum.Parse(typeof(UseState), ds[0, "c_state"].ToString());
            }
        }
    }
    #endregion
}
