/*
 * Passes the first three arguments to a wrapper and prints MessageBoxShow's result for the fourth.
 */
using System;
using XeTResouceReader;

class Program
{
    static void Main(string[] args)
    {
        using (var wrapper = new ResopXeTWrapper(args[0], args[1], args[2]))
            Console.WriteLine(wrapper.MessageBoxShow(IntPtr.Zero, uint.Parse(args[3])));
    }
}
