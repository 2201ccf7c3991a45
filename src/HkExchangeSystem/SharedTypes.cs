using System;
using System.Collections.Generic;

namespace HkExchangeSystem
{
    #region 枚举类型
    //数据库连接结构体
    public struct StructDatabaseParas
    {
        /// <summary>
        /// Plain holder for connection values, kept by SystemDatabaseConfiguration.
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
        /// Plain configuration values, kept by SystemConfiguration.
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
        /// CardType.CardTypeEnum.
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
        /// Deliver reverses the sort in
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
