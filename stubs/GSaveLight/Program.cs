// Stand-in for GSaveLight, the program that Updater installs: it says that it started, and ends.
namespace GSaveLight
{
    internal static class Program
    {
        private static void Main()
        {
            System.Console.WriteLine("GSaveLight started.");
        }
    }
}
