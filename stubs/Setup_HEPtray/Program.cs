// Stand-in for the product's tray program, which is not here: it appends a line with its
// arguments to Setup_HEPtray.log in the working directory, and ends.
using System;
using System.IO;

namespace Setup_HEPtray
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
			File.AppendAllText("Setup_HEPtray.log", string.Join(" ", args) + Environment.NewLine);
		}
	}
}
