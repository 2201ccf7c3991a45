namespace HkExchangeSystem
{
    public abstract class DbType
    {
         protected string typeno;
         protected string typename;


         public string TypeNo
         {
             get { return typeno; }
         }
         public string TypeName
         {
             get { return typename; }
         }
        protected abstract void DbGetType();

        protected DbType(string typeno)
        {
            this.typeno = typeno;
            DbGetType();
        }
    }
}
