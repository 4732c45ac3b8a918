/*
 * Command-line check that exits 0 when a product is installed and 1 otherwise; it takes an .MSI
 * path, whose product code MsiDll reads, or a GUID string, matched against installed product
 * codes.
 */
using System;
using System.IO;

namespace MsiHelper
{
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length == 2 && args[0] == "/assertMsiFileInstalled")
			{
				if (!File.Exists(args[1]))
				{
					Console.Out.WriteLine(string.Format("File {0} does not exist.", args[1]));
					return 1;
				}
				else if (MsiDll.ProductIsInstalled(MsiDll.MsiFileProductCode(args[1])))
					return 0;
				else
					return 1;
			}
			else if (args.Length == 2 && args[0] == "/assertPackageInstalled")
			{
				try
				{
					// Parsed here only to validate the argument; a malformed GUID throws, which
					// prints usage and returns 1.
					new Guid(args[1]);
				}
				catch
				{
					EchoUsageError();
					return 1;
				}

				if (MsiDll.ProductIsInstalled(new Guid(args[1])))
					return 0;
                else
					return 1;
			}
			else
			{
				EchoUsageError();
				return 1;
			}
		}

		private static void EchoUsageError()
		{
			Console.Out.WriteLine("Error; arguments incorrect. Correct usage: \"/assertMsiFileInstalled msiFileName|/assertPackageInstalled packageGuid\"");
		}
	}
}
