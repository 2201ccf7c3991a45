/*
 * 替身：IC 读卡器驱动 HkDevice.dll（双卡座读卡器），只含项目调用的 IcrConnect、VerifyPIN、GetErrMsg、IcrAPDU。
 * 卡座中的卡与其密码来自环境变量：HKDEVICE_UPSEAT（上卡座）、HKDEVICE_ASSTSEAT（副卡座），
 * 格式为 "卡号:密码"；未设置的卡座中没有卡。
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#if defined(__i386__)
#define API __attribute__((stdcall))
#else
#define API
#endif

#define ERR_OK         0x9000
#define ERR_PIN        0x63C0  /* 密码错误 */
#define ERR_INS        0x6D00  /* 指令不支持 */
#define ERR_NOCARD     0x8001  /* 卡座无卡 */
#define ERR_NOTCONNECT 0x8002  /* 读卡器未连接 */

static int connected;

/* 取卡座中的卡：返回卡号与密码，卡座无卡返回 0 */
static int seat_card(int upSeat, char *cardNo, char *pin)
{
    const char *v = getenv(upSeat ? "HKDEVICE_UPSEAT" : "HKDEVICE_ASSTSEAT");
    const char *colon;
    if (v == NULL || (colon = strchr(v, ':')) == NULL || colon == v)
        return 0;
    snprintf(cardNo, 64, "%.*s", (int)(colon - v), v);
    snprintf(pin, 64, "%s", colon + 1);
    return 1;
}

API int IcrConnect(const char *szPort, int nBaud)
{
    connected = szPort != NULL && szPort[0] != '\0' && nBaud > 0;
    return connected;
}

static unsigned short check_pin(int upSeat, const char *pPin, size_t len)
{
    char cardNo[64], pin[64];
    if (!connected)
        return ERR_NOTCONNECT;
    if (!seat_card(upSeat, cardNo, pin))
        return ERR_NOCARD;
    return (strlen(pin) == len && memcmp(pin, pPin, len) == 0) ? ERR_OK : ERR_PIN;
}

API unsigned short VerifyPIN(int bUpSeat, const char *pPIN)
{
    return check_pin(bUpSeat, pPIN ? pPIN : "", pPIN ? strlen(pPIN) : 0);
}

/* APDU：VERIFY（INS 0x20）校验密码，GET DATA（INS 0xCA）返回卡号；返回状态字 */
API unsigned short IcrAPDU(int bUpSeat, const unsigned char *pSend, unsigned char nSends,
                           unsigned char *pRecv, unsigned char *nRecvs)
{
    char cardNo[64], pin[64];
    *nRecvs = 0;
    if (!connected)
        return ERR_NOTCONNECT;
    if (!seat_card(bUpSeat, cardNo, pin))
        return ERR_NOCARD;
    if (nSends >= 4 && pSend[1] == 0x20)
        return check_pin(bUpSeat, (const char *)pSend + 5, nSends > 5 ? nSends - 5 : 0);
    if (nSends >= 4 && pSend[1] == 0xCA) {
        *nRecvs = (unsigned char)strlen(cardNo);
        memcpy(pRecv, cardNo, *nRecvs);
        return ERR_OK;
    }
    return ERR_INS;
}

API void GetErrMsg(unsigned short wdErrCode, char *pszMsg)
{
    const char *msg;
    switch (wdErrCode) {
    case ERR_OK:         msg = "操作成功"; break;
    case ERR_PIN:        msg = "卡密码错误"; break;
    case ERR_INS:        msg = "卡片不支持该指令"; break;
    case ERR_NOCARD:     msg = "卡座中没有卡"; break;
    case ERR_NOTCONNECT: msg = "读卡器未连接"; break;
    default:             msg = "未知错误"; break;
    }
    sprintf(pszMsg, "%s(0x%04X)", msg, wdErrCode);
}
