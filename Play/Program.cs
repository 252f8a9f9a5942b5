using System;

namespace Play
{
    // The start: boots the game on the stand-in engine to the first playable screen (exit 0), or exits 1 if the boot stalls.
    public static class Program
    {
        public static int Main(string[] args)
        {
            BootResult result = Boot.Run(null, Boot.DefaultMaxFrames);
            Console.WriteLine(result);
            return result.Reached ? 0 : 1;
        }
    }
}
