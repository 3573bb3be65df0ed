// Stand-in for the lxnet native network library's manager (lxnet.lxnet_manager): only the console
// helpers the game calls. The native library prints to a console window on Windows hosts.
using System;

namespace lxnet
{
    public static class lxnet_manager
    {
        public static bool IsWindows()
        {
            return OperatingSystem.IsWindows();
        }

        public static void PrintConsoleLog(string str)
        {
            Console.Out.WriteLine(str);
        }

        public static void PrintConsoleError(string str)
        {
            Console.Error.WriteLine(str);
        }
    }
}
