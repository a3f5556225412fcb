using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace Belrabex.Utilities
{
	/// <summary>
	/// Sends every log4net message from Debug up to one file, named relative to the executable's
	/// folder.
	/// </summary>
	public static class Log4NetSetup
	{
		public static void Setup(string fileName, bool append)
		{
			PatternLayout layout = new PatternLayout("%date %-5level %logger - %message%newline");
			layout.ActivateOptions();
			FileAppender appender = new FileAppender
			{
				File = fileName,
				AppendToFile = append,
				Layout = layout
			};
			appender.ActivateOptions();
			BasicConfigurator.Configure(appender);
		}
	}
}
