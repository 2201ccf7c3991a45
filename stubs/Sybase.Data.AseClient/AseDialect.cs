/*
 * 替身：ASE 服务器的 Transact-SQL 方言。项目中写死的 Sybase 语句原样保留，这里把 SQLite 没有的写法
 * 改写成 SQLite 的等价写法并真实计算：select top N、delete T where、insert T values、left/right、
 * getdate()、datediff(day,a,b)、convert(char(8), cast('…' 或 @参数 as datetime), 112)。
 * 字符串形式的日期如服务器按其默认语言（us_english）解析：不看客户端的区域性，年在前为年月日，否则为月日年。
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Sybase.Data.AseClient
{
    internal static class AseDialect
    {
        private const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        internal static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"^(\s*select\s+)top\s+(\d+)\s+(.*?);?\s*$", "$1$3 limit $2", Opt);
            sql = Regex.Replace(sql, @"^(\s*delete\s+)(?!from\b)", "$1from ", Opt);
            sql = Regex.Replace(sql, @"^(\s*insert\s+)(?!into\b)", "$1into ", Opt);
            sql = Regex.Replace(sql, @"\b(left|right)\s*\(\s*([^,()]+?)\s*,\s*(\d+)\s*\)", m =>
                m.Groups[1].Value.ToLower() == "left"
                    ? "substr(" + m.Groups[2].Value + ",1," + m.Groups[3].Value + ")"
                    : "substr(" + m.Groups[2].Value + ",-" + m.Groups[3].Value + ")", Opt);
            sql = Regex.Replace(sql, @"\bdatediff\s*\(\s*(\w+)\s*,", m =>
            {
                // Only the day unit is handled; ASE also accepts units such as year, month, hour
                // and minute, which raise an error here.
                if (!m.Groups[1].Value.Equals("day", StringComparison.OrdinalIgnoreCase))
                    throw new AseException("不支持的 datediff 单位：" + m.Groups[1].Value);
                return "datediff(";
            }, Opt);
            sql = Regex.Replace(sql, @"\bconvert\s*\(\s*char\s*\(\s*(\d+)\s*\)\s*,\s*cast\s*\(\s*(?:'([^']*)'|(@\w+))\s*as\s+datetime\s*\)\s*,\s*(\d+)\s*\)", m =>
            {
                // Only style 112 is handled; ASE supports many other convert styles, which raise
                // an error here.
                if (m.Groups[4].Value != "112") throw new AseException("不支持的 convert 样式：" + m.Groups[4].Value);
                if (m.Groups[3].Success) // 日期参数以 yyyy-MM-dd HH:mm:ss 文本交给 SQLite
                    return "substr(strftime('%Y%m%d', " + m.Groups[3].Value + "), 1, " + m.Groups[1].Value + ")";
                DateTime? dt = ParseDate(m.Groups[2].Value);
                if (dt == null) throw new AseException("无法转换为日期：" + m.Groups[2].Value);
                string s = dt.Value.ToString("yyyyMMdd");
                int len = int.Parse(m.Groups[1].Value);
                return "'" + (s.Length > len ? s.Substring(0, len) : s) + "'";
            }, Opt);
            return sql;
        }

        internal static DateTime? ParseDate(object value)
        {
            if (value is DateTime) return (DateTime)value;
            DateTime dt;
            if (DateTime.TryParse(Convert.ToString(value), CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                return dt;
            return null;
        }

        [SqliteFunction(Name = "getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
        internal class GetDate : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return DateTime.Now;
            }
        }

        // datediff(day, a, b)：两日期之间跨过的天数，任一方为空或不是日期时为 NULL
        [SqliteFunction(Name = "datediff", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal class DateDiff : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                DateTime? a = ParseDate(args[0]), b = ParseDate(args[1]);
                if (a == null || b == null) return DBNull.Value;
                return (long)(b.Value.Date - a.Value.Date).TotalDays;
            }
        }
    }
}
