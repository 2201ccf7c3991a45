namespace HkExchangeSystem
{
    public abstract partial class DbType
    {
         public string TypeNo
         {
             get { return typeno; }
         }
    }
}
