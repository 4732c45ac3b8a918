using System;
using System.Diagnostics;

namespace NsisHelper
{
    public static class NsisHelper {
        public enum NsisExitCode
        {
            // Nsis “Install” and “Uninstall” sections leaves the exitcodes to the developer and outputs:
            // Success = 0, 
            // UserCanceled = 2,
            // Unexpected uninstaller exitcode = 1 or something else
            Success = 0,
            UserCanceled = 2
        };

        /// <summary>
        /// Starts the process and returns at once; the caller owns the returned Process and decides
        /// whether to wait.
        /// </summary>
        private static Process InvokeAsync(string path, string[] args)
        {
            var installationProcess = new Process();
            var startInfo = new ProcessStartInfo(path);
            // Copy the array so quoting never alters the caller's array.
            var fixedArgs =  (string[])args.Clone();
            for (int i = 0; i < fixedArgs.Length; i++)
            {
                // Arguments holding any quote character are passed unchanged, as the caller is
                // taken to have quoted them already; so is _?=, which NSIS reads unquoted to the end.
                if(fixedArgs[i].Contains("\"") || fixedArgs[i].Contains("'") || fixedArgs[i].Contains("`") || fixedArgs[i].StartsWith("_?="))
                    continue;
                // Only arguments with spaces are wrapped, e.g. C:\My Apps becomes "C:\My Apps".
                if(fixedArgs[i].Contains(" "))
                    fixedArgs[i] = $"\"{fixedArgs[i]}\"";
            }

            startInfo.Arguments = string.Join(" ", fixedArgs);
            startInfo.RedirectStandardOutput = true;
            // Redirecting standard output requires starting the process without the shell.
            startInfo.UseShellExecute = false;
            installationProcess.StartInfo = startInfo;
            Console.WriteLine($"Executing {startInfo.FileName + " " + startInfo.Arguments}");
            installationProcess.Start();

            return installationProcess;
        }	

        public static NsisExitCode Uninstall(string path, bool silent) 
        {
            // When not silent the single empty argument joins to an empty argument string.
            using var uninstallProcess = InvokeAsync(path, new[] { silent ? "/S" : "" });

            // Output is redirected, so it is read to its end, and echoed, before waiting for the exit.
            Console.Out.Write(uninstallProcess.StandardOutput.ReadToEnd());

            uninstallProcess.WaitForExit();

            // Any exit code other than 0 or 2 raises an exception.
            switch (uninstallProcess.ExitCode)
            {
                case (int)NsisExitCode.Success:     
                    return NsisExitCode.Success;
                case (int)NsisExitCode.UserCanceled:
                    return NsisExitCode.UserCanceled;
                default:
                    throw new Exception("Unexpected uninstaller exit code.");
            }
        }
            
        public static NsisExitCode Install(string path, bool silent) 
        {
            using var installProcess = InvokeAsync(path, new[] { silent ? "/S" : "" });

            Console.Out.Write(installProcess.StandardOutput.ReadToEnd());

            installProcess.WaitForExit();

            switch (installProcess.ExitCode)
            {
                case (int)NsisExitCode.Success:     
                    return NsisExitCode.Success;
                case (int)NsisExitCode.UserCanceled:
                    return NsisExitCode.UserCanceled;
                default:
                    throw new Exception("Unexpected uninstaller exit code.");
            }
        }
        
        public static Process InstallAsync(string path, bool silent, string[] extraArgs)
        {
            var args = new string[2 + extraArgs.Length];
            // The first element carries the optional silent flag, extra arguments follow in order,
            // and the _?= option with the path comes last, as NSIS requires.
            args[0] = silent ? "/S" : "";
            for(int i = 0; i < extraArgs.Length; i++)
                args[1 + i] = extraArgs[i];
            args[1 + extraArgs.Length] = "_?=" + path;
            return InvokeAsync(path, args);
        }
    }
}
