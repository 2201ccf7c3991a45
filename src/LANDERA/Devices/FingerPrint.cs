/*
 * Wraps the native fingerprint calls and keeps each employee's templates in one t_fingerprint row,
 * holding a count and one blob. Templates are 256 bytes each, stored back to back in the blob.
 * GetFingerModel reads that row. SaveModel appends a new template to the existing blob and
 * rewrites the row. CheckFingerPrint captures one image, extracts a 256-byte feature and compares
 * it with each stored slice in turn, stopping at the first match.
 */
using System;
using System.Collections.Generic;
using Sybase.Data.AseClient;

using HkExchangeSystem;

namespace LANDERA.Devices
{
    /// <summary>
    /// fingerPrintModels holds fingerPrintNum templates of 256 bytes each, laid end to end; it is
    /// null when the count is 0.
    /// </summary>
    public struct FingerInfo
    {
        public int fingerPrintNum;
        public byte[] fingerPrintModels;

        /// <summary>
        /// Building the struct with this constructor runs a database query through GetFingerModel.
        /// </summary>
        public FingerInfo(string sysemp)
        {
            FingerInfo fi = FingerPrint.GetFingerModel(sysemp);
            this.fingerPrintNum = fi.fingerPrintNum;
            this.fingerPrintModels = fi.fingerPrintModels;
        }
    }

    public class FingerPrint
    {
        /// <summary>
        /// 检查指纹仪是否正常连接
        /// </summary>
        /// <returns></returns>
        public static bool IsConnect()
        {
            int iRes = FingerPrintDll.IsMxUsbDevice();
            // The native call reports 0 when the device is present; any other value is treated as
            // not connected.
            return (iRes == 0);
        }
        
        /// <summary>
        /// 获取手指图像
        /// </summary>
        /// <param name="input">采集到的指纹图像</param>
        /// <param name="timeout">接收端超时时间</param>
        /// <returns></returns>
        public static int GetImage(byte[] input, int timeout)
        {
            // The native status code is returned unchanged; input must be large enough for a full
            // image.
            return FingerPrintDll.mxUsbGetImage(input, timeout);
        }

        /// <summary>
        /// 从图像中获取指纹特征
        /// </summary>
        /// <param name="bmp">指纹图像</param>
        /// <param name="charabuf">获取的指纹特征</param>
        /// <returns></returns>
        public static bool GetCharacter(byte[] bmp, byte[] charabuf)
        {
            // 0 from the native call means success; charabuf must hold the 256-byte feature.
            int iRes = FingerPrintDll.mxGetTz256(bmp, charabuf);
            if (iRes == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 从指纹特征中获取指纹模板
        /// </summary>
        /// <param name="chara1">指纹特征1,该参数不能为空</param>
        /// <param name="chara2">指纹特征2,该参数可以为空。</param>
        /// <param name="chara3">指纹特征3,该参数可以为空。</param>
        /// <param name="model">获取的指纹模版</param>
        /// <returns></returns>
        public static int GetModelFrom3Character(byte[] chara1, byte[] chara2, byte[] chara3, byte[] model)
        {
            // The native status code is returned unchanged to the caller.
            return FingerPrintDll.mxGetMB256(chara1, chara2, chara3, model);
        }
              
        /// <summary>
        /// 验证指纹是否匹配
        /// </summary>
        /// <param name="sysempno">系统编号</param>
        /// <param name="safelevel">安全等级 1-9</param>
        /// <returns></returns>
        public static bool CheckFingerPrint(string sysempno, int safelevel)
        {
            if (!FingerPrint.IsConnect())
                return false;

            // A 30400-byte image buffer and a 256-byte feature buffer; the feature size matches
            // the template slice size used in the loop below.
            byte[] imgBmp = new byte[30400];
            byte[] charaBmp = new byte[256];
            /// 从指纹仪获取指纹图像
            FingerPrint.GetImage(imgBmp, 10000);
            //指纹特征
            FingerPrint.GetCharacter(imgBmp, charaBmp);

            //从数据库获取特征
            FingerInfo fingerInfo = FingerPrint.GetFingerModel(sysempno);

            if (fingerInfo.fingerPrintNum > 0)
            {
                byte[] fpModel = fingerInfo.fingerPrintModels;
                // Slice i (counting from 1) covers bytes 256*(i-1) to 256*i-1. For example, with 3
                // stored templates the second slice is bytes 256..511. The first match returns
                // true, and false comes only after every slice fails.
                for (int i = 1; i <= fingerInfo.fingerPrintNum; i++)
                {
                    byte[] tmpfpModel = new byte[256];
                    for (int j = 256 * (i - 1); j < 256 * i; j++)
                    {
                        tmpfpModel[j - 256 * (i - 1)] = fpModel[j];
                    }
                    // The caller's safelevel goes straight to the native matcher.
                    bool bSuccessful = FingerPrint.CompareFingerAndModel(tmpfpModel, charaBmp, safelevel);
                    if (bSuccessful)
                        return true;
                }
                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// 验证指纹是否匹配
        /// </summary>
        /// <param name="fi">员工指纹信息</param>
        /// <returns></returns>
        public static bool CheckFingerPrint(FingerInfo fi)
        {
            if (!FingerPrint.IsConnect())
                return false;

            byte[] imgBmp = new byte[30400];
            byte[] charaBmp = new byte[256];
            /// 从指纹仪获取指纹图像
            FingerPrint.GetImage(imgBmp, 10000);
            //指纹特征
            FingerPrint.GetCharacter(imgBmp, charaBmp);

            if (fi.fingerPrintNum > 0)
            {
                byte[] fpModel = fi.fingerPrintModels;
                for (int i = 1; i <= fi.fingerPrintNum; i++)
                {
                    byte[] tmpfpModel = new byte[256];
                    for (int j = 256 * (i - 1); j < 256 * i; j++)
                    {
                        tmpfpModel[j - 256 * (i - 1)] = fpModel[j];
                    }
                    // Unlike the overload above, this one matches at a fixed level of 3.
                    bool bSuccessful = FingerPrint.CompareFingerAndModel(tmpfpModel, charaBmp, 3);
                    if (bSuccessful)
                        return true;
                }
                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// 保存指纹
        /// </summary>
        /// <param name="model">指纹模板</param>
        /// <param name="sysempno">员工</param>
        /// <returns></returns>
        public static int SaveModel(byte[] model, string sysempno)
        {
            //取现有指纹数量
            FingerInfo fi = FingerPrint.GetFingerModel(sysempno);
            
            ///1、保存指纹模板
            byte[] ret = new byte[256 * (fi.fingerPrintNum + 1)];
            // With existing templates, the new blob is the old blob followed by the model at
            // offset 256*count. For example, a count of 2 gives a 768-byte array with the model at
            // 512. With none, the model array itself is stored.
            if (fi.fingerPrintNum > 0)
            {
                fi.fingerPrintModels.CopyTo(ret, 0);

                model.CopyTo(ret, 256 * fi.fingerPrintNum);
            }
            else
                ret = model;

            // The row is replaced rather than updated: the delete runs first, then the insert
            // writes the new count and the combined blob.
            DbObject.ExecSql("delete t_fingerprint where c_sysempno='" + EscapeSql(sysempno) + "'");

            FingerPrint.SaveFingerModel("insert t_fingerprint values('" + EscapeSql(sysempno) + "'" +
                                    "," + (fi.fingerPrintNum + 1) + ",@finger)", ret);
            // Returns the count just written, which is one more than before.
            return (fi.fingerPrintNum + 1);
        }
        

       #region 底层计算子函数
        /// <summary>
        /// 比较指纹和指纹模板
        /// </summary>
        /// <param name="model">指纹模板</param>
        /// <param name="chara">指纹特征</param>
        /// <param name="level">安全等级</param>
        /// <returns></returns>
        public static bool CompareFingerAndModel(byte[] model, byte[] chara, int level)
        {
            // The native matcher returns 0 on a match; any other code counts as no match.
            int iRes = FingerPrintDll.mxFingerMatch256(model, chara, level);
            if (iRes == 0)
                return true;
            else
                return false;
        }

        #endregion

        /// <summary>
        /// 保存指纹到数据库
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        static private byte[] SaveFingerModel(string sql, byte[] model)
        {
            // The connection is opened here and closed in finally, so it is released even when the
            // insert throws. The blob is bound as an image parameter sized to its length.
            AseConnection conn = DbObject.AseConnection;
            conn.Open();
            AseCommand cmd = new AseCommand(sql, conn);
            cmd.Parameters.Add("@finger", AseDbType.Image, model.Length);
            cmd.Parameters["@finger"].Value = model;
            try
            {
                cmd.ExecuteNonQuery();
            }
            finally
            {
                conn.Close();
            }
            // Returns the same array that was passed in.
            return model;
        }

        /// <summary>
        /// 获取员工模板
        /// </summary>
        /// <param name="sysempno"></param>
        /// <returns></returns>
        static public FingerInfo GetFingerModel(string sysempno)
        {
            FingerInfo fi = new FingerInfo();
            // Column 0 is the blob and column 1 the count; only the first row is read.
            DataSetEx ds = DbObject.GetDataSetEx("select c_fingerprint,c_fpnum from t_fingerprint where c_sysempno='" + EscapeSql(sysempno) + "'");
            if (ds.RowCount > 0)
            {
                // A count of 0 or less leaves fingerPrintModels null, so callers check
                // fingerPrintNum before touching the blob.
                fi.fingerPrintNum = Convert.ToInt32(ds[0, 1]);
                if (fi.fingerPrintNum > 0)
                    fi.fingerPrintModels = (Byte[])ds[0, 0];
                else
                    fi.fingerPrintModels = null;
            }
            else
            {
                fi.fingerPrintNum = 0;
                fi.fingerPrintModels = null;
            }
            return fi;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        static private string EscapeSql(string value)
        {
            // Null passes through unchanged; otherwise each single quote is doubled, so ab'c
            // becomes ab''c.
            if (value == null)
                return null;
            return value.Replace("'", "''");
        }
    }
}
