/*
 * Runs one service command from the first argument, but only when no other process runs from the
 * same executable path. ProcessCommand takes one status snapshot and starts, stops or restarts the
 * service from it. Restart rewrites the command to stop, recurses, then to start and recurses
 * again. A start or restart ends by launching a tray executable, and every path exits with code 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using Belrabex.Utilities;
using log4net;

namespace ServiceWatchdog
{
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			try
			{
				// Counts processes, including this one, whose main module path matches this
				// executable's path, ignoring case.
				int num = 0;
				Program.SetupLogging();
				Process currentProcess = Process.GetCurrentProcess();
				Process[] processes = Process.GetProcesses();
				for (int i = 0; i < processes.Length; i++)
				{
					try
					{
						// Reading MainModule of another process can throw, for example without
						// access rights; such a process is logged and left uncounted.
						if (processes[i].MainModule != null && (currentProcess != null && currentProcess.MainModule != null) && processes[i].MainModule.FileName.ToUpper().Equals(currentProcess.MainModule.FileName.ToUpper()))
						{
							num++;
						}
					}
					catch (Exception ex)
					{
						Program.Log.Debug("Inner exception: " + processes[i].ProcessName, ex);
					}
				}
				// This process counts itself, so a total of 1 means no other copy is running; with
				// 2 or more nothing is done.
				if (num <= 1)
				{
					Program.Log.Debug("Starting service control panel interface...");
					ServiceController serviceController = new ServiceController("AlvelioService");
					// The value is unused; reading Status queries the service, so one that cannot
					// be opened throws into the outer catch.
					ServiceControllerStatus status = serviceController.Status;
					if (args.Length > 0)
					{
						Program.ServiceCommand serviceCommand = new Program.ServiceCommand();
						serviceCommand.SetCommand(args[0]);
						serviceCommand.SetController(serviceController);
						Program.ProcessCommand(serviceCommand);
					}
				}
			}
			catch (Exception ex2)
			{
				Program.Log.Debug("Main: ", ex2);
			}
			// Exit code is 0 whether or not the command succeeded.
			Environment.Exit(0);
		}

		private static void SetupLogging()
		{
			try
			{
				Log4NetSetup.Setup("Alvelio.Log", false);
			}
			catch (Exception ex)
			{
				Program.Log.Error("SetupLogging: ", ex);
			}
		}

		private static void ProcessCommand(Program.ServiceCommand serviceCommand)
		{
			if (serviceCommand == null)
			{
				Environment.Exit(0);
			}
			try
			{
				// One snapshot drives every decision below; later states are only observed through
				// WaitForStatus.
				ServiceControllerStatus status = serviceCommand.GetController().Status;
				string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
				ProcessStartInfo startInfo = new ProcessStartInfo
				{
					FileName = folderPath + "\\net.exe",
					UseShellExecute = false,
					CreateNoWindow = true,
					Verb = "runas"
				};
				string text;
				// A null command makes ToLower throw into the final catch; an unknown command
				// matches no branch and does nothing.
				if ((text = serviceCommand.GetCommand().ToLower()) != null)
				{
					if (!(text == "start"))
					{
						if (!(text == "stop"))
						{
							// Each recursive call takes its own fresh snapshot, so the start half
							// sees the state the stop half left.
							if (text == "restart")
							{
								Program.Log.Debug("starting..");
								serviceCommand.SetCommand("stop");
								Program.ProcessCommand(serviceCommand);
								serviceCommand.SetCommand("start");
								Program.ProcessCommand(serviceCommand);
								Program.Log.Debug("finished");
							}
						}
						else
						{
							Program.Log.Debug("stopping ..");
							// A Running snapshot only logs; a StartPending one waits for Running
							// first, so Stop below acts on a started service.
							if (status.Equals(ServiceControllerStatus.Running))
							{
								Program.Log.Debug("already running, skipping start .. ");
							}
							else if (status.Equals(ServiceControllerStatus.StartPending))
							{
								Program.Log.Debug("waiting for service to start .. ");
								serviceCommand.GetController().WaitForStatus(ServiceControllerStatus.Running);
							}
							// A Stopped snapshot skips Stop, which would otherwise throw on an
							// already stopped service. A StopPending one skips Stop too, and only waits.
							if (!status.Equals(ServiceControllerStatus.Stopped))
							{
								if (!status.Equals(ServiceControllerStatus.StopPending))
								{
									serviceCommand.GetController().Stop();
								}
								serviceCommand.GetController().WaitForStatus(ServiceControllerStatus.Stopped);
							}
							Program.Log.Debug("stopped.");
						}
					}
					else
					{
						Program.Log.Debug("restarting...");
						// Stopped and Paused need no waiting; pending states are waited out so the
						// calls below act on a settled service.
						if (status.Equals(ServiceControllerStatus.Stopped) || status.Equals(ServiceControllerStatus.Paused))
						{
							Program.Log.Debug("already stopped, skipping stop .. ");
						}
						else if (status.Equals(ServiceControllerStatus.StopPending))
						{
							Program.Log.Debug("waiting for service to stop .. ");
							serviceCommand.GetController().WaitForStatus(ServiceControllerStatus.Stopped);
						}
						else if (status.Equals(ServiceControllerStatus.PausePending))
						{
							Program.Log.Debug("waiting for service to pause .. ");
							serviceCommand.GetController().WaitForStatus(ServiceControllerStatus.Paused);
						}
						// Every snapshot other than Running waits for Running: a paused service is
						// continued, a start-pending one only waited for, and any other one started.
						// WaitForStatus has no timeout, so a service that never reaches Running
						// blocks here.
						if (!status.Equals(ServiceControllerStatus.Running))
						{
							if (status.Equals(ServiceControllerStatus.Paused) || status.Equals(ServiceControllerStatus.PausePending))
							{
								serviceCommand.GetController().Continue();
							}
							else if (!status.Equals(ServiceControllerStatus.StartPending))
							{
								serviceCommand.GetController().Start();
							}
							serviceCommand.GetController().WaitForStatus(ServiceControllerStatus.Running);
						}
						Program.Log.Debug("restarted");
						// Runs after every start, including the start half of a restart.
						Program.StartTrayProcess("/Alvelio_Service");
					}
				}
			}
			catch (Exception ex)
			{
				Program.Log.Debug("processThread: " + ex.ToString());
			}
		}

		/// <summary>
		/// Launches the tray executable beside this assembly with the given arguments; errors are
		/// logged and swallowed.
		/// </summary>
		private static void StartTrayProcess(string arguments)
		{
			try
			{
				string osName = Program.GetOSName();
				// Shell execute is on only when GetOSName returns XP or 2003; Verb runas takes
				// effect only with shell execute, so elsewhere no elevation is requested.
				bool useShellExecute = osName.ToLower().Equals("xp") || osName.ToLower().Equals("2003");
				try
				{
					string trayPath = Program.GetAssemblyDirectory() + "\\Setup_HEPtray.exe";
					ProcessStartInfo startInfo = new ProcessStartInfo
					{
						FileName = trayPath,
						Arguments = arguments,
						UseShellExecute = useShellExecute,
						Verb = "runas"
					};
					using (Process.Start(startInfo))
					{
						Program.Log.Debug("startTrayProcess: " + trayPath);
					}
				}
				catch (Exception ex)
				{
					Program.Log.Debug("startTrayProcess", ex);
				}
			}
			catch (Exception ex2)
			{
				Program.Log.Debug("startTrayProcess: ", ex2);
			}
		}

		/// <summary>
		/// Maps Environment.OSVersion to a short Windows name, or empty when nothing matches; for
		/// example NT 6.1 gives 7, NT 5.2 gives XP, and NT 10.0 gives an empty string.
		/// </summary>
		private static string GetOSName()
		{
			OperatingSystem oSVersion = Environment.OSVersion;
			Version version = oSVersion.Version;
			string text = string.Empty;
			if (oSVersion.Platform == PlatformID.Win32Windows)
			{
				switch (version.Minor)
				{
				case 0:
					text = "95";
					break;
				case 10:
					text = ((version.Build == 2222) ? "98SE" : "98");
					break;
				case 90:
					text = "Me";
					break;
				}
			}
			else if (oSVersion.Platform == PlatformID.Win32NT)
			{
				switch (version.Major)
				{
				case 3:
					text = "NT 3.51";
					break;
				case 4:
					text = "NT 4.0";
					break;
				case 5:
					text = ((version.Minor == 0) ? "2000" : "XP");
					break;
				case 6:
					// Every 6.x minor other than 0 maps to 7, so 6.2 and 6.3 also give 7.
					text = ((version.Minor == 0) ? "Vista" : "7");
					break;
				}
			}
			return text;
		}

		private static string GetAssemblyDirectory()
		{
			return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		}

		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Mutable holder shared by reference; restart rewrites its command in place, so afterwards
		/// it holds start.
		/// </summary>
		internal class ServiceCommand
		{
			public string GetCommand()
			{
				return this.command;
			}

			public void SetCommand(string command)
			{
				this.command = command;
			}

			public ServiceController GetController()
			{
				return this.controller;
			}

			public void SetController(ServiceController controller)
			{
				this.controller = controller;
			}

			private string command;

			private ServiceController controller;
		}
	}
}
