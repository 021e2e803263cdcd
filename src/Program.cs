/*
 * Restarts Flightplan Visualizer once a named process has exited. Main checks for exactly one
 * non-empty argument, polls until no process with that name remains, then launches the executable
 * found beside this one. Any failure sets the shared WaitForUserInput flag, so the console stays
 * open until ENTER is pressed.
 */
using System;
using System.Reflection;
using System.IO;
using System.Threading;

namespace FVReboot
{
    class Program
    {
        static bool WaitForUserInput = false;


        static bool WaitForFVShutdown(string processName)
        {
            int pollCount          = 0;
            bool FV_still_running  = true;

            // Polls at most 240 times, sleeping 500 ms between checks, so the wait lasts about two
            // minutes; it skips the sleep after the last poll. For example, if the process is gone
            // on the third poll, this returns true after about one second.
            while (FV_still_running == true && pollCount < 240)
            {
                pollCount++;
                FV_still_running = System.Diagnostics.Process.GetProcessesByName(processName).Length > 0;
                if (FV_still_running == true && pollCount < 240)
                {
                    Thread.Sleep(500);
                }
            }

            return FV_still_running == false;
        }


        static void StartFlightplanVisualizer()
        {
            // Get path to directory of executing assembly, to construct full path to FlightplanVisualizer.exe or GMaptest.exe
            string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string FV_name = "FlightplanVisualizer.exe";
            string FV_testing = "GMapTest.exe";
            string FV_path = Path.Combine(path, FV_name);
            string FV_testing_path = Path.Combine(path, FV_testing);
            // Falls back to GMapTest.exe only when FlightplanVisualizer.exe is absent; if neither
            // exists, the missing FlightplanVisualizer path is reported.
            if (!File.Exists(FV_path) && File.Exists(FV_testing_path))
            {
                FV_path = FV_testing_path;
            }

            if (File.Exists(FV_path))
            {
                System.Diagnostics.Process.Start(FV_path);
                Console.WriteLine("Started Flightplan Visualizer !!!");
            }
            else
            {
                Console.WriteLine("Unable to start Flightplan Visualizer as EXE-file: " + FV_path);
                WaitForUserInput = true;
            }
        }


        private static bool ArgumentsAreOK(string[] args)
        {
            // The single argument is the process name passed to GetProcessesByName.
            return args.Length == 1 && !String.IsNullOrEmpty(args[0]);
        }


        static void Main(string[] args)
        {
            if (ArgumentsAreOK(args))
            {
                Console.WriteLine("Wait for Flightplan Visualizer to stop");
                if (WaitForFVShutdown(args[0]))
                {
                    StartFlightplanVisualizer();
                }
                else
                {
                    Console.WriteLine("Timed out waiting for Flightplan Visualizer to stop running !!!");
                    WaitForUserInput = true;
                }
            }
            else
            {
                Console.WriteLine("Arguments for FVReboot are wrong !!!");
                WaitForUserInput = true;
            }

            if (WaitForUserInput)
            {
                Console.WriteLine();
                Console.WriteLine("Press ENTER to close this window");
                Console.ReadLine();
            }
        }
    }
}
