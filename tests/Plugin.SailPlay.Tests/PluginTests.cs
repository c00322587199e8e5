/*
 * Checks the plug-in's start and stop as the host sees them, through the two registered buttons
 * and the log lines. Also checks that the global Serilog logger, once the plug-in is running,
 * writes each level to the host log with its level prefix.
 */
using System;
using System.Linq;
using Serilog;
using Xunit;

namespace Plugin.SailPlay.Tests
{
    public class PluginTests : HostTest
    {
        [Fact]
        public void StartRegistersButtonsAndStopRemovesThem()
        {
            Assert.StartsWith("WARN Start project:", HostLog.Lines.Single(line => line.Contains("Start project")));
            Assert.Equal(2, Host.Buttons.Count);

            // HostTest.Dispose calls Dispose again after this test, so the plug-in has to tolerate
            // being disposed twice.
            Plugin.Dispose();

            Assert.Empty(Host.Buttons);
            Assert.Equal("INFO Plugin stopped.", HostLog.Lines.Last());
        }

        [Fact]
        public void IikoSinkRoutesEachLevelToItsHostLogCall()
        {
            Log.Error(new InvalidOperationException("broken"), "with exception");
            Log.Error("error");
            Log.Information("information");
            Log.Warning("warning");

            // Only the last four lines are examined, because the plug-in's own start-up lines come
            // before them in the same log.
            var lines = HostLog.Lines.Skip(HostLog.Lines.Count - 4).ToList();
            Assert.StartsWith("ERROR with exception System.InvalidOperationException: broken", lines[0]);
            Assert.Equal(new[] { "ERROR error", "INFO information", "WARN warning" }, lines.Skip(1));
        }
    }
}
