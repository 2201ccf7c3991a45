namespace HkExchangeSystem
{
    //数据字典对象基类
    public abstract class DbType
    {
        /// <summary>
        /// Both fields start empty. When the lookup finds no row, TypeName and ToString stay empty.
        /// </summary>
        protected string typeno = "";
        protected string typename = "";
        //属性赋值
        public DbType(string typeno)
        {
            this.typeno = typeno;
            // DbGetType is a virtual call made from the base constructor, so it runs before the
            // subclass constructor body. Inside it, a subclass can rely only on typeno and on
            // fields that have initializers.
            DbGetType();
        }

        //属性：名称
        public string TypeName
        {
            get { return typename; }
        }

        public string TypeNo
        {
            get { return typeno; }
        }

        /// <summary>
        /// Each subclass queries its own table by typeno and fills typename, plus any extra fields
        /// that subclass keeps.
        /// </summary>
        abstract protected void DbGetType();

        //方法：察看名称
        public override string ToString()
        {
            return typename;
        }
    }
}
