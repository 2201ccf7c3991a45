/*
 * 替身：手持机。打开一个伪终端，在标准输出打印其路径，按 HandSet.cs 的协议应答：
 * 收到 0xAA 回 0x06，主机回 0x06 后发来一帧 [长度][命令][数据][异或校验]，校验正确回 00 00，错误回 00 01。
 * 收到的每条命令解码后写入日志文件（第一个参数），名称按 GB2312 读入、以 UTF-8 写出。第二个参数为 mute 时手持机不应答（未准备好）。
 * 用法：handset 日志文件 [mute]
 */
#define _XOPEN_SOURCE 600
#define _DEFAULT_SOURCE
#include <fcntl.h>
#include <iconv.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

static int master;
static FILE *logf;
static int nodeNoLen = 2;  /* 节点号的 BCD 字节数，由命令 0x83 设置 */

/* 读一个字节；timeout 毫秒内没有数据返回 -1（timeout < 0 一直等待） */
static int get(int timeout)
{
    struct pollfd p = { master, POLLIN, 0 };
    unsigned char c;
    if (poll(&p, 1, timeout) <= 0 || read(master, &c, 1) != 1)
        return -1;
    return c;
}

static void put(const unsigned char *b, int n)
{
    if (write(master, b, n) != n)
        perror("write");
}

/* BCD 码转数字串 */
static const char *bcd(const unsigned char *b, int n)
{
    static char s[2][64];
    static int k;
    char *r = s[k ^= 1];
    int i;
    for (i = 0; i < n && i < 31; i++)
        sprintf(r + 2 * i, "%X%X", b[i] >> 4, b[i] & 0x0F);
    r[2 * i] = '\0';
    return r;
}

/* GB2312 名称转 UTF-8 */
static const char *gb(const unsigned char *b, size_t n)
{
    static char r[128];
    char *in = (char *)b, *out = r;
    size_t left = sizeof r - 1;
    iconv_t cd = iconv_open("UTF-8", "GB2312");
    iconv(cd, &in, &n, &out, &left);
    iconv_close(cd);
    *out = '\0';
    return r;
}

static void decode(int cmd, const unsigned char *d, int len)
{
    fprintf(logf, "命令 0x%02X 长度 %d: ", cmd, len);
    switch (cmd) {
    case 0x06: fprintf(logf, "连接"); break;
    case 0x83: nodeNoLen = d[0]; fprintf(logf, "节点号长度 %d", d[0]); break;
    case 0x84: fprintf(logf, "操作员号长度 %d", d[0]); break;
    case 0x85: fprintf(logf, "物品编号长度 %d", d[0]); break;
    case 0x86: fprintf(logf, "节点号 %d", d[0]); break;
    case 0x87: fprintf(logf, "操作类型名称 %s", gb(d, len)); break;
    case 0x88: fprintf(logf, "清除操作列表"); break;
    case 0x89:
        fprintf(logf, "物品 %d/%d 编号 %s 编号长度 %s", d[1] + 1, d[0], bcd(d + 2, 3), bcd(d + 5, 1));
        fprintf(logf, " 最大数量 %s 下一项 %s 名称 %s", bcd(d + 6, 2), bcd(d + 8, 1), gb(d + 10, d[9] > 10 ? 10 : d[9]));
        break;
    case 0x90: fprintf(logf, "清除预处理流水"); break;
    case 0x91:
        fprintf(logf, "节点信息 节点号 %s 名称 %s", bcd(d, nodeNoLen), gb(d + nodeNoLen, strnlen((const char *)d + nodeNoLen, len - nodeNoLen)));
        break;
    case 0x92: fprintf(logf, "POS编号 %s", bcd(d, len)); break;
    case 0x93: fprintf(logf, "时间 %.*s", len, d); break;
    case 0x94: fprintf(logf, "清除全部采集记录"); break;
    case 0x96:
        fprintf(logf, "兑换币 %d/%d 编号 %s 名称 %s", d[1] + 1, d[0], bcd(d + 2, 1), gb(d + 4, d[3] > 16 ? 16 : d[3]));
        break;
    default: fprintf(logf, "未知命令"); break;
    }
    fprintf(logf, "\n");
}

int main(int argc, char **argv)
{
    struct termios t;
    unsigned char d[256], ok[2] = { 0x00, 0x00 }, bad[2] = { 0x00, 0x01 }, ack = 0x06;
    int mute = argc > 2 && strcmp(argv[2], "mute") == 0;
    int c, len, cmd, i, x;

    if (argc < 2 || (logf = fopen(argv[1], "a")) == NULL) {
        fprintf(stderr, "用法：handset 日志文件 [mute]\n");
        return 2;
    }
    setvbuf(logf, NULL, _IOLBF, 0);
    master = posix_openpt(O_RDWR | O_NOCTTY);
    if (master < 0 || grantpt(master) < 0 || unlockpt(master) < 0) {
        perror("posix_openpt");
        return 1;
    }
    tcgetattr(master, &t);
    cfmakeraw(&t);
    tcsetattr(master, TCSANOW, &t);
    /* 自己也打开从端：主机关闭端口后主端不会读到 EIO */
    if (open(ptsname(master), O_RDWR | O_NOCTTY) < 0) {
        perror("open");
        return 1;
    }
    printf("%s\n", ptsname(master));
    fflush(stdout);

    for (;;) {
        if ((c = get(-1)) != 0xAA || mute)
            continue;
        put(&ack, 1);
        if (get(1000) != 0x06 || (len = get(500)) < 0 || (cmd = get(500)) < 0)
            continue;
        for (i = 0, x = 0; i < len && (c = get(500)) >= 0; i++)
            x ^= d[i] = (unsigned char)c;
        if (i < len || (c = get(500)) < 0)
            continue;
        if (c != x) {
            fprintf(logf, "命令 0x%02X 长度 %d: 校验错误\n", cmd, len);
            put(bad, 2);
            continue;
        }
        decode(cmd, d, len);
        put(ok, 2);
    }
}
