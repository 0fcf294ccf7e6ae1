/*
 * Stand-in for the maker's jtool.dll, the Windows driver of its USB adapters, which
 * these machines lack: it simulates one JIO and one JI2C adapter so that jtool runs.
 * It exports only the functions that Program.cs calls, with the signatures of its
 * DllImport table; each returns 0 on success and non-zero where the adapter refuses.
 *
 * Each jtool command is a process of its own, so the adapters' state lives in a text
 * file, read when a device is scanned or opened and written back after each change:
 * $JTOOL_STUB_STATE, else jtool-stub.state in $TMPDIR (or /tmp). A missing file is the
 * factory state. One key=value a line; a number that is left out is 0:
 *   jio.hard, ji2c.hard                 hardware version
 *   jio.K, ji2c.K                       K: id, vcc, vio, speed, boot (1: in the bootloader),
 *                                       pwmfreq, adcsamp
 *   jio.N.F                             JIO channel N (0..31); F: mode (1 in, 2 out, 3 PWM,
 *                                       4 ADC, 5 capture), pp, level, pullup, pulldown,
 *                                       pulsefreq, pulsecnt (-1: continuous), pwmon, duty,
 *                                       diff, capstart (ms since 1970)
 *   i2c.AA.ptr                          address pointer of the I2C slave at 8-bit address AA
 *   i2c.AA.XXXX=hex bytes               its 64 KiB memory from XXXX; bytes not listed are FF
 * and what the outside world applies, for a person to set:
 *   in.N                                level applied to JIO channel N (0 or 1)
 *   adc.N                               ADC reading of JIO channel N (0..4095)
 *   cap.freq, cap.duty                  the signal on capture channel 1
 *   i2c.slaves=A0 A2                    8-bit addresses of the slaves that answer
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

enum { I2C, IO };
enum { ID, VCC, VIO, SPEED, BOOT, PWMFREQ, ADCSAMP, NSET };
enum { MODE, PP, LEVEL, PULLUP, PULLDOWN, PULSEFREQ, PULSECNT, PWMON, DUTY, DIFF, CAPSTART, NFIELD };
enum { NONE, IN, OUT, PWM, ADC, CAP };

static const char *setting[NSET] = { "id", "vcc", "vio", "speed", "boot", "pwmfreq", "adcsamp" };
static const char *field[NFIELD] = { "mode", "pp", "level", "pullup", "pulldown", "pulsefreq",
                                     "pulsecnt", "pwmon", "duty", "diff", "capstart" };

typedef struct
{
    const char *name, *sn, *key;
    int open;
} adapter;

static adapter dev[2] = { { "JI2C", "JI2C0001", "ji2c" }, { "JIO", "JIO00001", "jio" } };

static struct
{
    long set[2][NSET];
    char hard[2][32];
    long ch[32][NFIELD], in[32], adc[32], capfreq, capduty, ptr[128];
    char answers[128];
    unsigned char mem[128][65536];
} st;

static const char *path(void)
{
    static char p[4096];
    const char *e = getenv("JTOOL_STUB_STATE"), *t = getenv("TMPDIR");
    if (e && *e)
        return e;
    snprintf(p, sizeof p, "%s/jtool-stub.state", t && *t ? t : "/tmp");
    return p;
}

static void visit(void (*fn)(const char *key, long *val))
{
    char key[40];
    for (int d = 0; d < 2; d++)
        for (int i = 0; i < NSET; i++)
        {
            snprintf(key, sizeof key, "%s.%s", dev[d].key, setting[i]);
            fn(key, &st.set[d][i]);
        }
    for (int n = 0; n < 32; n++)
    {
        for (int f = 0; f < NFIELD; f++)
        {
            snprintf(key, sizeof key, "jio.%d.%s", n, field[f]);
            fn(key, &st.ch[n][f]);
        }
        snprintf(key, sizeof key, "in.%d", n);
        fn(key, &st.in[n]);
        snprintf(key, sizeof key, "adc.%d", n);
        fn(key, &st.adc[n]);
    }
    fn("cap.freq", &st.capfreq);
    fn("cap.duty", &st.capduty);
    for (int s = 0; s < 128; s++)
    {
        snprintf(key, sizeof key, "i2c.%02X.ptr", s << 1);
        fn(key, &st.ptr[s]);
    }
}

static const char *line_key;
static long line_val;
static FILE *out;

static void take(const char *key, long *val)
{
    if (!strcmp(key, line_key))
        *val = line_val;
}

static void put(const char *key, long *val)
{
    if (*val)
        fprintf(out, "%s=%ld\n", key, *val);
}

static void load(void)
{
    char line[256], *v, *t;
    unsigned a, off;
    FILE *f = fopen(path(), "r");
    memset(&st, 0, sizeof st);
    memset(st.mem, 0xFF, sizeof st.mem);
    strcpy(st.hard[I2C], "1.0");
    strcpy(st.hard[IO], "1.0");
    if (!f)
    {
        st.set[I2C][SPEED] = 2;
        st.answers[0xA0 >> 1] = 1;
        return;
    }
    while (fgets(line, sizeof line, f))
    {
        line[strcspn(line, "\r\n")] = 0;
        if (!(v = strchr(line, '=')))
            continue;
        *v++ = 0;
        if (!strcmp(line, "jio.hard") || !strcmp(line, "ji2c.hard"))
            snprintf(st.hard[line[2] == 'o' ? IO : I2C], sizeof st.hard[0], "%s", v);
        else if (!strcmp(line, "i2c.slaves"))
            for (t = strtok(v, " "); t; t = strtok(NULL, " "))
                st.answers[strtoul(t, NULL, 16) >> 1 & 127] = 1;
        else if (sscanf(line, "i2c.%2x.%4x", &a, &off) == 2)
            for (int i = 0; v[2 * i] && v[2 * i + 1] && off + i < 65536; i++)
                sscanf(v + 2 * i, "%2hhx", &st.mem[a >> 1 & 127][off + i]);
        else
        {
            line_key = line;
            line_val = strtol(v, NULL, 0);
            visit(take);
        }
    }
    fclose(f);
}

static int blank(const unsigned char *row)
{
    for (int i = 0; i < 32; i++)
        if (row[i] != 0xFF)
            return 0;
    return 1;
}

static int save(void)
{
    const char *sep = "";
    if (!(out = fopen(path(), "w")))
        return 1;
    fprintf(out, "jio.hard=%s\nji2c.hard=%s\n", st.hard[IO], st.hard[I2C]);
    visit(put);
    fputs("i2c.slaves=", out);
    for (int s = 0; s < 128; s++)
        if (st.answers[s])
        {
            fprintf(out, "%s%02X", sep, s << 1);
            sep = " ";
        }
    fputc('\n', out);
    for (int s = 0; s < 128; s++)
        for (int row = 0; st.answers[s] && row < 65536; row += 32)
            if (!blank(st.mem[s] + row))
            {
                fprintf(out, "i2c.%02X.%04X=", s << 1, row);
                for (int i = 0; i < 32; i++)
                    fprintf(out, "%02X", st.mem[s][row + i]);
                fputc('\n', out);
            }
    return fclose(out) != 0;
}

/* a call's result, the change saved when it succeeded */
static int done(int fail)
{
    return fail ? fail : save();
}

static long now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_REALTIME, &t);
    return t.tv_sec * 1000L + t.tv_nsec / 1000000;
}

static int ready(void *h, int type)
{
    return h == &dev[type] && dev[type].open && !st.set[type][BOOT];
}

static unsigned bit(unsigned n)
{
    return n < 32 ? 1u << n : 0;
}

#define EACH(mask) for (int n = 0; n < 32; n++) if ((mask) >> n & 1)

/* non-zero unless the JIO is ready, the mask names a channel, and each one named has the mode need (-1: any) */
static int refused(void *h, unsigned mask, int need)
{
    if (!ready(h, IO) || !mask)
        return 1;
    EACH(mask)
        if (need >= 0 && st.ch[n][MODE] != need)
            return 1;
    return 0;
}

static void setmode(int n, int mode)
{
    if (st.ch[n][MODE] != mode)
    {
        memset(st.ch[n], 0, sizeof st.ch[n]);
        st.ch[n][MODE] = mode;
    }
}

static int set(void *h, int type, int which, long val, long max)
{
    if (!ready(h, type) || val > max)
        return 1;
    st.set[type][which] = val;
    return save();
}

static int sethard(void *h, int type, const char *version)
{
    if (!ready(h, type) || !version || !*version)
        return 1;
    snprintf(st.hard[type], sizeof st.hard[type], "%s", version);
    return save();
}

static int reboot(void *h, int type)
{
    if (h != &dev[type] || !dev[type].open)
        return 1;
    if (type == IO)
        memset(st.ch, 0, sizeof st.ch);
    st.set[type][BOOT] = 0;
    return save();
}

const char *DevicesScan(int type, int *cnt)
{
    static char list[256];
    load();
    list[0] = 0;
    *cnt = 0;
    for (int d = 0; d < 2; d++)
        if (type == -1 || type == d)
            snprintf(list + strlen(list), sizeof list - strlen(list), "%s%s  SN:%s  ID:%ld  HW:%s%s",
                     (*cnt)++ ? "\n" : "", dev[d].name, dev[d].sn, st.set[d][ID], st.hard[d],
                     st.set[d][BOOT] ? "  boot" : "");
    return list;
}

void *DevOpen(int type, const char *sn, int id)
{
    load();
    if (type != I2C && type != IO)
        return NULL;
    if ((id != -1 && id != st.set[type][ID]) || (sn && strcmp(sn, dev[type].sn)))
        return NULL;
    dev[type].open = 1;
    return &dev[type];
}

int DevClose(void *h)
{
    for (int d = 0; d < 2; d++)
        if (h == &dev[d] && dev[d].open)
        {
            dev[d].open = 0;
            return 1;
        }
    return 0;
}

int IOSetIn_m(void *h, unsigned mask, unsigned pullups, unsigned pulldowns)
{
    if (refused(h, mask, -1))
        return 1;
    EACH(mask)
    {
        setmode(n, IN);
        st.ch[n][PULLUP] = pullups >> n & 1;
        st.ch[n][PULLDOWN] = pulldowns >> n & 1;
    }
    return save();
}

int IOSetIn(void *h, unsigned n, unsigned pullup, unsigned pulldown)
{
    return IOSetIn_m(h, bit(n), pullup ? bit(n) : 0, pulldown ? bit(n) : 0);
}

int IOSetOut_m(void *h, unsigned mask, unsigned pps)
{
    if (refused(h, mask, -1))
        return 1;
    EACH(mask)
    {
        setmode(n, OUT);
        st.ch[n][PP] = pps >> n & 1;
    }
    return save();
}

int IOSetOut(void *h, unsigned n, unsigned pp)
{
    return IOSetOut_m(h, bit(n), pp ? bit(n) : 0);
}

int IOSetOutWithVal_m(void *h, unsigned mask, unsigned pps, unsigned vals)
{
    if (refused(h, mask, -1))
        return 1;
    EACH(mask)
    {
        setmode(n, OUT);
        st.ch[n][PP] = pps >> n & 1;
        st.ch[n][LEVEL] = vals >> n & 1;
        st.ch[n][PULSEFREQ] = st.ch[n][PULSECNT] = 0;
    }
    return save();
}

int IOSetOutWithVal(void *h, unsigned n, unsigned pp, unsigned val)
{
    return IOSetOutWithVal_m(h, bit(n), pp ? bit(n) : 0, val ? bit(n) : 0);
}

int IOGetInVal_m(void *h, unsigned mask, unsigned *vals)
{
    if (refused(h, mask, IN))
        return 1;
    *vals = 0;
    EACH(mask)
        if (st.in[n])
            *vals |= 1u << n;
    return 0;
}

int IOGetInVal(void *h, unsigned n, unsigned *val)
{
    unsigned vals;
    int res = IOGetInVal_m(h, bit(n), &vals);
    if (!res)
        *val = vals >> n & 1;
    return res;
}

/* pulses on the output channels of mask at freqs, cnts of them (NULL: continuous) */
static int pulse(void *h, unsigned mask, const unsigned *cnts, const unsigned *freqs)
{
    if (refused(h, mask, OUT))
        return 1;
    EACH(mask)
        if (!freqs[n])
            return 1;
    EACH(mask)
    {
        st.ch[n][PULSEFREQ] = freqs[n];
        st.ch[n][PULSECNT] = cnts ? (long)cnts[n] : -1;
    }
    return save();
}

int IOPulseOn_m(void *h, unsigned mask, const unsigned *freqs)
{
    return pulse(h, mask, NULL, freqs);
}

int IOPulseOn(void *h, unsigned n, unsigned freq)
{
    unsigned freqs[32];
    freqs[n & 31] = freq;
    return pulse(h, bit(n), NULL, freqs);
}

int IOPulseCnt_m(void *h, unsigned mask, const unsigned *cnts, const unsigned *freqs)
{
    return pulse(h, mask, cnts, freqs);
}

int IOPulseCnt(void *h, unsigned n, unsigned cnt, unsigned freq)
{
    unsigned cnts[32], freqs[32];
    cnts[n & 31] = cnt;
    freqs[n & 31] = freq;
    return pulse(h, bit(n), cnts, freqs);
}

int IOPulseOff_m(void *h, unsigned mask)
{
    if (refused(h, mask, OUT))
        return 1;
    EACH(mask)
        st.ch[n][PULSEFREQ] = st.ch[n][PULSECNT] = 0;
    return save();
}

int IOPulseOff(void *h, unsigned n)
{
    return IOPulseOff_m(h, bit(n));
}

int PWMSetFreq(void *h, unsigned freq)
{
    return freq ? set(h, IO, PWMFREQ, freq, freq) : 1;
}

int PWMSetOut_m(void *h, unsigned mask)
{
    if (refused(h, mask, -1))
        return 1;
    EACH(mask)
        setmode(n, PWM);
    return save();
}

int PWMSetOut(void *h, unsigned n)
{
    return PWMSetOut_m(h, bit(n));
}

static int pwmon(void *h, unsigned mask, int on)
{
    if (refused(h, mask, PWM))
        return 1;
    EACH(mask)
        st.ch[n][PWMON] = on;
    return save();
}

int PWMSetOn_m(void *h, unsigned mask)
{
    return pwmon(h, mask, 1);
}

int PWMSetOn(void *h, unsigned n)
{
    return pwmon(h, bit(n), 1);
}

int PWMSetOff_m(void *h, unsigned mask)
{
    return pwmon(h, mask, 0);
}

int PWMSetOff(void *h, unsigned n)
{
    return pwmon(h, bit(n), 0);
}

int PWMSetDuty_m(void *h, unsigned mask, const unsigned short *dutys)
{
    if (refused(h, mask, PWM))
        return 1;
    EACH(mask)
        st.ch[n][DUTY] = dutys[n];
    return save();
}

int PWMSetDuty(void *h, unsigned n, unsigned short duty)
{
    unsigned short dutys[32];
    dutys[n & 31] = duty;
    return PWMSetDuty_m(h, bit(n), dutys);
}

int CapSetIn(void *h, unsigned n)
{
    if (refused(h, bit(n) & 2, -1))
        return 1;
    setmode(1, CAP);
    st.ch[1][CAPSTART] = now();
    return save();
}

int CapClearCnt(void *h, unsigned n)
{
    if (refused(h, bit(n) & 2, CAP))
        return 1;
    st.ch[1][CAPSTART] = now();
    return save();
}

int CapGetVal(void *h, unsigned n, unsigned *freq, unsigned short *duty, unsigned *pulsecnt)
{
    if (refused(h, bit(n) & 2, CAP))
        return 1;
    *freq = st.capfreq;
    *duty = st.capduty;
    *pulsecnt = st.capfreq * (now() - st.ch[1][CAPSTART]) / 1000;
    return 0;
}

int ADCSetIn_m(void *h, unsigned mask, unsigned isdiffs)
{
    if (refused(h, mask, -1))
        return 1;
    EACH(mask)
    {
        setmode(n, ADC);
        st.ch[n][DIFF] = isdiffs >> n & 1;
    }
    return save();
}

int ADCSetIn(void *h, unsigned n, unsigned isdiff)
{
    return ADCSetIn_m(h, bit(n), isdiff ? bit(n) : 0);
}

int ADCSetSamp(void *h, unsigned samp)
{
    return samp ? set(h, IO, ADCSAMP, samp, samp) : 1;
}

int ADCGetVal_m(void *h, unsigned mask, unsigned short *advals)
{
    if (refused(h, mask, ADC))
        return 1;
    EACH(mask)
        advals[n] = st.adc[n];
    return 0;
}

int ADCGetVal(void *h, unsigned n, unsigned short *adval)
{
    unsigned short advals[32];
    int res = ADCGetVal_m(h, bit(n), advals);
    if (!res)
        *adval = advals[n];
    return res;
}

int JIOReboot(void *h)
{
    return reboot(h, IO);
}

int JIOSetVcc(void *h, unsigned char val)
{
    return set(h, IO, VCC, val, 2);
}

int JIOSetVio(void *h, unsigned char val)
{
    return set(h, IO, VIO, val, 1);
}

int JIOSetHardVersion(void *h, const char *version)
{
    return sethard(h, IO, version);
}

int JIOSetID(void *h, unsigned short val)
{
    return set(h, IO, ID, val, 65535);
}

int JIOIntoBoot(void *h)
{
    return set(h, IO, BOOT, 1, 1);
}

/* one I2C transfer with the slave at 8-bit address addr: reg_type bytes of register address set its pointer, then len bytes */
static int transfer(void *h, unsigned char addr, int reg_type, unsigned reg, unsigned len, unsigned char *data, int write)
{
    int s = addr >> 1;
    if (!ready(h, I2C) || !st.answers[s] || reg_type < 0 || reg_type > 4)
        return 1;
    if (reg_type)
        st.ptr[s] = reg & (reg_type == 1 ? 0xFF : 0xFFFF);
    for (unsigned i = 0; i < len; i++, st.ptr[s] = (st.ptr[s] + 1) & 0xFFFF)
    {
        if (write)
            st.mem[s][st.ptr[s]] = data[i];
        else
            data[i] = st.mem[s][st.ptr[s]];
    }
    return 0;
}

int I2CScan(void *h, unsigned char *cnt, unsigned char *result)
{
    if (!ready(h, I2C))
        return 1;
    *cnt = 0;
    for (int s = 0; s < 128; s++)
        if (st.answers[s])
            result[(*cnt)++] = s << 1;
    return 0;
}

int I2CWrite(void *h, unsigned char slave_addr, int reg_type, unsigned reg_addr, unsigned short len, unsigned char *data)
{
    return done(transfer(h, slave_addr, reg_type, reg_addr, len, data, 1));
}

int I2CReadWithDelay(void *h, unsigned char slave_addr, int reg_type, unsigned reg_addr, unsigned short len,
                     unsigned char *buf, unsigned char sr_delay, unsigned char raddr_delay)
{
    usleep((sr_delay + raddr_delay) * 1000);
    return done(transfer(h, slave_addr, reg_type, reg_addr, len, buf, 0));
}

int EEWrite(void *h, unsigned char base_slave_addr, int reg_type, unsigned short page_size, unsigned reg_addr,
            unsigned len, unsigned char *data)
{
    if ((reg_type != 1 && reg_type != 2) || !page_size)
        return 1;
    for (unsigned off = 0, part; off < len; off += part)
    {
        part = page_size - (reg_addr + off) % page_size;
        if (part > len - off)
            part = len - off;
        if (transfer(h, base_slave_addr, reg_type, reg_addr + off, part, data + off, 1))
            return 1;
    }
    return save();
}

int EERead(void *h, unsigned char base_slave_addr, int reg_type, unsigned reg_addr, unsigned len, unsigned char *buf)
{
    if (reg_type != 1 && reg_type != 2)
        return 1;
    return done(transfer(h, base_slave_addr, reg_type, reg_addr, len, buf, 0));
}

int JI2CReboot(void *h)
{
    return reboot(h, I2C);
}

int JI2CSetVcc(void *h, unsigned char val)
{
    return set(h, I2C, VCC, val, 2);
}

int JI2CSetVio(void *h, unsigned char val)
{
    return set(h, I2C, VIO, val, 1);
}

int JI2CSetSpeed(void *h, unsigned char val)
{
    return set(h, I2C, SPEED, val, 4);
}

int JI2CSetHardVersion(void *h, const char *version)
{
    return sethard(h, I2C, version);
}

int JI2CSetID(void *h, unsigned short val)
{
    return set(h, I2C, ID, val, 65535);
}

int JI2CIntoBoot(void *h)
{
    return set(h, I2C, BOOT, 1, 1);
}
