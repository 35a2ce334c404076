// Stand-in for the update installer on the web site. The start command builds it into
// ConanStatsSetup.exe, which the update form downloads and starts; it only says so.
class ConanStatsSetup
{
    static void Main()
    {
        System.Console.WriteLine("Update installer stand-in: Conan Stats 1.0.1.0 would be installed now");
    }
}
