/*
 * Runs fingerprint enrolment and matching against a reader whose finger image is the raw file
 * named by the MXFP_FINGER environment variable. Three captures become three 256-byte feature
 * sets, which are merged into one model and saved twice for E004. The model is read back through
 * FingerInfo and matched against the same image, a brightened copy and a different image.
 * FingerPrintDll's error text is also checked for a known and an unknown code.
 */
using System;
using System.IO;
using Xunit;
using HkExchangeSystem;
using LANDERA.Devices;

namespace HkExchangeSystem.Tests
{
    /// <summary>
    /// 指纹：采集、建模板、保存、读回与比对，经指纹仪替身（MXFP_FINGER 指定手指图像）与数据库
    /// </summary>
    public class FingerPrintTests
    {
        public FingerPrintTests() { TestDb.Reset(); }

        // 152x200 的手指图像：每 119 字节一段，段的灰度随 step 变化，整体加亮 shift
        private static string Finger(string name, int step, int shift = 0)
        {
            byte[] img = new byte[30400];
            for (int i = 0; i < img.Length; i++) img[i] = (byte)Math.Min(255, i / 119 * step % 256 + shift);
            string path = Path.Combine(TestDb.Dir, name);
            File.WriteAllBytes(path, img);
            return path;
        }

        [Fact]
        public void EnrolSaveAndCheck()
        {
            // With MXFP_FINGER unset, IsConnect reports no device; once it names an image file,
            // the device counts as connected.
            Environment.SetEnvironmentVariable("MXFP_FINGER", null);
            Assert.False(FingerPrint.IsConnect());
            Environment.SetEnvironmentVariable("MXFP_FINGER", Finger("finger-a.raw", 3));
            Assert.True(FingerPrint.IsConnect());

            byte[] img = new byte[30400];
            byte[][] chara = { new byte[256], new byte[256], new byte[256] };
            foreach (byte[] c in chara)
            {
                Assert.Equal(0, FingerPrint.GetImage(img, 10000));
                Assert.True(FingerPrint.GetCharacter(img, c));
            }
            byte[] model = new byte[256];
            Assert.Equal(0, FingerPrint.GetModelFrom3Character(chara[0], chara[1], chara[2], model));
            // SaveModel returns the employee's stored template count, 1 after the first save and 2
            // after the second, and c_fpnum holds the same 2.
            Assert.Equal(1, FingerPrint.SaveModel(model, "E004"));
            Assert.Equal(2, FingerPrint.SaveModel(model, "E004"));
            Assert.Equal(2, DbObject.ExecScalar("select c_fpnum from t_fingerprint where c_sysempno = 'E004'"));

            FingerInfo fi = new FingerInfo("E004");
            Assert.Equal(2, fi.fingerPrintNum);
            // The 512 bytes are the two saved 256-byte models.
            Assert.Equal(512, fi.fingerPrintModels.Length);
            Assert.Equal(2, new Employee("E004").GetFingerPrint().fingerPrintNum);
            Assert.True(FingerPrint.CheckFingerPrint("E004", 5));
            Assert.True(FingerPrint.CheckFingerPrint(fi));
            Assert.False(FingerPrint.CheckFingerPrint("E003", 5));

            Environment.SetEnvironmentVariable("MXFP_FINGER", Finger("finger-a2.raw", 3, 6));
            // The brightened image matches at 3 but not at 9, so a higher second argument requires
            // a closer match.
            Assert.True(FingerPrint.CheckFingerPrint("E004", 3));
            Assert.False(FingerPrint.CheckFingerPrint("E004", 9));

            Environment.SetEnvironmentVariable("MXFP_FINGER", Finger("finger-b.raw", 11));
            // The image built with step 11 fails both through the employee number and through the
            // FingerInfo loaded earlier.
            Assert.False(FingerPrint.CheckFingerPrint("E004", 5));
            Assert.False(FingerPrint.CheckFingerPrint(fi));
            Environment.SetEnvironmentVariable("MXFP_FINGER", null);
        }

        [Fact]
        public void ErrorMessages()
        {
            // A known code maps to its message with the code in hex appended, and an unknown code
            // gives 未知错误 with the code.
            Assert.Equal("指纹不匹配。(0x8F83)", new FingerPrintDll().GetErrMsg(0x8F83));
            Assert.Equal("未知错误。(0x1234)", new FingerPrintDll().GetErrMsg(0x1234));
        }
    }
}
