/*
 * Stand-in for the vendor's licence tool LS_tool (describes, checks and signs licence keys),
 * which cannot be had. As a stand-in for a licence tool must, it always refuses: it reads,
 * checks and describes no key, and exits with an error.
 */
using System;

namespace LS_tool
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.Error.WriteLine("LS_tool stand-in: licence keys are not handled here (" + string.Join(" ", args) + ").");
            return 1;
        }
    }
}
