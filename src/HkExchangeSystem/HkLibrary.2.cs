/*
 * Loads cards, terminals, terminal program versions, article types and articles from a Sybase ASE
 * database, and keeps the settings file and shared enums and structs. Every SQL statement goes
 * through DbObject (partly declared here, partly in DbObject.cs), whose helpers build their
 * commands on its shared connection; ExecSqlCmd turns each AseException into a plain Exception
 * whose Source names the failing helper. Card, Pos,
 * PosVersion, Article and the DbType subclasses each read one row by key in their constructor.
 * Several of them then construct further objects from that row's foreign keys, so building one
 * object can run a chain of queries. ConfigClass opens one mapped config file once and saves it
 * after every change.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using System.Configuration;
using Sybase.Data.AseClient;

namespace HkExchangeSystem
{
    #region Win32 类
    //窗口消息枚举
    public enum Message
    {
        /// <summary>
        /// Standard Win32 message codes, meant as the wMsg argument of Win32.SendMessage: key down,
        /// key up and mouse wheel.
        /// </summary>
        WM_KEYDOWN = 0x100,
        WM_KEYUP = 0x101,
        WM_MOUSEWHEEL = 0x20a
    }

    //Win32函数库
    public static class Win32
    {
        /// <summary>
        /// Binds the ANSI export SendMessageA of user32.dll. wParam and lParam are raw pointers, so
        /// callers pack their own values into IntPtr, and the IntPtr result is whatever the target
        /// window returns.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern IntPtr SendMessage(
            IntPtr hwnd,
            int wMsg,
            IntPtr wParam,
            IntPtr lParam);
    }
    #endregion

    #region DbObject 类 数据访问对象
    /// <summary>
    /// The second half of DbObject (DbObject.cs holds the rest). ExecSqlCmd builds its command on
    /// DbObject's own shared connection and opens and closes it around the command, as ExecSql does.
    /// </summary>
    static partial class DbObject
    {
        //生成查询参数
        public static AseParameter MakeParam(string name, string value)
        {
            // A null value becomes the empty string, so every parameter carries a value and a null
            // key is searched as an empty string.
            return new AseParameter(name, value == null ? "" : value);
        }

        //执行数据库操作语句返回执行结果
        public static int ExecSqlCmd(string sqlstr)
        {
            // Returns the affected row count from ExecuteNonQuery; for example, an update touching
            // three rows gives 3.
            AseCommand cmd = new AseCommand(sqlstr, _Conn);
            int num;
            try
            {
                _Conn.Open();
                num = cmd.ExecuteNonQuery();
            }
            catch (AseException dbex)
            {
                Exception ex = new Exception("数据库服务器错误" + dbex.Message);
                ex.Source = "DbObject.ExecSqlCmd";
                throw ex;
            }
            finally
            {
                _Conn.Close();
            }
            return num;
        }
    }
#endregion

    #region DbType 类 数据字典对象基类
    //数据字典对象基类
    public abstract partial class DbType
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
    #endregion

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

    #region PosVersion 类 终端机程序版本
    //终端机程序版本
    public class PosVersion
    {
        private string verno;
        private string vername;
        private Bank ofbank;
        private UseState verstate;

        //属性：程序版本号
        public string VersionNO
        {
            get { return verno; }
        }

        //属性：程序版本名称
        public string VersionName
        {
            get { return vername; }
        }

        //属性：所属机构
        public Bank OfBank
        {
            get { return ofbank; }
        }

        //构造函数，属性初始化
        public PosVersion(string verno)
        {
            this.verno = verno;

            // Loads the t_posversion row during construction; the bank key in it also produces a
            // Bank object.
            DbGetPosVersion();
        }

        //查询数据库取程序版本信息
        private void DbGetPosVersion()
        {
            string sqlstr = "select c_verno,c_vername,c_ofbank,c_state from t_posversion " +
                            "where c_verno = @verno";
            DataSetEx ds = DbObject.GetDataSetEx(sqlstr, DbObject.MakeParam("@verno", verno));

            // With no matching row, VersionName and OfBank stay null.
            if (ds.RowCount > 0)
            {
                this.vername = ds[0, "c_vername"].ToString();
                this.ofbank = new Bank(ds[0, "c_ofbank"].ToString());
                this.verstate = (UseState)Enum.Parse(typeof(UseState), ds[0, "c_state"].ToString());
            }
        }
    }
    #endregion

    #region Pos 类 终端机
    //终端机
    public class Pos
    {
        private string posno;
        private PosVersion version;
        private Node ofnode;
        private UseState posstate;

        //属性：终端机编号
        public string PosNo
        {
            get { return posno; }
        }
        //属性：程序版本
        public PosVersion PosVersion
        {
            get { return version; }
        }
        //属性：所属网点
        public Node OfNode
        {
            get { return ofnode; }
        }

        //构造函数，属性初始化
        public Pos(string posno)
        {
            this.posno = posno;

            // Construction chains queries: t_pos, then PosVersion with its Bank, then Node.
            DbGetPosInfo();
        }

        //查询数据库取终端机信息
        private void DbGetPosInfo()
        {
            string sqlstr = "select c_verno,c_ofnode,c_state from t_pos " +
                            "where c_posno = @posno";
            DataSetEx ds = DbObject.GetDataSetEx(sqlstr, DbObject.MakeParam("@posno", posno));

            // An unknown terminal number leaves PosVersion and OfNode null.
            if (ds.RowCount > 0)
            {
                this.version = new PosVersion(ds[0, "c_verno"].ToString());
                this.ofnode = new Node(ds[0, "c_ofnode"].ToString());
                this.posstate = (UseState)Enum.Parse(typeof(UseState), ds[0, "c_state"].ToString());
            }
        }
    }
    #endregion

    #region ArtType 类 物品类型
    //物品类型
    public class ArtType : DbType
    {
        private Branch ofbranch;
        /// <summary>
        /// A NULL column in t_arttype is stored here as 0, so 0 means no value was recorded rather
        /// than a real limit.
        /// </summary>
        private int maxartnum;
        private int artnolength;

        //属性：所属机构
        public Branch OfBranch
        {
            get { return ofbranch; }
        }

        //属性：每袋数量
        public int MaxArtNum
        {
            get { return maxartnum; }
        }

        //属性：编号长度
        public int ArtNoLength
        {
            get { return artnolength; }
        }

        //构造函数，属性赋值
        public ArtType(string typeno)
            : base(typeno)
        {
        }

        //方法：查询数据库取物品类型信息
        protected override void DbGetType()
        {
            string sqlstr = "select c_arttypename,c_ofbranch,c_maxnum,c_artnolength from t_arttype " +
                            "where c_arttypeno = @typeno";
            DataSetEx ds = DbObject.GetDataSetEx(sqlstr, DbObject.MakeParam("@typeno", typeno));

            if (ds.RowCount > 0)
            {
                typename = ds[0, "c_arttypename"].ToString();
                // OfBranch is always built from c_ofbranch, which costs one more construction per
                // article type.
                this.ofbranch = new Branch(ds[0, "c_ofbranch"].ToString());
                Object value = ds[0, "c_maxnum"];
                // A NULL c_maxnum becomes 0, and any other value is parsed as text; for example,
                // 100 gives 100. Non-numeric text makes int.Parse throw FormatException.
                if (value is System.DBNull) this.maxartnum = 0; else this.maxartnum = int.Parse(value.ToString());
                value = ds[0, "c_artnolength"];
                if (value is System.DBNull) this.artnolength = 0; else this.artnolength = int.Parse(value.ToString());
            }
        }
    }
    #endregion
        #region Article 类 物品
    //物品
    public class Article
    {
        /// <summary>
        /// SysArtNo is the t_article key the constructor searches by, while ArtNo is read from the
        /// c_artno column.
        /// </summary>
        private string sysartno;
        private string artno;
        private ArtType arttype;
        private Node ofnode;
        private ArtPlace artplace;

        //属性：系统物品编号
        public string SysArtNo
        {
            get { return sysartno; }
        }

        //属性：物品编号
        public string ArtNo
        {
            get { return artno; }
        }

        //属性：物品类型
        public ArtType ArtType
        {
            get { return arttype; }
        }

        //属性：所属机构
        public Node OfNode
        {
            get { return ofnode; }
        }
        //属性：钞品地点
        public ArtPlace ArtPlace
        {
            get { return artplace; }
        }

        //构造函数，属性初始化
        public Article(string sysartno)
        {
            this.sysartno = sysartno;

            DbGetArticleInfo();
        }

        //查询数据库取物品信息
        private void DbGetArticleInfo()
        {
            string sqlstr = "select c_artno,c_arttypeno,c_ofnode,c_placeno from t_article " +
                            "where c_sysartno = @sysartno";
            DataSetEx ds = DbObject.GetDataSetEx(sqlstr, DbObject.MakeParam("@sysartno", sysartno));

            if (ds.RowCount > 0)
            {
                this.artno = ds[0, "c_artno"].ToString();
                // Every Article also builds an ArtType, and through it a Branch, and a Node, so
                // one article runs several queries.
                this.arttype = new ArtType(ds[0, "c_arttypeno"].ToString());
                this.ofnode = new Node(ds[0, "c_ofnode"].ToString());
                // c_placeno must hold an ArtPlace value or name; for example, '2' gives At在途.
                this.artplace = (ArtPlace)Enum.Parse(typeof(ArtPlace), ds[0, "c_placeno"].ToString());
            }
        }

        //函数: 取指定物品类型、指定机构的可用物品编号
        public static string GetSysArtNo(string sysNodeNo, string sysArtTypeNo, string artNo)
        {
            // Matches all three of node, article type and article number. It returns the key of
            // the first row found, or null when nothing matches.
            string sqlstr = "select c_sysartno from t_article where c_ofnode = @ofnode " +
                            "and c_arttypeno = @arttypeno and c_artno = @artno";
            DataSetEx ds = DbObject.GetDataSetEx(sqlstr,
                                                 DbObject.MakeParam("@ofnode", sysNodeNo),
                                                 DbObject.MakeParam("@arttypeno", sysArtTypeNo),
                                                 DbObject.MakeParam("@artno", artNo));

            if (ds.RowCount > 0)
                return ds[0, "c_sysartno"].ToString();
            else
                return null;
        }

        //函数: 取指定物品类型、指定机构的可用物品列表
        public static List<String> GetSysArtNo(string sysNodeNo, string sysArtTypeNo, Int32 artNum, ExchgMode exchgmode)
        {
            List<String> sysArtNoList = new List<String>();
            // artNum is written into the SQL with format D; for example, 5 gives 'select top 5'.
            // Only the node and type are passed as parameters.
            string sqlstr = string.Format("select top {0:D} c_sysartno from t_article where c_ofnode = @ofnode " +
                                          "and c_arttypeno = @arttypeno order by c_sysartno", artNum);
            // Deliver appends DESC, so it takes the highest keys, and every other mode takes the
            // lowest. With keys A1 to A9 and artNum 3, Deliver returns A9, A8, A7 and other modes
            // return A1, A2, A3.
            if (exchgmode == ExchgMode.Deliver) sqlstr += " DESC";

            AseDataReader dr = DbObject.ExecReader(sqlstr,
                                                   DbObject.MakeParam("@ofnode", sysNodeNo),
                                                   DbObject.MakeParam("@arttypeno", sysArtTypeNo));
            while (dr.Read())
                sysArtNoList.Add(dr["c_sysartno"].ToString());
            // The close is needed here because ExecReader hands the reader back open.
            dr.Close();

            // The list can hold fewer than artNum keys, or none, when fewer articles match the
            // node and type.
            return sysArtNoList;
        }
    }
    #endregion

    #region ConfigSectionData 类
    /// <summary>
    /// A custom section with a single value attribute, read and written by ConfigClass.ReadValue
    /// and WriteValue.
    /// </summary>
    public class ConfigSectionData : System.Configuration.ConfigurationSection
    {
        /// <summary>
        /// The property name must match the attribute name written in the config file for the
        /// section.
        /// </summary>
        [ConfigurationProperty("value")]
        public string value
        {
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }
    }
    #endregion

    #region ConfigClass 类

    public class ConfigClass
    {
        /// <summary>
        /// The default file name, resolved against the application base directory by the
        /// constructor.
        /// </summary>
        public const string CfgFileName = @"AppConfig.config";

        public System.Configuration.ExeConfigurationFileMap conFile;
        public System.Configuration.Configuration Config;

        public ConfigClass()
            : this(CfgFileName)
        { }

        public ConfigClass(string filename)
        {
            conFile = new System.Configuration.ExeConfigurationFileMap();
            // The path is the base directory text followed directly by filename.
            conFile.ExeConfigFilename = AppDomain.CurrentDomain.BaseDirectory + filename;
            // ConfigurationUserLevel.None opens the file itself rather than a per-user copy.
            // Config keeps that object for every later read and save.
            Config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(conFile, System.Configuration.ConfigurationUserLevel.None);
        }

        public string ReadValueD(string KeyName)
        {
            // For a key missing from appSettings, the indexer yields null, and reading Value then
            // throws NullReferenceException.
            return Config.AppSettings.Settings[KeyName].Value;
        }

        public void WriteValueD(string KeyName, string SectionValue)
        {
            // Removing the key first leaves it holding exactly the new value.
            Config.AppSettings.Settings.Remove(KeyName);
            Config.AppSettings.Settings.Add(KeyName, SectionValue);
            // Minimal mode writes only changed settings. Every write saves immediately, so two
            // writes mean two file saves.
            Config.Save(System.Configuration.ConfigurationSaveMode.Minimal);
        }

        public void DeleteValueD(string KeyName)
        {
            Config.AppSettings.Settings.Remove(KeyName);
            Config.Save(System.Configuration.ConfigurationSaveMode.Minimal);
        }

        public string ReadValue(string SectionName)
        {
            ConfigSectionData tmpSection = new ConfigSectionData();
            // GetSection gives null for a section that is not declared, which makes this method
            // return null. A section of another type makes the cast throw.
            tmpSection = (ConfigSectionData)Config.GetSection(SectionName);
            return tmpSection == null ? null : tmpSection.value;
        }

        public void WriteValue(string SectionName, string SectionValue)
        {
            // The section must already exist as a ConfigSectionData. Its value is changed in place
            // before the save (Mono keeps a removed section's declaration, so adding it back fails).
            ConfigSectionData tmpSection = (ConfigSectionData)Config.GetSection(SectionName);
            tmpSection.value = SectionValue;
            Config.Save(System.Configuration.ConfigurationSaveMode.Minimal);
        }

        public void DeleteValue(string SectionName)
        {
            // Removes the section from Config and saves the file straight away (forced: Mono skips a
            // Minimal save in which only a removal changed).
            Config.Sections.Remove(SectionName);
            Config.Save(System.Configuration.ConfigurationSaveMode.Minimal, true);
        }
    }
    #endregion

    #region 枚举类型
    //数据库连接结构体
    public struct StructDatabaseParas
    {
        /// <summary>
        /// Plain holder for connection values; nothing in this file reads it or builds a connection
        /// from it.
        /// </summary>
        public string IP;
        public string Username;
        public string password;
        public string databasename;
    }

    //系统配置信息
    public struct StructConfigInfo
    {
        /// <summary>
        /// Plain configuration values; nothing in this file fills or reads them.
        /// </summary>
        public string UserMode;
        public string BranchNo;
        public string ReaderPort;
        public int ReaderBand;
        public string PosPort;
        public int BoxMaxCount;
    }

    //卡类型常量
    public enum CardTypeEnum
    {
        /// <summary>
        /// Only ExchangeCard, AdminCard, PsamCard, CorpCard and CardUnknow are produced by
        /// CardType.CardTypeEnum in this file.
        /// </summary>
        EmptyCard = 0,
        CardLess = 1,
        BadCard =2,
        RootKeyCard = 3,
        RootKeyAuthCard = 4,
        MasterKeyCard = 5,
        AdminCard = 6,
        ExchangeCard = 7,
        CorpCard = 8,
        PsamCard = 9,
        CollectCard = 10,
        LockedCard = 11,
        Unfinished = 12,
        CardUnknow = 13,
        SubCard = 14
    }

    //卡片存在状态
    public enum CardExist
    {
        ExistFaild=0,
        ExistNone=1,
        ExistUpSeat=2,
        ExistAsstSeat=3,
        ExistDouble=4
    }

    //通用操作结果常量
    public enum ResultReturn
    {
        Successful = 0,
        Failed = 1,
        NotFound = 2,
        Fetched = 3,
        Arrived = 4,
        HasValue = 5,
        WorkIsCompleted = 6,
        ModifiedUser = 7,
        SubCardException = 8,
        NetworkException = 9,
        NetworkBadException = 10,
        UserAck = 11,
        UserBreak = 12
    }

    //任务执行状态
    public enum TaskState
    {
        /// <summary>
        /// The values skip 5 to 8, and cancel is 9.
        /// </summary>
        StateFloat = 0,
        StateGenerate = 1,
        StateDispatch = 2,
        StateProgress = 3,
        StateComplete = 4,
        StateCancel = 9
    }

    //任务分项执行状态
    public enum TaskDetailState
    {
        StateFloat = 0,
        StateGenerate = 1,
        StateDispatch = 2,
        StateProgress = 3,
        StateComplete = 4,
        /// <summary>
        /// Unlike TaskState, a task detail has an extra StateException value at 8.
        /// </summary>
        StateException = 8,
        StateCancel = 9
    }

    //物品交接方式常量
    public enum ExchgMode
    {
        /// <summary>
        /// Only Deliver changes behaviour in this file: it reverses the sort in
        /// Article.GetSysArtNo.
        /// </summary>
        UnFetch = 1,
        Fetched = 2,
        Enter = 3,
        Deliver = 4,
        Dispatch = 5,
        CashFetched = 160
    }

    //物品地点常量
    public enum ArtPlace
    {
        /// <summary>
        /// Article parses these values from t_article.c_placeno.
        /// </summary>
        At服务点 = 1,
        At在途 = 2,
        At银行库房 = 3,
        At安邦库房 = 4
    }

    //性别常量
    public enum Sex
    {
        Female = 0,
        Male = 1
    }
    //状态常量
    public enum UseState
    {
        /// <summary>
        /// Parsed from the c_state column of t_card, t_posversion and t_pos.
        /// </summary>
        StateForbidden = 0,
        StateUseful = 1
    }

    public enum MoneyType
    {
        /// <summary>
        /// Currency codes 1 to 10, carried by MoneyData.
        /// </summary>
        人民币 = 1,
        美元 = 2,
        日元 = 3,
        欧元 = 4,
        加拿大元 = 5,
        韩元 = 6,
        英镑 = 7,
        港币 = 8,
        新台湾币 = 9,
        澳门元 = 10,
    }

    /// <summary>
    /// Pairs a note number with its currency. A default instance has a null moneyNum and a
    /// moneyType of 0, which is not one of the listed currencies.
    /// </summary>
    public struct MoneyData
    {
        /// <summary>
        /// 票面号
        /// </summary>
        public string moneyNum;
        /// <summary>
        /// 票面类型
        /// </summary>
        public MoneyType moneyType;
    }

    /// <summary>
    /// 点钞信息
    /// </summary>
    public struct CashInfos
    {
        /// <summary>
        /// A default CashInfos leaves this list null, and the same holds for every List field in
        /// the structs below, so create each list before adding to it.
        /// </summary>
        public List<MoneyData> cashInfo;
    }

    /// <summary>
    /// 任务明细物品信息
    /// </summary>
    public struct TaskDetailArtInfoStruct
    {
        /// <summary>
        /// 物品类型编号
        /// </summary>
        public String ArtTypeNo;
        /// <summary>
        /// 物品数量
        /// </summary>
        public Int32 Number;
        /// <summary>
        /// 领用的系统物品编号集、根据点钞标志柜员清点设备可能没有物品编号
        /// </summary>
        public List<String> SysArtNo;
        /// <summary>
        /// 实际物品编号
        /// </summary>
        public List<String> ArtNo;
        /// <summary>
        /// 子袋号
        /// </summary>
        public List<String> BagNo;
        /// <summary>
        /// 任务明细明细编号
        /// </summary>
        public List<String> DetailListNo;
        /// <summary>
        /// 点钞对象
        /// </summary>
        public List<CashInfos> MoneyInfo;
    }
    
    //任务明细结构
    public struct TaskDetailStruct
    {
        /// <summary>
        /// 系统网点编号
        /// </summary>
        public String SysNodeNo;
        /// <summary>
        /// 交钞方式
        /// </summary>
        public ExchgMode ExchgMode;
        /// <summary>
        /// 押运员1接收押运员2交付的出行状态
        /// </summary>
        public String NodeExhchger1;
        /// <summary>
        /// 押运员2接收押运员1交付的出行状态
        /// </summary>
        public String NodeExhchger2;
        /// <summary>
        /// 物品交接时间
        /// </summary>
        public DateTime ExchgTime;
        /// <summary>
        /// 明细任务状态
        /// </summary>
        public TaskDetailState TaskDetailState;
        /// <summary>
        /// 任务明细物品信息
        /// </summary>
        public List<TaskDetailArtInfoStruct> ArtInfo;
        /// <summary>
        /// 任务所属单位
        /// </summary>
        public String OfUnit;
    }

    //任务请求结构
    public struct TaskStruct
    {
        /// <summary>
        /// 任务编号
        /// </summary>
        public String TaskNo;
        /// <summary>
        /// 线路编号
        /// </summary>
        public String LineNo;
        /// <summary>
        /// 任务所派车辆
        /// </summary>
        public String CarNo;
        /// <summary>
        /// 任务日期
        /// </summary>
        public DateTime TaskDate;
        /// <summary>
        /// 标准开始时间
        /// </summary>
        public DateTime StartTime;
        /// <summary>
        /// 标准结束时间
        /// </summary>
        public DateTime EndTime;
        /// <summary>
        /// 实际操作时间
        /// </summary>
        public DateTime OperTime;
        /// <summary>
        /// 实际完成时间
        /// </summary>
        public DateTime CompleteTime;
        /// <summary>
        /// 任务状态
        /// </summary>
        public TaskState TaskState;
        /// <summary>
        /// 任务明细信息
        /// </summary>
        public List<TaskDetailStruct> DetailInfo;
    }
    #endregion
}
