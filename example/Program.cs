// The host's part: registers the scenes and runs the loop (filled in with the scenes below).
using System;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- <guion id>");
            return 2;
        }
    }
}
