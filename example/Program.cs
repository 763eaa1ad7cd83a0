/*
 * Runs a two-symbol parity machine over six symbols and prints its outputs. It then saves the
 * machine to a temp file, loads that file into a fresh two-by-two machine, and runs the same
 * symbols through the copy. The load result prints before the copy's outputs.
 */
using System;
using System.IO;

namespace Automat
{
    class Program
    {
        static void Main()
        {
            // A 2-symbol parity machine: the state is the parity so far, and each output is the new parity.
            DTA parity = new DTA(2, 2);
            parity.SetStateCell(0, 1, 1);
            parity.SetStateCell(1, 0, 1);
            parity.SetOutputCell(0, 1, 1);
            parity.SetOutputCell(1, 0, 1);
            parity.SetOutputCell(1, 1, 0);

            int[] symbols = { 1, 0, 1, 1, 0, 1 };
            Console.WriteLine("input:  " + string.Join(" ", symbols));
            // The cells left unset send to state 0 and output the symbol itself, so the six
            // symbols give outputs 1 1 0 1 1 0.
            Console.WriteLine("output: " + string.Join(" ", Array.ConvertAll(symbols, parity.Input)));

            string file = Path.Combine(Path.GetTempPath(), "parity.dta");
            parity.SaveToFile(file);
            DTA loaded = new DTA(2, 2);
            Console.WriteLine("loaded " + file + ": " + loaded.LoadFromFile(file));
            Console.WriteLine("output: " + string.Join(" ", Array.ConvertAll(symbols, loaded.Input)));
        }
    }
}
