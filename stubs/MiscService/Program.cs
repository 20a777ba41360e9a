// Stand-in for the MiscService server: hosts it at the URL given as the argument until stopped.
using System;
using System.IO;
using System.Threading;

namespace SyteVia.Stubs.MiscService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "applications.txt");
            MiscService.Open(args[0], dataFile);
            Console.WriteLine("MiscService stand-in listening at " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
