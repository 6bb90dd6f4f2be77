/*
 * Runs the built program under mono with the start argument and checks that it waits about 45
 * seconds, exits with code 0 and leaves the helper running. The range of 44 to 90 seconds allows
 * for start-up time and matches the exit timeout.
 */
using System;
using System.Diagnostics;
using Xunit;

namespace changeScreen_conf.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void AnArgumentStartsTheHelperAfter45Seconds()
        {
            Form1Tests.EndHelpers();
            Stopwatch watch = Stopwatch.StartNew();
            System.Diagnostics.Process program = System.Diagnostics.Process.Start("mono", "\"" + typeof(Form1).Assembly.Location + "\" start");
            Assert.True(program.WaitForExit(90000));
            Assert.InRange(watch.Elapsed.TotalSeconds, 44, 90);
            Assert.Equal(0, program.ExitCode);
            Assert.True(Form1Tests.HelperRunning());
            Form1Tests.EndHelpers();
        }
    }
}
