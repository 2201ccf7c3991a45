/*
 * 替身：指纹仪 USB 驱动 mxUsbDriver.dll，只含 FingerPrint 调用的 IsMxUsbDevice 与 mxUsbGetImage。
 * 按在指纹仪上的手指是环境变量 MXFP_FINGER 指定的图像文件；未设置即没有连接指纹仪。
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define IMAGE_SIZE 30400  /* 152 x 200 灰度图像 */

int IsMxUsbDevice(void)
{
    const char *f = getenv("MXFP_FINGER");
    return (f != NULL && f[0] != '\0') ? 0 : -1;
}

/* 读取手指图像；没有指纹仪返回 -1，图像文件打不开（没有手指按下）返回 -2 */
int mxUsbGetImage(unsigned char *imageBuf, int nTimeOut)
{
    const char *f = getenv("MXFP_FINGER");
    FILE *fp;
    size_t n;
    (void)nTimeOut;
    if (IsMxUsbDevice() != 0)
        return -1;
    if ((fp = fopen(f, "rb")) == NULL)
        return -2;
    memset(imageBuf, 0, IMAGE_SIZE);
    n = fread(imageBuf, 1, IMAGE_SIZE, fp);
    fclose(fp);
    return n > 0 ? 0 : -2;
}
