// Stand-in for Windows' service manager, which this machine lacks. A service's status is the text
// of the file "<service name>.status" in the working directory; no file means Stopped. Another
// process may rewrite that file to move a pending status on.
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
	public class ServiceController
	{
		private readonly string statusFile;

		public ServiceController(string name)
		{
			this.statusFile = name + ".status";
		}

		public ServiceControllerStatus Status
		{
			get
			{
				if (!File.Exists(this.statusFile))
				{
					return ServiceControllerStatus.Stopped;
				}
				return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(this.statusFile).Trim());
			}
		}

		public void Start()
		{
			File.WriteAllText(this.statusFile, ServiceControllerStatus.Running.ToString());
		}

		public void Continue()
		{
			this.Start();
		}

		public void Stop()
		{
			File.WriteAllText(this.statusFile, ServiceControllerStatus.Stopped.ToString());
		}

		/// <summary>
		/// Polls Status until it equals the one asked for, with no timeout.
		/// </summary>
		public void WaitForStatus(ServiceControllerStatus desiredStatus)
		{
			while (this.Status != desiredStatus)
			{
				Thread.Sleep(250);
			}
		}
	}
}
