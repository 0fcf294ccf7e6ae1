/*
 * xUnit tests of program-wide behaviour: the help text, the delay verb and argument conversion,
 * each run as a child process through Jtool.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using CommandLine;
using Xunit;

namespace jtool.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void Help_lists_every_verb_and_a_verbs_options()
        {
            using var jtool = new Jtool();
            // Reflection calls the non-public static LoadVerbs of jtool.Program to get the verb
            // types, each read through its VerbAttribute.
            var loadVerbs = Assembly.Load("jtool").GetType("jtool.Program").GetMethod("LoadVerbs", BindingFlags.NonPublic | BindingFlags.Static);
            var verbs = ((Type[])loadVerbs.Invoke(null, null)).Select(t => t.GetCustomAttribute<VerbAttribute>()).ToList();
            var help = jtool.Run("--help");
            Assert.Equal(0, help.Exit);
            Assert.Equal(38, verbs.Count);
            // CommandLine writes help to stderr; each verb must appear as a new line, two spaces,
            // its name, whitespace and its escaped help text.
            Assert.All(verbs, verb => Assert.Matches(@"\n  " + verb.Name + @"\s+" + Regex.Escape(verb.HelpText), help.Err));
            var eewrite = jtool.Run("help", "eewrite");
            Assert.Contains("-p, --pagesize", eewrite.Err);
            Assert.Contains("需要写入的数据(数组).", eewrite.Err);
        }

        [Fact]
        public void Delay_waits_and_clamps_a_negative_delay_to_zero()
        {
            using var jtool = new Jtool();
            var clock = Stopwatch.StartNew();
            var delay = jtool.Run("delay", "300");
            Assert.True(clock.ElapsedMilliseconds >= 300);
            Assert.Equal((0, "延时300ms [OK]\n"), (delay.Exit, delay.Out));
            // A negative delay is clamped to zero and still exits with 0.
            var negative = jtool.Run("delay", "-5");
            Assert.Equal((0, "延时0ms [OK]\n"), (negative.Exit, negative.Out));
        }

        [Fact]
        public void A_channel_that_is_no_number_fails_before_any_device_is_opened()
        {
            using var jtool = new Jtool();
            Assert.Equal((1, "参数转换失败 [Fail]\n", ""), jtool.Run("ior"));
            // ID 99 matches no adapter, yet the conversion error is what is printed, so parsing
            // the channel comes before opening the device.
            Assert.Equal((1, "参数转换失败 [Fail]\n", ""), jtool.Run("ior", "-i", "99", "0xZZ"));
        }
    }
}
