/*
 * xUnit tests that start the jtool program once per command through Jtool.Run and compare its exit
 * code, standard output and standard error with exact strings. Tests prepare input by appending
 * key=value lines, such as i2c.slaves, to the instance's state file, and later runs read those
 * lines. Each test builds its own Jtool, so every test starts from an empty state file that is
 * deleted at the end. Within a test the order of runs matters, because each read checks bytes left
 * by an earlier write.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace jtool.Tests
{
    // The JI2C jobs, run through the program against the stand-in, whose bus answers at A0 when new.
    public class Ji2cTests
    {
        [Fact]
        public void I2cscan_lists_the_answering_addresses_and_with_s_as_7_bit()
        {
            using var jtool = new Jtool();
            // A fresh state answers only at A0, so the count is 1; the tuple is exit code, stdout
            // and stderr.
            Assert.Equal((0, "扫描I2C从机地址 [1个]\n------------------------------------\nA0\n", ""), jtool.Run("i2cscan"));
            // The appended line sets the answering addresses to 30 and A0, as the next scan's
            // count of 2 shows.
            File.AppendAllText(jtool.State, "i2c.slaves=30 A0\n");
            Assert.Equal("扫描I2C从机地址 [2个]\n------------------------------------\n30 A0\n", jtool.Run("i2cscan").Out);
            // With -s each address is printed as its 7-bit form, one bit right: 0x30 gives 0x18
            // and 0xA0 gives 0x50.
            Assert.Equal("扫描I2C从机地址 [2个]\n------------------------------------\n18 50\n", jtool.Run("i2cscan", "-s").Out);
        }

        [Fact]
        public void I2cread_reads_back_what_i2cwrite_wrote_after_its_delays()
        {
            using var jtool = new Jtool();
            // The 7-bit address 50 is A0 shifted left by one, so these bytes land where the read
            // below looks; 0x03 shows that data bytes accept a 0x prefix.
            Assert.Equal(0, jtool.Run("i2cwrite", "-s", "50", "0010", "01", "02", "0x03").Exit);
            var clock = Stopwatch.StartNew();
            // Four bytes are asked for but only three were written, so the fourth reads back as
            // FF.
            Assert.Equal((0, "01 02 03 FF\n", ""), jtool.Run("i2cread", "-d", "100", "-D", "100", "A0", "0x0010", "4"));
            // The -d and -D delays of 100 ms each make the run last at least 200 ms; only this
            // lower bound is checked.
            Assert.True(clock.ElapsedMilliseconds >= 200);
        }

        [Fact]
        public void Register_addresses_are_none_or_as_wide_as_their_hex_digits()
        {
            using var jtool = new Jtool();
            jtool.Run("i2cwrite", "A0", "0110", "BB", "CC");
            // The eight hex digits form a four-byte address whose value is still 0x0110, so the
            // read returns the first written byte.
            Assert.Equal("BB\n", jtool.Run("i2cread", "A0", "00000110", "1").Out);
            // With none, no register address is sent, and the read returns CC, the byte after the
            // BB just read.
            Assert.Equal("CC\n", jtool.Run("i2cread", "A0", "none", "1").Out);
            // Two hex digits form a one-byte address 0x10, which was never written, so it reads
            // FF.
            Assert.Equal("FF\n", jtool.Run("i2cread", "A0", "10", "1").Out);
        }

        [Fact]
        public void I2cread_checks_its_ranges_and_a_silent_address_fails()
        {
            using var jtool = new Jtool();
            // A -d of 101 is rejected, while the earlier test accepted 100.
            Assert.Equal((1, "参数错误：参数超出范围 [Fail]\n", ""), jtool.Run("i2cread", "-d", "101", "A0", "00", "1"));
            Assert.Equal((1, "参数错误：参数超出范围 [Fail]\n", ""), jtool.Run("i2cread", "-D", "-1", "A0", "00", "1"));
            Assert.Equal((1, "参数错误：参数超出范围 [Fail]\n", ""), jtool.Run("i2cread", "A0", "00", "1025"));
            // A2 is not in the answering list, so the range check passes but the transfer fails.
            Assert.Equal((1, "执行失败 [Fail]\n", ""), jtool.Run("i2cread", "A2", "00", "1"));
        }

        [Fact]
        public void Eeread_reads_back_what_eewrite_wrote_across_a_page_and_with_b_across_a_block()
        {
            using var jtool = new Jtool();
            // Both A0 and A8 must answer for a write with -b to continue into the second device.
            File.AppendAllText(jtool.State, "i2c.slaves=A0 A8\n");
            // Page size 8 makes the five bytes at 0x0006 cross the page edge at 0x0008: 11 and 22
            // go before it, 33, 44 and 55 after it.
            Assert.Equal(0, jtool.Run("eewrite", "-p", "8", "A0", "0006", "11", "22", "33", "44", "55").Exit);
            // Reading from 0x0005 shows the bytes contiguous, with FF on both sides where nothing
            // was written.
            Assert.Equal((0, "FF 11 22 33 44 55 FF\n", ""), jtool.Run("eeread", "A0", "0005", "7"));
            Assert.Equal("33 44\n", jtool.Run("i2cread", "A0", "0008", "2").Out);
            // With -b, 66 and 77 fill 0xFFFE and 0xFFFF, and 88 continues at register 0000 of the
            // next device, A0 plus 8, which is A8.
            Assert.Equal(0, jtool.Run("eewrite", "-b", "-p", "8", "A0", "FFFE", "66", "77", "88").Exit);
            Assert.Equal("88 FF\n", jtool.Run("eeread", "A8", "0000", "2").Out);
            // Reading with -b from A0 follows the same path across into A8, so all three bytes
            // come back.
            Assert.Equal("66 77 88\n", jtool.Run("eeread", "-b", "A0", "FFFE", "3").Out);
        }

        [Fact]
        public void Eeprom_takes_one_or_two_byte_register_addresses()
        {
            using var jtool = new Jtool();
            // The six hex digits make a three-byte register address, which the eeprom commands
            // refuse.
            Assert.Equal((1, "请输入1字节或两字节的寄存器地址 [Fail]\n", ""), jtool.Run("eewrite", "-p", "8", "A0", "123456", "11"));
        }

        [Fact]
        public void Eewritef_writes_a_file_and_eereadf_reads_into_the_folder()
        {
            using var jtool = new Jtool();
            string folder = Directory.CreateTempSubdirectory().FullName;
            string file = Path.Combine(folder, "in.bin");
            // The data mixes edge values 00, 7F, 80, FE and FF so that any sign or truncation
            // change in the byte path would show.
            byte[] data = { 0x00, 0x01, 0x7F, 0x80, 0xFE, 0xFF, 0x55, 0xAA, 0x12, 0x34 };
            File.WriteAllBytes(file, data);
            Assert.Equal((0, "", ""), jtool.Run("eewritef", "-p", "8", "A0", "0010", file));
            // Neither file command prints anything on success; eereadf writes its bytes to
            // eeread.bin in the folder it is given.
            Assert.Equal((0, "", ""), jtool.Run("eereadf", "A0", "0010", "10", folder));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "eeread.bin")));
            File.AppendAllText(jtool.State, "i2c.slaves=A0 A8\n");
            // Ten bytes at 0xFFFC put four bytes (00 01 7F 80) at the top of A0 and the remaining
            // six at A8 from 0000, which the next line checks.
            Assert.Equal((0, "", ""), jtool.Run("eewritef", "-b", "-p", "8", "A0", "FFFC", file));
            Assert.Equal("FE FF 55 AA 12 34\n", jtool.Run("eeread", "A8", "0000", "6").Out);
            Assert.Equal((0, "", ""), jtool.Run("eereadf", "-b", "A0", "FFFC", "10", folder));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "eeread.bin")));
            Assert.Equal((1, "文件路径错误，文件未找到 [Fail]\n", ""), jtool.Run("eewritef", "-p", "8", "A0", "0010", file + ".none"));
            // The path names no folder, so eereadf fails with its folder error rather than the
            // file error.
            Assert.Equal((1, "文件夹路径错误，文件夹未找到 [Fail]\n", ""), jtool.Run("eereadf", "A0", "0010", "10", file + ".none"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Ji2c_settings_are_stored_and_a_new_id_is_the_one_opened()
        {
            using var jtool = new Jtool();
            foreach (var verb in new[] { "ji2cvcc 2", "ji2cvio 1", "ji2cspd 4", "ji2chard 3.0", "ji2cid 9" })
            {
                // Each verb string is split on its single space into the argument list.
                Assert.Equal(0, jtool.Run(verb.Split(' ')).Exit);
            }
            Assert.Contains("JI2C  SN:JI2C0001  ID:9  HW:3.0\n", jtool.Run("scan").Out);
            // Only a superset is required, so the state file may hold other lines as well; the
            // hardware version is not among the keys checked.
            Assert.Superset(new HashSet<string> { "ji2c.id=9", "ji2c.vcc=2", "ji2c.vio=1", "ji2c.speed=4" }, File.ReadAllLines(jtool.State).ToHashSet());
            // After ji2cid 9, -i 9 finds and opens the adapter.
            Assert.Equal(0, jtool.Run("i2cscan", "-i", "9").Exit);
            // ji2cspd accepted 4 above but refuses 5, giving the generic failure.
            Assert.Equal((1, "执行失败 [Fail]\n", ""), jtool.Run("ji2cspd", "-i", "9", "5"));
        }

        [Fact]
        public void Ji2c_bootloader_refuses_work_until_a_reboot()
        {
            using var jtool = new Jtool();
            Assert.Equal(0, jtool.Run("ji2cinboot").Exit);
            // In bootloader mode scan appends boot to the adapter's line.
            Assert.Contains("JI2C  SN:JI2C0001  ID:0  HW:1.0  boot\n", jtool.Run("scan").Out);
            Assert.Equal((1, "执行失败 [Fail]\n", ""), jtool.Run("i2cscan"));
            Assert.Equal(0, jtool.Run("ji2creboot").Exit);
            // After ji2creboot the same scan that failed succeeds again.
            Assert.Equal(0, jtool.Run("i2cscan").Exit);
        }
    }
}
