using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ServiceWatchdog.Tests
{
	/// <summary>
	/// Runs the built ServiceWatchdog.exe under mono as a user does, each test in a fresh working
	/// folder. The tests share one class so they run one at a time: under Mono every Mono process,
	/// the tray stand-in too, counts as a running copy of the program.
	/// </summary>
	public class ServiceWatchdogTests : IDisposable
	{
		private static readonly string ExeDirectory = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src/bin/Debug/net48"));

		private static readonly string LogFile = Path.Combine(ExeDirectory, "Alvelio.Log");

		private readonly string workDirectory = Directory.CreateTempSubdirectory().FullName;

		private string StatusFile => Path.Combine(this.workDirectory, "AlvelioService.status");

		private string TrayLog => Path.Combine(this.workDirectory, "Setup_HEPtray.log");

		[Fact]
		public void NoArgumentWritesTheLogBesideTheExe()
		{
			File.Delete(LogFile);
			this.Run("");
			Assert.Contains("Starting service control panel interface...", File.ReadAllText(LogFile));
		}

		[Fact]
		public void StartRunsTheServiceAndLaunchesTheTray()
		{
			this.Run("start");
			Assert.Equal("Running", File.ReadAllText(this.StatusFile));
			Assert.Equal(new[] { "/Alvelio_Service" }, File.ReadAllLines(this.TrayLog));
		}

		[Fact]
		public void StopStopsTheServiceWithoutTheTray()
		{
			this.WriteStatus("Running");
			this.Run("stop");
			Assert.Equal("Stopped", File.ReadAllText(this.StatusFile));
			Assert.False(File.Exists(this.TrayLog));
		}

		[Fact]
		public void RestartStopsThenStartsAndLaunchesTheTrayOnce()
		{
			this.WriteStatus("Running");
			this.Run("restart");
			Assert.Equal("Running", File.ReadAllText(this.StatusFile));
			string log = File.ReadAllText(LogFile);
			Assert.InRange(log.IndexOf("stopped."), 0, log.IndexOf("restarted"));
			Assert.Single(File.ReadAllLines(this.TrayLog));
		}

		[Fact]
		public void UnknownWordLeavesServiceAndTrayAlone()
		{
			this.WriteStatus("Running");
			this.Run("pause");
			Assert.Equal("Running", File.ReadAllText(this.StatusFile));
			Assert.False(File.Exists(this.TrayLog));
		}

		[Fact]
		public void SecondCopyDoesNothingWhileTheFirstWaits()
		{
			this.WriteStatus("StopPending");
			using Process first = this.Start("start");
			Assert.True(WaitUntil(() => File.Exists(LogFile) && File.ReadAllText(LogFile).Contains("waiting for service to stop .. ")));
			using (Process second = this.Start("stop"))
			{
				Assert.True(second.WaitForExit(30000));
			}
			Assert.Equal("StopPending", File.ReadAllText(this.StatusFile));
			Assert.False(first.HasExited);
			this.WriteStatus("Stopped");
			Assert.True(first.WaitForExit(30000));
			Assert.True(WaitUntil(NoMonoRuns));
			Assert.Equal("Running", File.ReadAllText(this.StatusFile));
		}

		public void Dispose()
		{
			WaitUntil(NoMonoRuns);
			Directory.Delete(this.workDirectory, true);
		}

		private Process Start(string command)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo("mono")
			{
				WorkingDirectory = this.workDirectory,
				UseShellExecute = false
			};
			startInfo.ArgumentList.Add(Path.Combine(ExeDirectory, "ServiceWatchdog.exe"));
			if (command != "")
			{
				startInfo.ArgumentList.Add(command);
			}
			return Process.Start(startInfo);
		}

		/// <summary>
		/// Runs the program to its end and waits for the tray stand-in that it may have launched.
		/// </summary>
		private void Run(string command)
		{
			using (Process process = this.Start(command))
			{
				Assert.True(process.WaitForExit(30000));
			}
			Assert.True(WaitUntil(NoMonoRuns));
		}

		/// <summary>
		/// Writes the status beside the status file, then moves it over, so that a running copy never
		/// reads it half written.
		/// </summary>
		private void WriteStatus(string status)
		{
			string temporary = this.StatusFile + ".tmp";
			File.WriteAllText(temporary, status);
			File.Move(temporary, this.StatusFile, true);
		}

		private static bool NoMonoRuns()
		{
			return !Process.GetProcessesByName("mono").Concat(Process.GetProcessesByName("mono-sgen")).Any();
		}

		private static bool WaitUntil(Func<bool> condition)
		{
			for (int i = 0; i < 300 && !condition(); i++)
			{
				Thread.Sleep(100);
			}
			return condition();
		}
	}
}
