/*
 * Doubles every single quote so a value can sit inside a single-quoted SQL literal, turning a'b
 * into a''b; null stays null.
 */
using System;

namespace HkExchangeSystem
{
    internal static class SqlText
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        internal static string Escape(string value)
        {
            return (value == null) ? null : value.Replace("'", "''");
        }
    }
}
