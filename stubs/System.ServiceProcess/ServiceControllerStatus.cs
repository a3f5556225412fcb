// Stand-in for the framework's ServiceControllerStatus, numbered as the framework numbers it, with
// the members that ServiceWatchdog uses.
namespace System.ServiceProcess
{
	public enum ServiceControllerStatus
	{
		Stopped = 1,
		StartPending = 2,
		StopPending = 3,
		Running = 4,
		PausePending = 6,
		Paused = 7
	}
}
