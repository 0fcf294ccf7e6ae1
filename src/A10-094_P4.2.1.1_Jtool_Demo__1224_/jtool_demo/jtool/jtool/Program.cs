/*
 * Parses one command-line verb into an options object and drives the native jtool library to act
 * on an IO adapter or an I2C adapter. Main saves the console colour, collects every [Verb] class
 * by reflection and passes the parsed object to Run, which switches on its type. Each case
 * converts its string arguments with the Str2* helpers and opens a handle with DevOpen. It then
 * makes one or more native calls whose int results are OR-combined, reports failures in red and
 * closes the handle. With -b, EEPROM transfers go through EEWriteBlock and EEReadBlock, which
 * split them at the 64 KiB boundary. Run ends the process with exit code 1 if any step failed and
 * 0 otherwise.
 */
using CommandLine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.IO.Ports;

namespace jtool
{
    /// <summary>
    /// Holds the native bindings, the parsing helpers, one nested options class per verb and the
    /// dispatcher. Everything is static, and the only mutable field shared between methods is the
    /// saved console colour.
    /// </summary>
    class Program
    {
        // 设备类型
        public enum DevType
        {
            /// <summary>
            /// dev_all (-1) is only passed to DevicesScan, to list devices of every kind. The later
            /// members take the implicit values dev_i2c 0, dev_io 1, dev_spi 2 and dev_can 3. The
            /// enum crosses the native boundary as its int value, so these numbers have to match
            /// what the library expects.
            /// </summary>
            dev_all = -1,
            dev_i2c = 0,
            dev_io,
            dev_spi,
            dev_can,
        }

        #region DLL
        /// <summary>
        /// Every import uses the Cdecl convention. With no CharSet given, string arguments are
        /// marshaled as ANSI. DevicesScan returns a pointer to text and writes the number of
        /// devices found into ResultCnt; Run reads that text with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DevicesScan(DevType DevType, out int ResultCnt);
        /// <summary>
        /// DevOpen yields the handle that every other call takes, and Run treats a zero pointer as
        /// a failed open. Run always passes null for Sn and selects the device with the -i id
        /// instead.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DevOpen(DevType DevType, string Sn, int Id);
        /// <summary>
        /// The bool return marshals by default as a 4-byte Win32 BOOL; Run does not look at it.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DevClose(IntPtr DevHandle);

        /// <summary>
        /// The IO entry points come in pairs. The plain form takes one channel number in ionum,
        /// while the _m form takes a 32-bit iomask whose set bits select channels. Run picks
        /// between them with the -m flag and treats a return of 0 as success.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOSetNone(IntPtr DevHandle, uint ionum);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOSetNone_m(IntPtr DevHandle, uint iomask);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOSetIn(IntPtr DevHandle, uint ionum, uint pullup, uint pulldown);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOSetIn_m(IntPtr DevHandle, uint iomask, uint pullups, uint pulldowns);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOSetOut(IntPtr DevHandle, uint ionum, uint pp);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOSetOut_m(IntPtr DevHandle, uint iomask, uint pps);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOSetVal(IntPtr DevHandle, uint ionum, uint val);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOSetVal_m(IntPtr DevHandle, uint iomask, uint vals);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOSetOutWithVal(IntPtr DevHandle, uint ionum, uint pp, uint val);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOSetOutWithVal_m(IntPtr DevHandle, uint iomask, uint pps, uint vals);
        /// <summary>
        /// The _m pulse calls take an array of per-channel values instead of a single value. Run
        /// always sizes these arrays to 32, one entry per bit of the mask, and fills every entry
        /// with the same number.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOPulseOn(IntPtr DevHandle, uint ionum, uint freq);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOPulseOn_m(IntPtr DevHandle, uint iomask, uint[] freqs);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOPulseOff(IntPtr DevHandle, uint ionum);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOPulseOff_m(IntPtr DevHandle, uint iomask);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOPulseCnt(IntPtr DevHandle, uint ionum, uint cnt, uint freq);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOPulseCnt_m(IntPtr DevHandle, uint iomask, uint[] cnts, uint[] freqs);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOPulseFreq(IntPtr DevHandle, uint ionum, uint freq);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOPulseFreq_m(IntPtr DevHandle, uint iomask, uint[] freqs);

        /// <summary>
        /// PWMSetFreq takes no channel at all, so one frequency applies to the whole device. The
        /// other PWM calls follow the same plain/_m pairing as the IO calls.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PWMSetFreq(IntPtr DevHandle, uint freq);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PWMSetOut(IntPtr DevHandle, uint ionum);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PWMSetOut_m(IntPtr DevHandle, uint iomask);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PWMSetOn(IntPtr DevHandle, uint ionum);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PWMSetOn_m(IntPtr DevHandle, uint iomask);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PWMSetOff(IntPtr DevHandle, uint ionum);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PWMSetOff_m(IntPtr DevHandle, uint iomask);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PWMSetDuty(IntPtr DevHandle, uint ionum, ushort duty);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PWMSetDuty_m(IntPtr DevHandle, uint iomask, ushort[] dutys);

        /// <summary>
        /// The capture calls exist only in a single-channel form, with no mask variant, so the cap
        /// verbs take a plain channel number.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CapSetIn(IntPtr DevHandle, uint ionum);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CapClearCnt(IntPtr DevHandle, uint ionum);

        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADCSetIn(IntPtr DevHandle, uint ionum, uint isdiff);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADCSetIn_m(IntPtr DevHandle, uint iomask, uint isdiffs);
        /// <summary>
        /// ADCSetSamp takes a single rate for the device and no channel.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADCSetSamp(IntPtr DevHandle, uint samp);

        /// <summary>
        /// Readers hand data back through out parameters or caller-allocated arrays. IOGetInVal_m
        /// returns one uint for the whole mask, which Run prints as eight hex digits.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOGetInVal(IntPtr DevHandle, uint ionum, out uint val);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOGetInVal_m(IntPtr DevHandle, uint iomask, out uint vals);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOGetPulseRemain(IntPtr DevHandle, uint ionum, out uint remaincnt);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IOGetPulseRemain_m(IntPtr DevHandle, uint iomask, [MarshalAs(UnmanagedType.LPArray)] uint[] remaincnts);

        /// <summary>
        /// All three capture measurements come back from one call through out parameters. Run
        /// prints them only when the call returns 0.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CapGetVal(IntPtr DevHandle, uint ionum, out uint freq, out ushort duty, out uint pulsecnt);

        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADCGetVal(IntPtr DevHandle, uint ionum, out ushort adval);
        /// <summary>
        /// advals is passed as a pointer into the managed array, so the caller must allocate it
        /// before the call and make it large enough. Run allocates 32 entries.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADCGetVal_m(IntPtr DevHandle, uint iomask, [MarshalAs(UnmanagedType.LPArray)] ushort[] advals);

        /// <summary>
        /// The JIO* calls configure the IO adapter itself and are called with a dev_io handle. The
        /// byte arguments are option indices as listed in the verb help text; they are not raw
        /// voltages.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JIOReboot(IntPtr DevHandle);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JIOSetVcc(IntPtr DevHandle, byte val);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JIOSetVio(IntPtr DevHandle, byte val);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JIOSetHardVersion(IntPtr DevHandle, string version);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JIOSetID(IntPtr DevHandle, ushort val);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JIOIntoBoot(IntPtr DevHandle);

        /// <summary>
        /// I2CScan sets cnt and fills result with the addresses it found. Run supplies a 128-byte
        /// buffer and prints only the first cnt bytes.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int I2CScan(IntPtr DevHandle, out byte cnt, byte[] result);
        /// <summary>
        /// reg_type tells the library how many address bytes reg_addr carries, as computed by
        /// Str2Reg: 0 for none, or 1 to 4 from the hex digit count. Run always hands slave_addr
        /// over in 8-bit form, shifting 7-bit input left first.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int I2CWrite(IntPtr DevHandle, byte slave_addr, int reg_type, uint reg_addr, ushort len, byte[] data);
        /// <summary>
        /// sr_delay and raddr_delay are bytes here. Run checks both int options against 0..100
        /// before narrowing them.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int I2CReadWithDelay(IntPtr DevHandle, byte slave_addr, int reg_type, uint reg_addr, ushort len, byte[] buf,byte sr_delay,byte raddr_delay);
        /// <summary>
        /// page_size comes from the required -p option and len is a uint. Run reaches EEWrite and
        /// EERead only through EEWriteBlock and EEReadBlock.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int EEWrite(IntPtr DevHandle, byte base_slave_addr, int reg_type,  ushort page_size, uint reg_addr, uint len, byte[] data);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int EERead(IntPtr DevHandle, byte base_slave_addr, int reg_type, uint reg_addr, uint len, byte[] buf);

        /// <summary>
        /// The JI2C* counterparts act on a dev_i2c handle. The byte taken by JI2CSetSpeed is, like
        /// the voltage setters' bytes, an option index from the verb help text.
        /// </summary>
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JI2CReboot(IntPtr DevHandle);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JI2CSetVcc(IntPtr DevHandle, byte val);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JI2CSetVio(IntPtr DevHandle, byte val);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JI2CSetSpeed(IntPtr DevHandle, byte val);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JI2CSetHardVersion(IntPtr DevHandle, string version);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JI2CSetID(IntPtr DevHandle, ushort val);
        [DllImport("jtool.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JI2CIntoBoot(IntPtr DevHandle);
        #endregion

        #region 辅助函数
        /// <summary>
        /// Captured once at the start of Main, before Run, and restored after every coloured write.
        /// If a helper ran before Main set it, it would still hold default(ConsoleColor), which is
        /// Black.
        /// </summary>
        static ConsoleColor originalColor;
        /// <summary>
        /// Writes str in the given colour and then puts originalColor back, so later plain Console
        /// writes are not tinted.
        /// </summary>
        static void ConsoleWrite(string str, ConsoleColor color)
        {
            Console.ForegroundColor = color;
            Console.Write(str);
            Console.ForegroundColor = originalColor;
        }
        /// <summary>
        /// Line form of the same colour-and-restore pattern. Run pairs a plain Console.Write of the
        /// message with this call for the coloured [Fail] or count tag, which keeps the message
        /// itself in the default colour.
        /// </summary>
        static void ConsoleWriteLine(string str, ConsoleColor color)
        {
            Console.ForegroundColor = color;
            Console.WriteLine(str);
            Console.ForegroundColor = originalColor;
        }
        /// <summary>
        /// Parses channel numbers, masks and values. Text is read as decimal unless it contains
        /// "0x" anywhere; then every "0x" is removed and the rest is read as hex. For example, "12"
        /// and "0x0C" both give 12, while "1A" without a prefix is read as decimal and fails. Null
        /// returns false at once. Any exception from Convert, such as bad digits or "4294967296"
        /// overflowing, is caught and reported as false with val 0.
        /// </summary>
        static bool Str2Uint32(string str, out uint val)
        {
            if (str == null)
            {
                val = 0;
                return false;
            }
            uint number;
            int fromBase = 10;
            if (str.Contains("0x"))
            {
                fromBase = 16;
            }
            try
            {
                number = Convert.ToUInt32(str.Replace("0x", ""), fromBase);
            }
            catch
            {
                val = 0;
                return false;
            }
            val = number;
            return true;
        }

        /// <summary>
        /// Unlike Str2Uint32, this always reads hex, whether or not a "0x" prefix is present. For
        /// example, "10" gives 16, "0x50" gives 80 and "A0" gives 160. Anything above FF overflows,
        /// and any conversion exception returns false with val 0. It is used for slave addresses
        /// and for every I2C and EEPROM data byte.
        /// </summary>
        static bool Str2byte(string str, out byte val)
        {
            if (str == null)
            {
                val = 0;
                return false;
            }
            byte number;
            int fromBase = 16;
            try
            {
                number = Convert.ToByte(str.Replace("0x", ""), fromBase);
            }
            catch
            {
                val = 0;
                return false;
            }
            val = number;
            return true;
        }
        /// <summary>
        /// Turns a register-address argument into a width code and a value. "none" in any letter
        /// case means no register: type 0, address 0 and success. Otherwise the width is derived
        /// from how many hex digits remain after removing "0x", at two digits per byte, and the
        /// value is then parsed as hex.
        /// </summary>
        static bool Str2Reg(string str, out int regtype,out uint regaddr)
        {
            if (str==null)
            {
                regtype = 0;
                regaddr = 0;
                return false;
            }
            else
            {
                if(str.ToLower()== "none")
                {
                    regtype = 0;
                    regaddr = 0;
                    return true;
                }
                uint number;
                int fromBase = 16;
                // The width follows the digits typed, not the numeric value. "0x10" gives type 1
                // with address 0x10, while "0x0010" has four digits and gives type 2 with the same
                // address. Typing leading zeros is therefore how a caller asks for a wider
                // address.
                string substr = str.Replace("0x", "");
                if (substr.Length==0)
                {
                    regtype = 0;
                }
                else if(substr.Length==1 || substr.Length==2)
                {
                    regtype = 1;
                }
                else if (substr.Length == 3 || substr.Length==4)
                {
                    regtype = 2;
                }
                else if (substr.Length == 5 || substr.Length == 6)
                {
                    regtype = 3;
                }
                else if (substr.Length == 7 || substr.Length == 8)
                {
                    regtype = 4;
                }
                else
                {
                    regtype = 0;
                }
                // On a parse failure both outputs are reset, so a caller never sees a width taken
                // from the length check paired with an unset address.
                try
                {
                    number = Convert.ToUInt32(substr, fromBase);
                }
                catch
                {
                    regaddr = 0;
                    regtype = 0;
                    return false;
                }
                regaddr = number;
                return true;
            }

        }
        // Block在高位（24AA(LC/FC)1025）：Block位是8位从机地址的0x08，跨64K的部分读写下一Block
        static int EEWriteBlock(IntPtr DevHandle, byte slave_addr, int reg_type, ushort page_size, uint reg_addr, byte[] data, bool blockhigh)
        {
            // With blockhigh set, the first transfer stops at the 64 KiB boundary: len = min(data
            // length, 0x10000 − reg_addr). For example, reg_addr 0xFFF0 with 32 bytes gives len
            // 16, so 16 bytes go to 0xFFF0..0xFFFF and the other 16 to address 0 of the next
            // block. Without blockhigh, len is the whole array and nothing is split.
            uint len = blockhigh ? Math.Min((uint)data.Length, 0x10000 - reg_addr) : (uint)data.Length;
            // The whole array is passed, but len limits the write to that many bytes from its
            // start.
            int res = Program.EEWrite(DevHandle, slave_addr, reg_type, page_size, reg_addr, len, data);
            if (len < data.Length)
            {
                // The tail is a fresh array made by the range slice, written from address 0 of the
                // next block. The results are OR-combined, so the return is nonzero if either
                // write returned nonzero.
                res |= Program.EEWrite(DevHandle, (byte)(slave_addr | 0x08), reg_type, page_size, 0, (uint)data.Length - len, data[(int)len..]);
            }
            return res;
        }
        static int EEReadBlock(IntPtr DevHandle, byte slave_addr, int reg_type, uint reg_addr, byte[] buf, bool blockhigh)
        {
            // Same split rule as EEWriteBlock, using the buffer length as the total count.
            uint len = blockhigh ? Math.Min((uint)buf.Length, 0x10000 - reg_addr) : (uint)buf.Length;
            // The first part is read straight into buf, because it belongs at index 0.
            int res = Program.EERead(DevHandle, slave_addr, reg_type, reg_addr, len, buf);
            if (len < buf.Length)
            {
                // The second part goes into its own array and is then copied into buf at offset
                // len, because EERead fills from the start of whatever buffer it is given. For
                // example, reg_addr 0xFFFE with 4 bytes reads 2 bytes at 0xFFFE, then 2 bytes from
                // address 0 of the next block into buf[2..3].
                byte[] rest = new byte[buf.Length - len];
                res |= Program.EERead(DevHandle, (byte)(slave_addr | 0x08), reg_type, 0, (uint)rest.Length, rest);
                rest.CopyTo(buf, len);
            }
            return res;
        }
        static Type[] LoadVerbs()
        {
            // Collects every type in this assembly that carries [Verb], including the private
            // nested options classes below. Adding a verb therefore needs a new class here plus a
            // matching case in Run. Without that case, Run falls to default and exits with 0.
            return Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => t.GetCustomAttribute<VerbAttribute>() != null)
                .ToArray();
        }

        #endregion

        #region 命令定义
        /// <summary>
        /// Each nested class maps to one verb. [Value(n)] binds the n-th positional argument and
        /// [Option] binds a named flag. Numeric properties are converted by the command-line
        /// library, while string properties are converted later in Run by the Str2* helpers, which
        /// handle the 0x prefix.
        /// </summary>
        [Verb("scan", HelpText = "查看所有已插入的jtool设备.")]
        class ScanOptions
        {
            // 无参
        }
        [Verb("delay", HelpText = "延时一段时间(ms).")]
        class DelayOptions
        {
            /// <summary>
            /// Milliseconds. Run clamps the value to 0..3600000 before sleeping.
            /// </summary>
            [Value(0)]
            public int delay { get; set; }
        }
        [Verb("ioh", HelpText = "将IO口置高电平.")]
        class IOHighsOptions
        {
            /// <summary>
            /// When -i is absent, id stays -1, and it is passed unchanged to DevOpen as its Id
            /// argument. All the other verbs use the same option.
            /// </summary>
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            /// <summary>
            /// -m changes how the positional iomask is read. Without it, the number is a single
            /// channel for the plain native call; with it, the number is a bit mask for the _m
            /// call.
            /// </summary>
            [Option('m', "mask", Required = false, HelpText = "（可选）按位Mask方式执行多通道.", Default = false)]
            public bool mask { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public string iomask { get; set; }
        }
        [Verb("iol", HelpText = "将IO口置低电平.")]
        class IOLowsOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('m', "mask", Required = false, HelpText = "（可选）按位Mask方式执行多通道.", Default = false)]
            public bool mask { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public string iomask { get; set; }
        }
        [Verb("iow", HelpText = "将IO口写给定电平.")]
        class IOWOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('m', "mask", Required = false, HelpText = "（可选）按位Mask方式执行多通道.", Default = false)]
            public bool mask { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public string iomask { get; set; }
            /// <summary>
            /// vals is parsed by Str2Uint32 in the same way as iomask. With -m it is passed whole
            /// as the vals pattern; otherwise it is the val for the single channel.
            /// </summary>
            [Value(1, HelpText = "需要写入的电平值.")]
            public string vals { get; set; }
        }
        [Verb("ior", HelpText = "读IO口电平.")]
        class IOROptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('m', "mask", Required = false, HelpText = "（可选）按位Mask方式执行多通道.", Default = false)]
            public bool mask { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public string iomask { get; set; }
        }
        [Verb("pulseon", HelpText = "输出脉冲常开.")]
        class PlsonOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('m', "mask", Required = false, HelpText = "（可选）按位Mask方式执行多通道.", Default = false)]
            public bool mask { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public string iomask { get; set; }
            /// <summary>
            /// In mask mode this frequency is copied into all 32 entries of the freqs array.
            /// </summary>
            [Value(1, HelpText = "输出脉冲的频率.")]
            public uint freq { get; set; }
        }
        [Verb("pulseoff", HelpText = "输出脉冲关闭.")]
        class PlsoffOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('m', "mask", Required = false, HelpText = "（可选）按位Mask方式执行多通道.", Default = false)]
            public bool mask { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public string iomask { get; set; }
        }
        [Verb("pulsecnt", HelpText = "输出固定脉冲数.")]
        class PlscntOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('m', "mask", Required = false, HelpText = "（可选）按位Mask方式执行多通道.", Default = false)]
            public bool mask { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public string iomask { get; set; }
            /// <summary>
            /// cnt, like freq, is copied into all 32 entries of its array for the mask form.
            /// </summary>
            [Value(1, HelpText = "输出脉冲的数量.")]
            public uint cnt { get; set; }
            [Value(2, HelpText = "输出脉冲的频率.")]
            public uint freq { get; set; }
        }
        [Verb("pwmon", HelpText = "开启PWM输出.")]
        class PwmonOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('m', "mask", Required = false, HelpText = "（可选）按位Mask方式执行多通道.", Default = false)]
            public bool mask { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public string iomask { get; set; }
            /// <summary>
            /// duty is a ushort; in mask mode it fills all 32 entries of the dutys array.
            /// </summary>
            [Value(1, HelpText = "输出PWM的占空比.")]
            public ushort duty { get; set; }
        }
        [Verb("pwmoff", HelpText = "关闭PWM输出.")]
        class PwmoffOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('m', "mask", Required = false, HelpText = "（可选）按位Mask方式执行多通道.", Default = false)]
            public bool mask { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public string iomask { get; set; }
        }
        [Verb("pwmfreq", HelpText = "设置PWM频率（应用于所有PWM通道）.")]
        class PwmfreqOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            /// <summary>
            /// One frequency for the device, with no channel argument and no -m flag.
            /// </summary>
            [Value(0, HelpText = "输出PWM的频率.")]
            public uint freq { get; set; }
        }
        [Verb("capclear", HelpText = "清零捕获计数（仅支持通道1）.")]
        class CapclearOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            /// <summary>
            /// Because this is typed uint, the command-line library converts it, and it never goes
            /// through Str2Uint32 the way the string channel arguments do.
            /// </summary>
            [Value(0, HelpText = "需要执行的通道号.")]
            public uint iomask { get; set; }
        }
        [Verb("capon", HelpText = "开启PWM捕获（仅支持通道1）.")]
        class CaponOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public uint iomask { get; set; }
        }

        [Verb("capget", HelpText = "获取PWM捕获数据（仅支持通道1）.")]
        class CapgetOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public uint iomask { get; set; }
        }
        [Verb("adcsamp", HelpText = "设置ADC采样率（应用于所有ADC通道）.")]
        class AdcsampOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            /// <summary>
            /// A single sample-rate value for the device, converted by the command-line library.
            /// </summary>
            [Value(0, HelpText = "ADC采样率.")]
            public uint samp { get; set; }
        }
        [Verb("adcon", HelpText = "开启ADC采样.")]
        class AdconOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('m', "mask", Required = false, HelpText = "（可选）按位Mask方式执行多通道.", Default = false)]
            public bool mask { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public string iomask { get; set; }
            /// <summary>
            /// diffs goes through Str2Uint32. It is passed as isdiffs with -m and as isdiff
            /// otherwise.
            /// </summary>
            [Value(1, HelpText = "是否是差分采样.")]
            public string diffs { get; set; }
        }
        [Verb("adcget", HelpText = "获取ADC采样值.")]
        class AdcgetOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('m', "mask", Required = false, HelpText = "（可选）按位Mask方式执行多通道.", Default = false)]
            public bool mask { get; set; }
            [Value(0, HelpText = "需要执行的通道号.")]
            public string iomask { get; set; }
        }

        [Verb("jiovcc", HelpText = "设置JIO设备的VCC输出电压.")]
        class JIOVccOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            /// <summary>
            /// A byte option index that Run passes to JIOSetVcc unchanged.
            /// </summary>
            [Value(0, HelpText = "VCC选项枚举值，不同型号支持可能不同，具体参考JIO界面下拉框（例如：0 - 5v; 1 - 3.3v; 2 - 关闭）.")]
            public byte val { get; set; }
        }
        [Verb("jiovio", HelpText = "设置JIO设备的VIO电平电压.")]
        class JIOVioOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Value(0, HelpText = "VIO选项枚举值，不同型号支持可能不同，具体参考JIO界面下拉框（例如：0 - 3.3v; 1 - 1.8v）.")]
            public byte val { get; set; }
        }
        [Verb("jiohard", HelpText = "设置JIO设备的硬件版本号（仅限厂商修改）.")]
        class JIOHardOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Value(0, HelpText = "硬件版本号字符串.")]
            public string ver { get; set; }
        }
        [Verb("jioid", HelpText = "设置JIO设备的ID.")]
        class JIOidOptions
        {
            /// <summary>
            /// -i names the device's current ID, used by DevOpen; the positional val is the new ID
            /// written by JIOSetID.
            /// </summary>
            [Option('i', "id", Required = false, HelpText = "（可选）指定原有设备ID.", Default = -1)]
            public int id { get; set; }
            [Value(0, HelpText = "需要修改的ID值.")]
            public ushort val { get; set; }
        }
        [Verb("jioreboot", HelpText = "重启JIO设备.")]
        class JIOrebootOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
        }
        [Verb("jioinboot", HelpText = "JIO设备进入bootloader.")]
        class JIOinbootOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
        }

        [Verb("i2cscan", HelpText = "扫描I2C从机地址.")]
        class I2CScanOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            /// <summary>
            /// -s means the user gives, or wants to see, 7-bit addresses. The native calls take the
            /// 8-bit form, so Run shifts left before writes and reads, and shifts right after a
            /// scan.
            /// </summary>
            [Option('s', "slave7", Required = false, HelpText = "（可选）使用7位从机地址模式.", Default = false)]
            public bool slave7 { get; set; }
        }
        [Verb("i2cwrite", HelpText = "I2C写数据.")]
        class I2CWriteOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('s', "slave7", Required = false, HelpText = "（可选）使用7位从机地址模式.", Default = false)]
            public bool slave7 { get; set; }
            [Value(0, HelpText = "从机地址.")]
            public string slave_addr { get; set; }
            [Value(1, HelpText = "寄存器地址(无需寄存器地址请填写none).")]
            public string reg_addr { get; set; }
            /// <summary>
            /// Max refers to MAX_I2C_LEN_WR, which has to be a const because attribute arguments
            /// must be compile-time constants. Min = 1 requires at least one data byte.
            /// </summary>
            [Value(2, HelpText = "需要写入的数据(数组).", Min = 1, Max = MAX_I2C_LEN_WR)]
            public IEnumerable<string> data { get; set; }
        }
        [Verb("i2cread", HelpText = "I2C读数据.")]
        class I2CReadOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('s', "slave7", Required = false, HelpText = "（可选）使用7位从机地址模式.", Default = false)]
            public bool slave7 { get; set; }
            /// <summary>
            /// Both delays are ints here and are checked against 0..100 in Run before being
            /// narrowed to byte.
            /// </summary>
            [Option('d',"d1", Required = false, HelpText = "（可选）读延时 Sr前加延时（0~100ms）.", Default = 0)]
            public int rsdelay { get; set; }
            [Option('D', "d2", Required = false, HelpText = "（可选）读延时 读地址后加延时（0~100ms）.", Default = 0)]
            public int raddrdelay { get; set; }
            [Value(0, HelpText = "从机地址.")]
            public string slave_addr { get; set; }
            [Value(1, HelpText = "寄存器地址(无需寄存器地址请填写none).")]
            public string reg_addr { get; set; }
            /// <summary>
            /// A ushort length; Run refuses anything above MAX_I2C_LEN_WR.
            /// </summary>
            [Value(2, HelpText = "需要读取的长度（十进制，最大长度1024）.")]
            public ushort read_len { get; set; }
        }

        [Verb("eewrite", HelpText = "EEPROM写数据.")]
        class EEWriteOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('s', "slave7", Required = false, HelpText = "（可选）使用7位从机地址模式.", Default = false)]
            public bool slave7 { get; set; }
            /// <summary>
            /// -b turns on the 64 KiB block split in EEWriteBlock and EEReadBlock.
            /// </summary>
            [Option('b',"blockhigh", Required = false, HelpText = "（可选）Block在高位（适用于24AA(LC/FC)1025）.", Default = false)]
            public bool blockhigh { get; set; }
            /// <summary>
            /// page_size is an int option but is narrowed to ushort when passed on, so values above
            /// 65535 wrap around.
            /// </summary>
            [Option('p', "pagesize", Required = true, HelpText = "（必选）EEPROM的页大小，用于跨页写处理（十进制，单位Byte）.", Default = 8)]
            public int page_size { get; set; }

            [Value(0, HelpText = "从机地址.")]
            public string slave_addr { get; set; }
            [Value(1, HelpText = "寄存器地址.")]
            public string reg_addr { get; set; }
            /// <summary>
            /// Up to 1024 data bytes, each parsed as hex by Str2byte.
            /// </summary>
            [Value(2, HelpText = "需要写入的数据(数组).", Min = 1, Max = 1024)]
            public IEnumerable<string> data { get; set; }
        }
        [Verb("eeread", HelpText = "EEPROM读数据.")]
        class EEReadOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('s', "slave7", Required = false, HelpText = "（可选）使用7位从机地址模式.", Default = false)]
            public bool slave7 { get; set; }
            [Option('b', "blockhigh", Required = false, HelpText = "（可选）Block在高位（适用于24AA(LC/FC)1025）.", Default = false)]
            public bool blockhigh { get; set; }

            [Value(0, HelpText = "从机地址.")]
            public string slave_addr { get; set; }
            [Value(1, HelpText = "寄存器地址.")]
            public string reg_addr { get; set; }
            /// <summary>
            /// read_len becomes the size of the read buffer allocated in Run.
            /// </summary>
            [Value(2, HelpText = "需要读取的长度（十进制）.")]
            public uint read_len { get; set; }
        }
        [Verb("eewritef", HelpText = "EEPROM写文件.")]
        class EEWritefOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('s', "slave7", Required = false, HelpText = "（可选）使用7位从机地址模式.", Default = false)]
            public bool slave7 { get; set; }
            [Option('b', "blockhigh", Required = false, HelpText = "（可选）Block在高位（适用于24AA(LC/FC)1025）.", Default = false)]
            public bool blockhigh { get; set; }
            [Option('p', "pagesize", Required = true, HelpText = "（必选）EEPROM的页大小，用于跨页写处理（十进制，单位Byte）.", Default = 8)]
            public int page_size { get; set; }

            [Value(0, HelpText = "从机地址.")]
            public string slave_addr { get; set; }
            [Value(1, HelpText = "寄存器地址.")]
            public string reg_addr { get; set; }
            /// <summary>
            /// Must name an existing file. Its entire contents become the data that is written.
            /// </summary>
            [Value(2, HelpText = "文件路径.")]
            public string file { get; set; }
        }
        [Verb("eereadf", HelpText = "EEPROM读数据到文件.")]
        class EEReadfOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Option('s', "slave7", Required = false, HelpText = "（可选）使用7位从机地址模式.", Default = false)]
            public bool slave7 { get; set; }
            [Option('b', "blockhigh", Required = false, HelpText = "（可选）Block在高位（适用于24AA(LC/FC)1025）.", Default = false)]
            public bool blockhigh { get; set; }
            
            [Value(0, HelpText = "从机地址.")]
            public string slave_addr { get; set; }
            [Value(1, HelpText = "寄存器地址.")]
            public string reg_addr { get; set; }
            [Value(2, HelpText = "需要读取的长度（十进制）.")]
            public uint read_len { get; set; }
            /// <summary>
            /// A directory. The read result is always saved there under the fixed name eeread.bin.
            /// </summary>
            [Value(3, HelpText = "文件夹路径.")]
            public string path { get; set; }
        }

        [Verb("ji2cvcc", HelpText = "设置JI2C设备的VCC输出电压.")]
        class JI2CVccOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            /// <summary>
            /// An option index passed unchanged to JI2CSetVcc.
            /// </summary>
            [Value(0, HelpText = "VCC选项枚举值，不同型号支持可能不同，具体参考JI2C界面下拉框（例如：0 - 5v; 1 - =IO电平; 2 - 关闭）.")]
            public byte val { get; set; }
        }
        [Verb("ji2cvio", HelpText = "设置JI2C设备的VIO电平电压.")]
        class JI2CVioOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Value(0, HelpText = "VIO选项枚举值，不同型号支持可能不同，具体参考JI2C界面下拉框（例如：0 - 3.3v; 1 - 1.8v）.")]
            public byte val { get; set; }
        }
        [Verb("ji2cspd", HelpText = "设置JI2C设备的时钟速率.")]
        class JI2CSpdOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            /// <summary>
            /// An option index passed unchanged to JI2CSetSpeed.
            /// </summary>
            [Value(0, HelpText = "速率选项枚举值，不同型号支持可能不同，具体参考JI2C界面下拉框（例如：0 - 10K; 1 - 50K; .......）.")]
            public byte val { get; set; }
        }
        [Verb("ji2chard", HelpText = "设置JI2C设备的硬件版本号（仅限厂商修改）.")]
        class JI2CHardOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
            [Value(0, HelpText = "硬件版本号字符串.")]
            public string ver { get; set; }
        }
        [Verb("ji2cid", HelpText = "设置JI2C设备的ID.")]
        class JI2CidOptions
        {
            /// <summary>
            /// -i opens the device by its current ID, and val is the new ID written by JI2CSetID.
            /// </summary>
            [Option('i', "id", Required = false, HelpText = "（可选）指定原有设备ID.", Default = -1)]
            public int id { get; set; }
            [Value(0, HelpText = "需要修改的ID值.")]
            public ushort val { get; set; }
        }
        [Verb("ji2creboot", HelpText = "重启JI2C设备.")]
        class JI2CrebootOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
        }
        [Verb("ji2cinboot", HelpText = "JI2C设备进入bootloader.")]
        class JI2CinbootOptions
        {
            [Option('i', "id", Required = false, HelpText = "（可选）指定设备ID.", Default = -1)]
            public int id { get; set; }
        }
        #endregion

        /// <summary>
        /// Shared upper bound for the i2cwrite data count, applied through the attribute, and for
        /// the i2cread length check.
        /// </summary>
        const int MAX_I2C_LEN_WR = 1024;
        /// <summary>
        /// Receives the parse errors from WithNotParsed and does nothing with them. Parser.Default
        /// already prints help or error text by itself.
        /// </summary>
        static void Tips(object obj)
        {
        }
        /// <summary>
        /// The colour must be saved before Run, because every coloured write restores it.
        /// ParseArguments is given the verb types found by reflection and builds an instance of
        /// whichever verb matches the first argument; WithParsed passes that object to Run. If
        /// parsing fails, Run is never reached and the process ends when Main returns.
        /// </summary>
        static void Main(string[] args)
        {
            originalColor = Console.ForegroundColor;
            var verb = LoadVerbs();
            Parser.Default.ParseArguments(args, verb)
                .WithParsed(Run)
                .WithNotParsed(Tips);

        }

        /// <summary>
        /// Dispatches on the runtime type of the parsed options object. retval becomes 1 on any
        /// conversion, range, open or native-call failure. break leaves the case early, and the
        /// Environment.Exit at the end turns retval into the process exit code.
        /// </summary>
        static private void Run(object obj)
        {
            int retval = 0;
            switch (obj)
            {
                case ScanOptions params_scan:
                    {
                        
                        // Scanning needs no handle. DevicesScan with dev_all counts every attached
                        // device and returns a text description of them.
                        Console.Write("扫描jtool设备");
                        string re = "";
                        int resultcnt = 0;
                        IntPtr p = Program.DevicesScan(Program.DevType.dev_all, out resultcnt);
                        re = Marshal.PtrToStringAnsi(p);
                        // The count is shown in red when it is zero and green otherwise, and the
                        // listing is printed only when something was found. Finding no devices
                        // still leaves the exit code at 0.
                        ConsoleWriteLine(" [" + resultcnt.ToString() + "个]", resultcnt==0?ConsoleColor.Red:ConsoleColor.Green);
                        if(resultcnt>0)
                        {
                            Console.WriteLine("------------------------------------");
                            Console.WriteLine(re);
                        }
                        break;
                    }
                case DelayOptions params_delay:
                    {
                        // Clamped to 0..3600000 ms, so -5 becomes 0 and 5000000 becomes 3600000.
                        // Without the clamp, Thread.Sleep(-1) would wait forever and other
                        // negative values would throw.
                        params_delay.delay = Math.Max(0, Math.Min(3600000, params_delay.delay));
                        Console.Write("延时" + params_delay.delay + "ms");
                        System.Threading.Thread.Sleep(params_delay.delay);
                        // Prints the OK tag by setting the colour directly and restoring it, with
                        // the same effect as ConsoleWriteLine.
                        Console.ForegroundColor = ConsoleColor.Green;
                        Console.WriteLine(" [OK]");
                        Console.ForegroundColor = originalColor;
                        break;
                    }
                case IOHighsOptions params_IOHigh:
                    {
                        // The argument is converted before the device is opened, so a bad channel
                        // string fails without touching the hardware.
                        if(!Str2Uint32(params_IOHigh.iomask, out uint iomask))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        // The null serial and the -i id choose the device; dev_io limits the open
                        // to the IO adapter type.
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_IOHigh.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res;
                        if (params_IOHigh.mask)
                        {
                            // The mask form passes all ones for both pps and vals, so every bit
                            // the library reads from them is 1 whichever channels iomask selects.
                            // The single form passes pp 1 and val 1.
                            res = Program.IOSetOutWithVal_m(devhandle, iomask, 0xFFFFFFFF, 0xFFFFFFFF);
                        }
                        else
                        {
                            res = Program.IOSetOutWithVal(devhandle, iomask, 1, 1);
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        // The handle is closed whether or not the call succeeded; only retval
                        // carries the failure.
                        Program.DevClose(devhandle);
                        
                        break;
                    }
                case IOLowsOptions params_IOLow:
                    {
                        if (!Str2Uint32(params_IOLow.iomask, out uint iomask))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_IOLow.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res;
                        if (params_IOLow.mask)
                        {
                            // Same as ioh except that the mask form passes vals 0 and the single
                            // form passes val 0.
                            res = Program.IOSetOutWithVal_m(devhandle, iomask, 0xFFFFFFFF, 0);
                        }
                        else
                        {
                            res = Program.IOSetOutWithVal(devhandle, iomask, 1, 0);
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);

                        break;
                    }
                case IOWOptions params_IOW:
                    {
                        if (!Str2Uint32(params_IOW.iomask, out uint iomask))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        // Both strings must convert before the device is opened; a failure in
                        // either stops the case here with retval 1.
                        if (!Str2Uint32(params_IOW.vals, out uint vals))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_IOW.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res;
                        if (params_IOW.mask)
                        {
                            // pps stays all ones, and the user's vals is passed through unchanged.
                            // For example, "iow -m 0x3 0x1" passes mask 0x3 and vals 0x1.
                            res = Program.IOSetOutWithVal_m(devhandle, iomask, 0xFFFFFFFF, vals);
                        }
                        else
                        {
                            res = Program.IOSetOutWithVal(devhandle, iomask, 1, vals);
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);

                        break;
                    }
                case IOROptions params_IOR:
                    {
                        if (!Str2Uint32(params_IOR.iomask, out uint iomask))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_IOR.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        uint val;
                        if (params_IOR.mask)
                        {
                            // The channels are configured first, with pullups 0 and pulldowns all
                            // ones, and then read. The two results are OR-combined, so the value
                            // is printed only if both calls returned 0.
                            res |= Program.IOSetIn_m(devhandle, iomask, 0x00000000, 0xFFFFFFFF);
                            res |= Program.IOGetInVal_m(devhandle, iomask, out val);
                            if(res==0)
                            {
                                // The mask form prints the packed value as 0x followed by eight
                                // hex digits. For example, a read returning bits 0 and 2 set
                                // prints 0x00000005.
                                Console.WriteLine("0x" + val.ToString("X8"));
                            }
                        }
                        else
                        {
                            // The single form configures with pulldown 1 and pullup 0, then reads
                            // the one channel.
                            res |= Program.IOSetIn(devhandle, iomask,0x00000000,0x00000001);
                            res |= Program.IOGetInVal(devhandle, iomask,out val);
                            if (res == 0)
                            {
                                // The single form prints the value in decimal.
                                Console.WriteLine( val.ToString());
                            }
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case PlsonOptions params_PLSON:
                    {
                        if (!Str2Uint32(params_PLSON.iomask, out uint iomask))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_PLSON.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // All 32 entries get the same frequency, so whichever entries the library
                        // uses for the mask bits hold one shared rate.
                        uint[] freqs = new uint[32];
                        for (int i = 0; i < freqs.Length; i++)
                        {
                            freqs[i] = params_PLSON.freq;
                        }
                        if (params_PLSON.mask)
                        {
                            // IOSetOut_m is called before the pulses are started. Both results are
                            // OR-combined, so either failure marks the command as failed, but the
                            // second call still runs if the first one fails.
                            res |= Program.IOSetOut_m(devhandle, iomask, 0xFFFFFFFF);
                            res |= Program.IOPulseOn_m(devhandle, iomask, freqs);
                        }
                        else
                        {
                            res |= Program.IOSetOut(devhandle, iomask, 1);
                            res |= Program.IOPulseOn(devhandle, iomask, params_PLSON.freq);
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case PlsoffOptions params_PLSOFF:
                    {
                        if (!Str2Uint32(params_PLSOFF.iomask, out uint iomask))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_PLSOFF.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        if (params_PLSOFF.mask)
                        {
                            // pulseoff also calls IOSetOut first and then stops the pulses on the
                            // same channels.
                            res |= Program.IOSetOut_m(devhandle, iomask, 0xFFFFFFFF);
                            res |= Program.IOPulseOff_m(devhandle, iomask);
                        }
                        else
                        {
                            res |= Program.IOSetOut(devhandle, iomask, 1);
                            res |= Program.IOPulseOff(devhandle, iomask);
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case PlscntOptions params_PLSCNT:
                    {
                        if (!Str2Uint32(params_PLSCNT.iomask, out uint iomask))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_PLSCNT.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        uint[] cnts = new uint[32];
                        uint[] freqs = new uint[32];
                        // One loop fills both arrays, since both have length 32.
                        for (int i = 0; i < freqs.Length; i++)
                        {
                            cnts[i] = params_PLSCNT.cnt;
                            freqs[i] = params_PLSCNT.freq;
                        }
                        if (params_PLSCNT.mask)
                        {
                            res |= Program.IOSetOut_m(devhandle, iomask, 0xFFFFFFFF);
                            // Counts and frequencies are passed as parallel 32-entry arrays
                            // alongside the mask.
                            res |= Program.IOPulseCnt_m(devhandle, iomask, cnts,freqs);
                        }
                        else
                        {
                            res |= Program.IOSetOut(devhandle, iomask, 1);
                            res |= Program.IOPulseCnt(devhandle, iomask, params_PLSCNT.cnt, params_PLSCNT.freq);
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case PwmonOptions params_PWMON:
                    {
                        if (!Str2Uint32(params_PWMON.iomask, out uint iomask))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_PWMON.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        ushort[] dutys = new ushort[32];
                        for (int i = 0; i < dutys.Length; i++)
                        {
                            dutys[i] = params_PWMON.duty;
                        }
                        if (params_PWMON.mask)
                        {
                            // The order is PWMSetOut, then PWMSetOn, then PWMSetDuty. Every call
                            // runs even after an earlier one fails, because results are
                            // OR-combined rather than checked between calls.
                            res |= Program.PWMSetOut_m(devhandle, iomask);
                            res |= Program.PWMSetOn_m(devhandle, iomask);
                            res |= Program.PWMSetDuty_m(devhandle, iomask, dutys);
                        }
                        else
                        {
                            res |= Program.PWMSetOut(devhandle, iomask);
                            res |= Program.PWMSetOn(devhandle, iomask);
                            res |= Program.PWMSetDuty(devhandle, iomask, params_PWMON.duty);
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case PwmoffOptions params_PWMOFF:
                    {
                        if (!Str2Uint32(params_PWMOFF.iomask, out uint iomask))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_PWMOFF.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        if (params_PWMOFF.mask)
                        {
                            // PWM off also goes through PWMSetOut before PWMSetOff.
                            res |= Program.PWMSetOut_m(devhandle, iomask);
                            res |= Program.PWMSetOff_m(devhandle, iomask);
                        }
                        else
                        {
                            res |= Program.PWMSetOut(devhandle, iomask);
                            res |= Program.PWMSetOff(devhandle, iomask);
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case PwmfreqOptions params_PWMFREQ:
                    {

                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_PWMFREQ.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // A single frequency for the device. No channel argument is parsed, so
                        // only the open can fail before this call.
                        res |= Program.PWMSetFreq(devhandle, params_PWMFREQ.freq);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case CapclearOptions params_CAPCLEAR:
                    {

                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_CAPCLEAR.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // iomask here is the uint already converted by the command-line library,
                        // passed as a channel number.
                        res |= Program.CapClearCnt(devhandle, params_CAPCLEAR.iomask);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case CaponOptions params_CAPON:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_CAPON.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // Switches the given channel to capture; capget reads the results
                        // afterwards.
                        res |= Program.CapSetIn(devhandle, params_CAPON.iomask);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case CapgetOptions params_CAPGET:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_CAPGET.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        uint freq;
                        ushort duty;
                        uint pulsecnt;
                        // The three values are printed only on success, each on its own labelled
                        // line.
                        res |= Program.CapGetVal(devhandle, params_CAPGET.iomask, out freq, out duty, out pulsecnt);
                        if(res==0)
                        {
                            Console.WriteLine("freq: " + freq);
                            Console.WriteLine("duty: " + duty);
                            Console.WriteLine("pulsecnt: " + pulsecnt);
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case AdcsampOptions params_ADCSAMP:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_ADCSAMP.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // One sample rate for the device, with no channel involved.
                        res |= Program.ADCSetSamp(devhandle, params_ADCSAMP.samp);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case AdconOptions params_ADCON:
                    {
                        if (!Str2Uint32(params_ADCON.iomask, out uint iomask))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2Uint32(params_ADCON.diffs, out uint diffs))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_ADCON.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res;
                        if (params_ADCON.mask)
                        {
                            // diffs is passed unchanged from Str2Uint32, as isdiffs with -m and as
                            // isdiff otherwise.
                            res = Program.ADCSetIn_m(devhandle, iomask, diffs);
                        }
                        else
                        {
                            res = Program.ADCSetIn(devhandle, iomask, diffs);
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case AdcgetOptions params_ADCGET:
                    {
                        if (!Str2Uint32(params_ADCGET.iomask, out uint iomask))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_ADCGET.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res;
                        ushort val;
                        // A 32-entry buffer for the mask form; the library writes into it through
                        // the array pointer.
                        ushort[] vals = new ushort[32];
                        if (params_ADCGET.mask)
                        {
                            res = Program.ADCGetVal_m(devhandle, iomask, vals);
                            if (res == 0)
                            {
                                // All 32 entries are printed, separated by commas, regardless of
                                // which mask bits were set. Entries keep whatever value the call
                                // left in them, starting from 0.
                                Console.WriteLine(String.Join(", ",vals));
                            }
                        }
                        else
                        {
                            // The single form returns one reading, printed in decimal.
                            res = Program.ADCGetVal(devhandle, iomask, out val);
                            if (res == 0)
                            {
                                Console.WriteLine(val);
                            }
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JIOVccOptions params_JIOVCC:
                    {
                        // JIO settings go to a dev_io handle, and the byte value is passed to the
                        // library unchanged.
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_JIOVCC.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        res |= Program.JIOSetVcc(devhandle, params_JIOVCC.val);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JIOVioOptions params_JIOVIO:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_JIOVIO.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        res |= Program.JIOSetVio(devhandle, params_JIOVIO.val);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JIOHardOptions params_JIOHARD:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_JIOHARD.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // The version string is marshaled to the library as ANSI.
                        res |= Program.JIOSetHardVersion(devhandle, params_JIOHARD.ver);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JIOidOptions params_JIOID:
                    {
                        // The device is opened by its current ID, taken from -i, and then given
                        // the new ID from val.
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_JIOID.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        res |= Program.JIOSetID(devhandle, params_JIOID.val);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JIOrebootOptions params_JIOREBOOT:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_JIOREBOOT.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // Even after a reboot request, the handle is closed with DevClose, as in
                        // every other case.
                        res |= Program.JIOReboot(devhandle);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JIOinbootOptions params_JIOINBOOT:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_io, null, params_JIOINBOOT.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // Asks the IO adapter to enter its bootloader, then closes the handle.
                        res |= Program.JIOIntoBoot(devhandle);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case I2CScanOptions params_I2CSCAN:
                    {
                        // I2C verbs open a dev_i2c handle instead of a dev_io one.
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_I2CSCAN.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        byte cnt;
                        // 128 bytes, one for each possible 7-bit address. Only the first cnt bytes
                        // are printed.
                        byte[] addr = new byte[128];
                        res |= Program.I2CScan(devhandle, out cnt, addr);
                        if (res == 0)
                        {
                            // 7位地址
                            if(params_I2CSCAN.slave7 == true)
                            {
                                // For the 7-bit view every entry is shifted right by one; for
                                // example, 8-bit 0xA0 becomes 0x50. All 128 bytes are shifted, but
                                // only the first cnt are shown.
                                for (int i=0; i<addr.Length; i++)
                                {
                                    addr[i] >>= 1;
                                }
                            }
                            Console.Write("扫描I2C从机地址");
                            ConsoleWriteLine(" [" + cnt.ToString() + "个]", cnt == 0 ? ConsoleColor.Red : ConsoleColor.Green);
                            if (cnt>0)
                            {
                                Console.WriteLine("------------------------------------");
                                // Printed as uppercase hex pairs separated by spaces, for example
                                // "A0 D0".
                                Console.WriteLine(BitConverter.ToString(addr.Take(cnt).ToArray()).Replace("-"," "));
                            }
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case I2CWriteOptions params_I2CWRITE:
                    {
                        // Here the device is opened before the arguments are converted, the
                        // reverse of the order the IO verbs use.
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_I2CWRITE.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2byte(params_I2CWRITE.slave_addr, out byte slave_addr))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2Reg(params_I2CWRITE.reg_addr, out int reg_type, out uint reg_addr))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        List<byte> data_w = new List<byte>();
                        // Each data string is read as hex by Str2byte, so "10" becomes 0x10.
                        foreach (string i in params_I2CWRITE.data)
                        {
                            byte tmp;
                            if(!Str2byte(i,out tmp))
                            {
                                Console.Write("参数转换失败");
                                ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                                retval = 1;
                                // This break only leaves the foreach, so retval is checked right
                                // after the loop to leave the case.
                                break;
                            }
                            data_w.Add(tmp);
                        }
                        if(retval==1)
                        {
                            break;
                        }
                        int res = 0;
                        if (params_I2CWRITE.slave7 == true)
                        {
                            // 7-bit input is shifted into 8-bit form; for example, 0x50 becomes
                            // 0xA0. The compound shift truncates to a byte, so inputs of 0x80 and
                            // above lose their top bit.
                            slave_addr <<=1;
                        }
                        // The count fits in a ushort because the parser caps data at
                        // MAX_I2C_LEN_WR entries.
                        res |= Program.I2CWrite(devhandle, slave_addr, reg_type, reg_addr, (ushort)data_w.Count, data_w.ToArray());
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        
                        break;
                    }
                case I2CReadOptions params_I2CREAD:
                    {
                        // The range checks run before the device is opened. Keeping both delays
                        // within 0..100 means the later casts to byte preserve their values.
                        if (params_I2CREAD.rsdelay<0 || params_I2CREAD.rsdelay>100)
                        {
                            Console.Write("参数错误：参数超出范围");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (params_I2CREAD.raddrdelay < 0 || params_I2CREAD.raddrdelay > 100)
                        {
                            Console.Write("参数错误：参数超出范围");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        // A read_len above 1024 is refused, while 0 passes and produces an empty
                        // buffer.
                        if (params_I2CREAD.read_len>MAX_I2C_LEN_WR)
                        {
                            Console.Write("参数错误：参数超出范围");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                            
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_I2CREAD.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2byte(params_I2CREAD.slave_addr, out byte slave_addr))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2Reg(params_I2CREAD.reg_addr, out int reg_type, out uint reg_addr))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        if (params_I2CREAD.slave7 == true)
                        {
                            slave_addr <<= 1;
                        }
                        // The buffer is sized exactly read_len, and on success it is printed as
                        // space-separated hex.
                        byte[] buf = new byte[params_I2CREAD.read_len];
                        res |= Program.I2CReadWithDelay(devhandle, slave_addr, reg_type, reg_addr, params_I2CREAD.read_len, buf, (byte)params_I2CREAD.rsdelay, (byte)params_I2CREAD.raddrdelay);
                        if (res == 0)
                        {
                            Console.WriteLine(BitConverter.ToString(buf).Replace("-", " "));
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);

                        break;
                    }
                case EEWriteOptions params_EEWRITE:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_EEWRITE.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2byte(params_EEWRITE.slave_addr, out byte slave_addr))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2Reg(params_EEWRITE.reg_addr, out int reg_type, out uint reg_addr))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        // EEPROM verbs accept only widths 1 and 2, so "none" and addresses of five
                        // or more hex digits are refused. For example, "0x00100" fails even though
                        // its value is small.
                        if(reg_type!=1 && reg_type!=2)
                        {
                            Console.Write("请输入1字节或两字节的寄存器地址");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        List<byte> data_w = new List<byte>();
                        foreach (string i in params_EEWRITE.data)
                        {
                            byte tmp;
                            if (!Str2byte(i, out tmp))
                            {
                                Console.Write("参数转换失败");
                                ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                                retval = 1;
                                break;
                            }
                            data_w.Add(tmp);
                        }
                        if (retval == 1)
                        {
                            break;
                        }
                        int res = 0;
                        if (params_EEWRITE.slave7 == true)
                        {
                            slave_addr <<= 1;
                        }
                        // page_size is narrowed to ushort here, and blockhigh decides whether
                        // EEWriteBlock splits the write at 0x10000.
                        res |= Program.EEWriteBlock(devhandle, slave_addr, reg_type,(ushort)params_EEWRITE.page_size, reg_addr, data_w.ToArray(), params_EEWRITE.blockhigh);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case EEReadOptions params_EEREAD:
                    {

                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_EEREAD.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2byte(params_EEREAD.slave_addr, out byte slave_addr))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2Reg(params_EEREAD.reg_addr, out int reg_type, out uint reg_addr))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (reg_type != 1 && reg_type != 2)
                        {
                            Console.Write("请输入1字节或两字节的寄存器地址");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        if (params_EEREAD.slave7 == true)
                        {
                            slave_addr <<= 1;
                        }
                        // read_len sizes the buffer, and EEReadBlock fills it, across the block
                        // boundary when -b is given.
                        byte[] buf = new byte[params_EEREAD.read_len];
                        res |= Program.EEReadBlock(devhandle, slave_addr, reg_type, reg_addr, buf, params_EEREAD.blockhigh);
                        if (res == 0)
                        {
                            // On success the bytes are printed as space-separated hex, as in
                            // i2cread.
                            Console.WriteLine(BitConverter.ToString(buf).Replace("-", " "));
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case EEWritefOptions params_EEWRITE_F:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_EEWRITE_F.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2byte(params_EEWRITE_F.slave_addr, out byte slave_addr))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2Reg(params_EEWRITE_F.reg_addr, out int reg_type, out uint reg_addr))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (reg_type != 1 && reg_type != 2)
                        {
                            Console.Write("请输入1字节或两字节的寄存器地址");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        string path = params_EEWRITE_F.file;
                        // A missing file stops the command before anything is sent to the device.
                        if (!File.Exists(path))
                        {
                            Console.Write("文件路径错误，文件未找到");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;

                        }
                        // FileShare.ReadWrite lets the file be opened even while another process
                        // holds it open for writing. The whole file is read in one ReadBytes call,
                        // so the file size becomes the write length.
                        FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        BinaryReader reader = new BinaryReader(fileStream);

                        reader.BaseStream.Seek(0, SeekOrigin.Begin);
                        byte[] datawrite = reader.ReadBytes((int)reader.BaseStream.Length);
                        // Both the stream and the reader are closed before the device write; from
                        // here on the data lives only in datawrite.
                        fileStream.Close();
                        reader.Close();

                        int res = 0;
                        if (params_EEWRITE_F.slave7 == true)
                        {
                            slave_addr <<= 1;
                        }
                        res |= Program.EEWriteBlock(devhandle, slave_addr, reg_type, (ushort)params_EEWRITE_F.page_size, reg_addr, datawrite, params_EEWRITE_F.blockhigh);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case EEReadfOptions params_EEREAD_F:
                    {

                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_EEREAD_F.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2byte(params_EEREAD_F.slave_addr, out byte slave_addr))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (!Str2Reg(params_EEREAD_F.reg_addr, out int reg_type, out uint reg_addr))
                        {
                            Console.Write("参数转换失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        if (reg_type != 1 && reg_type != 2)
                        {
                            Console.Write("请输入1字节或两字节的寄存器地址");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        string path = params_EEREAD_F.path;
                        // The directory must already exist; it is not created here.
                        if (!Directory.Exists(path))
                        {
                            Console.Write("文件夹路径错误，文件夹未找到");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        if (params_EEREAD_F.slave7 == true)
                        {
                            slave_addr <<= 1;
                        }
                        byte[] buf = new byte[params_EEREAD_F.read_len];
                        res |= Program.EEReadBlock(devhandle, slave_addr, reg_type, reg_addr, buf, params_EEREAD_F.blockhigh);
                        if (res == 0)
                        {
                            // FileMode.Create creates eeread.bin or truncates it, so each run
                            // replaces the previous dump. The file is written only when the read
                            // succeeded.
                            FileStream file = File.Open(Path.Combine(path, "eeread.bin"), FileMode.Create);

                            BinaryWriter writer = new BinaryWriter(file);
                            writer.Write(buf);
                            writer.Flush();
                            file.Close();
                            writer.Close();
                        }
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JI2CVccOptions params_JI2CVCC:
                    {
                        // JI2C settings use a dev_i2c handle, and the byte option index is passed
                        // unchanged.
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_JI2CVCC.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        res |= Program.JI2CSetVcc(devhandle, params_JI2CVCC.val);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JI2CVioOptions params_JI2CVIO:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_JI2CVIO.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // Same pattern as ji2cvcc, for the VIO option index.
                        res |= Program.JI2CSetVio(devhandle, params_JI2CVIO.val);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JI2CSpdOptions params_JI2CSPD:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_JI2CSPD.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // The speed byte is an option index, not a rate in hertz.
                        res |= Program.JI2CSetSpeed(devhandle, params_JI2CSPD.val);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JI2CHardOptions params_JI2CHARD:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_JI2CHARD.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // The version string is marshaled as ANSI to JI2CSetHardVersion.
                        res |= Program.JI2CSetHardVersion(devhandle, params_JI2CHARD.ver);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JI2CidOptions params_JI2CID:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_JI2CID.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // The device is opened by its current ID, taken from -i, and then written
                        // with the new ID from val.
                        res |= Program.JI2CSetID(devhandle, params_JI2CID.val);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JI2CrebootOptions params_JI2CREBOOT:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_JI2CREBOOT.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // A reboot request; the handle is still closed afterwards.
                        res |= Program.JI2CReboot(devhandle);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }
                case JI2CinbootOptions params_JI2CINBOOT:
                    {
                        IntPtr devhandle = Program.DevOpen(Program.DevType.dev_i2c, null, params_JI2CINBOOT.id);
                        if (devhandle == new IntPtr(0))
                        {
                            Console.Write("打开设备失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                            break;
                        }
                        int res = 0;
                        // Asks the I2C adapter to enter its bootloader, then closes the handle.
                        res |= Program.JI2CIntoBoot(devhandle);
                        if (res != 0)
                        {
                            Console.Write("执行失败");
                            ConsoleWriteLine(" [Fail]", ConsoleColor.Red);
                            retval = 1;
                        }
                        Program.DevClose(devhandle);
                        break;
                    }

                // Any options type without a matching case lands here and exits with 0 without
                // doing anything.
                default:
                    {
                        break;
                    }
            }
            // Ends the process with retval as the exit code: 1 after any failure in the chosen
            // case, 0 otherwise. No code after Run executes.
            Environment.Exit(retval);
        }
    }

}
