/*
 * 替身：指纹算法库 mxFpDll.dll，只含 FingerPrint 调用的 mxGetTz256、mxGetMB256、mxFingerMatch256。
 * 特征：把 30400 字节的图像分成 256 段，每段的平均灰度为一个特征字节；
 * 模板：各特征（可为空）逐字节取平均；比对：模板与特征的平均灰度差不超过安全等级给出的容差。
 */
#include <stdlib.h>

#define IMAGE_SIZE 30400
#define TZ_SIZE 256

int mxGetTz256(const unsigned char *input, unsigned char *tzBuf)
{
    int i, j, seg = IMAGE_SIZE / TZ_SIZE, any = 0;
    for (i = 0; i < TZ_SIZE; i++) {
        long sum = 0;
        for (j = 0; j < seg; j++)
            sum += input[i * seg + j];
        tzBuf[i] = (unsigned char)(sum / seg);
        any |= tzBuf[i];
    }
    return any ? 0 : -1;  /* 全黑图像：没有指纹 */
}

int mxGetMB256(const unsigned char *tz1, const unsigned char *tz2, const unsigned char *tz3, unsigned char *mbBuf)
{
    const unsigned char *tz[3] = { tz1, tz2, tz3 };
    int i, k;
    if (tz1 == NULL)
        return -1;
    for (i = 0; i < TZ_SIZE; i++) {
        int sum = 0, n = 0;
        for (k = 0; k < 3; k++)
            if (tz[k] != NULL) { sum += tz[k][i]; n++; }
        mbBuf[i] = (unsigned char)(sum / n);
    }
    return 0;
}

/* 安全等级 1-9：等级越高容差越小（等级 1 容差 18，等级 9 容差 2） */
int mxFingerMatch256(const unsigned char *mb, const unsigned char *tz, int level)
{
    long diff = 0;
    int i;
    if (level < 1) level = 1;
    if (level > 9) level = 9;
    for (i = 0; i < TZ_SIZE; i++)
        diff += abs(mb[i] - tz[i]);
    return diff <= (long)(20 - 2 * level) * TZ_SIZE ? 0 : -1;
}
