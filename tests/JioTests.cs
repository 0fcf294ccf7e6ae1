/*
 * xUnit tests that run each JIO command through Jtool.Run and check either its printed output or
 * the key=value lines it leaves in the state file, such as jio.N.level, jio.N.mode and
 * jio.N.pulsefreq. Inputs such as pin levels, capture values and ADC readings are given by
 * appending in.N, cap.* and adc.N lines before the reading command runs. Each test gets a fresh
 * state file, so defaults such as ID 0 and HW 1.0 hold at the start. Several assertions compare
 * whole sequences of state lines, so they depend on the order in which the file lists its keys.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace jtool.Tests
{
    // The JIO jobs, run through the program against the stand-in; what a command leaves is read from the stand-in's state file.
    public class JioTests
    {
        [Fact]
        public void Scan_lists_both_adapters()
        {
            using var jtool = new Jtool();
            var scan = jtool.Run("scan");
            Assert.Equal(0, scan.Exit);
            // Both adapters appear with their default ID 0 and HW 1.0, JI2C before JIO.
            Assert.Equal("扫描jtool设备 [2个]\n------------------------------------\nJI2C  SN:JI2C0001  ID:0  HW:1.0\nJIO  SN:JIO00001  ID:0  HW:1.0\n", scan.Out);
        }

        [Fact]
        public void Ioh_iol_and_iow_drive_outputs()
        {
            using var jtool = new Jtool();
            Assert.Equal(0, jtool.Run("ioh", "3").Exit);
            // Mask 0x300 selects channels 8 and 9; value 0x100 sets bit 8 only, so channel 8 goes
            // high and channel 9 goes low.
            Assert.Equal(0, jtool.Run("iow", "-m", "0x300", "0x100").Exit);
            Assert.Contains("jio.3.level=1", File.ReadAllLines(jtool.State));
            Assert.Contains("jio.8.level=1", File.ReadAllLines(jtool.State));
            // Channel 9 is recorded with mode 2 but without a high level line.
            Assert.Contains("jio.9.mode=2", File.ReadAllLines(jtool.State));
            Assert.DoesNotContain("jio.9.level=1", File.ReadAllLines(jtool.State));
            Assert.Equal(0, jtool.Run("iol", "3").Exit);
            Assert.Equal(0, jtool.Run("iol", "-m", "0x100").Exit);
            // Driving low removes a channel's level line instead of writing 0, so after both iol
            // calls no level line is left.
            Assert.DoesNotContain(File.ReadAllLines(jtool.State), line => line.Contains(".level="));
        }

        [Fact]
        public void Channels_are_numbers_and_with_m_hex_or_decimal_masks()
        {
            using var jtool = new Jtool();
            // The plain argument is channel 5.
            jtool.Run("ioh", "5");
            // 0x5 is a hex mask for bits 0 and 2.
            jtool.Run("ioh", "-m", "0x5");
            // 10 without a prefix is read as decimal, binary 1010, which selects channels 1 and 3.
            jtool.Run("ioh", "-m", "10");
            var high = File.ReadAllLines(jtool.State).Where(line => line.EndsWith(".level=1"));
            // The expected order is ascending by channel, so the check relies on the state file
            // listing the lines in that order.
            Assert.Equal(new[] { "jio.0.level=1", "jio.1.level=1", "jio.2.level=1", "jio.3.level=1", "jio.5.level=1" }, high);
        }

        [Fact]
        public void Ior_reads_the_levels_applied()
        {
            using var jtool = new Jtool();
            // With no in.2 line the input reads 0.
            Assert.Equal((0, "0\n"), (jtool.Run("ior", "2").Exit, jtool.Run("ior", "2").Out));
            File.AppendAllText(jtool.State, "in.2=1\nin.5=1\n");
            Assert.Equal("1\n", jtool.Run("ior", "2").Out);
            // Mask 0x2C selects channels 2, 3 and 5; channels 2 and 5 are high, giving 0x24,
            // printed as eight hex digits.
            Assert.Equal("0x00000024\n", jtool.Run("ior", "-m", "0x2C").Out);
        }

        [Fact]
        public void Pulses_start_count_and_stop()
        {
            using var jtool = new Jtool();
            // Without a count, channel 3 pulses continuously, which the state records as
            // pulsecnt=-1.
            Assert.Equal(0, jtool.Run("pulseon", "3", "1000").Exit);
            // Mask 0xC0 selects channels 6 and 7; only channel 7's lines are checked, with 5
            // pulses at 200.
            Assert.Equal(0, jtool.Run("pulsecnt", "-m", "0xC0", "5", "200").Exit);
            var state = File.ReadAllLines(jtool.State);
            Assert.Contains("jio.3.pulsefreq=1000", state);
            Assert.Contains("jio.3.pulsecnt=-1", state);
            Assert.Contains("jio.7.pulsefreq=200", state);
            Assert.Contains("jio.7.pulsecnt=5", state);
            Assert.Equal(0, jtool.Run("pulseoff", "3").Exit);
            // pulseoff removes every pulse line of the channel, both frequency and count.
            Assert.DoesNotContain(File.ReadAllLines(jtool.State), line => line.StartsWith("jio.3.pulse"));
        }

        [Fact]
        public void Pwm_frequency_on_with_duty_and_off()
        {
            using var jtool = new Jtool();
            Assert.Equal(0, jtool.Run("pwmfreq", "1000").Exit);
            // Mask 0x10 selects channel 4, with duty 50.
            Assert.Equal(0, jtool.Run("pwmon", "-m", "0x10", "50").Exit);
            // The pwm frequency is one key for the whole adapter, while mode, on flag and duty are
            // stored per channel, in this order.
            Assert.Equal(new[] { "jio.pwmfreq=1000", "jio.4.mode=3", "jio.4.pwmon=1", "jio.4.duty=50" }, File.ReadAllLines(jtool.State).Where(line => line.StartsWith("jio.p") || line.StartsWith("jio.4")));
            Assert.Equal(0, jtool.Run("pwmoff", "4").Exit);
            Assert.DoesNotContain("jio.4.pwmon=1", File.ReadAllLines(jtool.State));
        }

        [Fact]
        public void Capture_gives_the_signal_on_channel_1_and_clears_its_count()
        {
            using var jtool = new Jtool();
            Assert.Equal(0, jtool.Run("capon", "1").Exit);
            File.AppendAllText(jtool.State, "cap.freq=1000\ncap.duty=30\n");
            // The one-second wait lets the count reach at least 1000 at the given 1000 Hz before
            // it is read.
            Thread.Sleep(1000);
            // The output has three lines: frequency, duty, and a count that starts at character 10
            // of the third line.
            var before = jtool.Run("capget", "1").Out.Split('\n');
            Assert.Equal(new[] { "freq: 1000", "duty: 30" }, before.Take(2));
            Assert.Equal(0, jtool.Run("capclear", "1").Exit);
            var after = jtool.Run("capget", "1").Out.Split('\n');
            Assert.InRange(uint.Parse(before[2].Substring(10)), 1000u, uint.MaxValue);
            // After capclear the count has started again, so it is below the earlier reading.
            Assert.InRange(uint.Parse(after[2].Substring(10)), 0u, uint.Parse(before[2].Substring(10)) - 1);
        }

        [Fact]
        public void Adc_rate_channels_and_readings()
        {
            using var jtool = new Jtool();
            Assert.Equal(0, jtool.Run("adcsamp", "100").Exit);
            // Mask 0x3 turns on channels 0 and 1; value 0x2 marks channel 1, which the state
            // records as diff=1.
            Assert.Equal(0, jtool.Run("adcon", "-m", "0x3", "0x2").Exit);
            File.AppendAllText(jtool.State, "adc.0=1234\nadc.1=4095\n");
            // A masked read prints 32 comma-separated values: the two set channels, then 30 zeros.
            Assert.Equal("1234, 4095" + string.Concat(Enumerable.Repeat(", 0", 30)) + "\n", jtool.Run("adcget", "-m", "0x3").Out);
            Assert.Equal("4095\n", jtool.Run("adcget", "1").Out);
            Assert.Contains("jio.1.diff=1", File.ReadAllLines(jtool.State));
            Assert.Contains("jio.adcsamp=100", File.ReadAllLines(jtool.State));
        }

        [Fact]
        public void Jio_settings_are_stored_and_a_new_id_is_the_one_opened()
        {
            using var jtool = new Jtool();
            foreach (var verb in new[] { "jiovcc 1", "jiovio 1", "jiohard 2.1", "jioid 7" })
            {
                Assert.Equal(0, jtool.Run(verb.Split(' ')).Exit);
            }
            // The new ID and hardware version show in scan; the hardware version is not checked in
            // the state file.
            Assert.Contains("JIO  SN:JIO00001  ID:7  HW:2.1\n", jtool.Run("scan").Out);
            Assert.Contains("jio.vcc=1", File.ReadAllLines(jtool.State));
            Assert.Contains("jio.vio=1", File.ReadAllLines(jtool.State));
            Assert.Equal(0, jtool.Run("ioh", "-i", "7", "1").Exit);
            // Once the ID is 7, ID 0 matches no adapter, so opening fails rather than the command.
            Assert.Equal((1, "打开设备失败 [Fail]\n", ""), jtool.Run("ioh", "-i", "0", "1"));
        }

        [Fact]
        public void Jio_bootloader_refuses_work_until_a_reboot_resets_the_channels()
        {
            using var jtool = new Jtool();
            // Channel 3 is set high first so that the reboot below has a channel state to clear.
            jtool.Run("ioh", "3");
            Assert.Equal(0, jtool.Run("jioinboot").Exit);
            Assert.Contains("JIO  SN:JIO00001  ID:0  HW:1.0  boot\n", jtool.Run("scan").Out);
            Assert.Equal((1, "执行失败 [Fail]\n", ""), jtool.Run("ioh", "3"));
            Assert.Equal(0, jtool.Run("jioreboot").Exit);
            Assert.Contains("JIO  SN:JIO00001  ID:0  HW:1.0\n", jtool.Run("scan").Out);
            // Rebooting out of the bootloader removes every jio.3 line that ioh left.
            Assert.DoesNotContain(File.ReadAllLines(jtool.State), line => line.StartsWith("jio.3."));
        }

        [Fact]
        public void Calls_the_adapter_refuses_fail()
        {
            using var jtool = new Jtool();
            // A pulse frequency of 0, a capture read with capture off, and vio 2 are each refused
            // by the adapter with the generic failure.
            foreach (var call in new[] { "pulseon 3 0", "capget 1", "jiovio 2" })
            {
                Assert.Equal((1, "执行失败 [Fail]\n", ""), jtool.Run(call.Split(' ')));
            }
        }
    }
}
