/*
 * Unit tests for DTA, a table-driven machine with one transition table and one output table. Rows
 * are states and columns are input symbols. The tests cover the default tables, editing through
 * the returned arrays, index wrapping, and rejected states and symbols. They also cover the hex
 * text format that SaveToFile writes and LoadFromFile reads. Each file test works on its own
 * uniquely named temp file and deletes it at the end.
 */
using System;
using System.IO;
using Xunit;

namespace Automat
{
    public class DTATests
    {
        // A 2-symbol parity machine: the state is the parity so far, and each output is the new parity.
        private static DTA Parity()
        {
            // Cells left unset keep their defaults, so (1,1) returns to state 0 and (0,0) outputs
            // 0.
            DTA dta = new DTA(2, 2);
            dta.SetStateCell(0, 1, 1);
            dta.SetStateCell(1, 0, 1);
            dta.SetOutputCell(0, 1, 1);
            dta.SetOutputCell(1, 0, 1);
            dta.SetOutputCell(1, 1, 0);
            return dta;
        }

        private static string TempFile()
        {
            // A fresh Guid per call keeps tests that run in parallel from sharing a file.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dta");
        }

        [Fact]
        public void CreateSendsEveryTransitionToStateZeroAndOutputsTheInputSymbol()
        {
            DTA dta = new DTA();
            // The default machine is 16 by 16, and an untouched output cell equals its symbol
            // column.
            Assert.Equal(new int[16, 16], dta.GetStateTransition());
            Assert.Equal(15, dta.GetOutputCell(3, 15));

            DTA small = new DTA(2, 3);
            Assert.Equal(new int[,] { { 0, 1 }, { 0, 1 }, { 0, 1 } }, small.GetOutput());
            Assert.Equal(3, small.GetStateTransition().GetLength(0));
        }

        [Fact]
        public void EditChangesTheLiveTablesAndTheState()
        {
            DTA dta = new DTA(2, 3);
            // The arrays come back live, so writes through them change the machine. In state 2,
            // input 1 then outputs 7 and moves to state 1.
            dta.GetStateTransition()[2, 1] = 1;
            dta.GetOutput()[2, 1] = 7;
            dta.SetCurrentState(2);
            Assert.Equal(2, dta.GetCurrentState());
            Assert.Equal(7, dta.Input(1));
            Assert.Equal(1, dta.GetCurrentState());
        }

        [Fact]
        public void CellIndicesWrapModuloTheSizes()
        {
            DTA dta = new DTA(2, 3);
            dta.SetStateCell(4, 3, 2);
            dta.SetOutputCell(5, 2, 9);
            // With 3 states and 2 symbols, (4,3) wraps to (1,1) and (5,2) to (2,0). The reads at
            // (7,5) and (2,4) wrap back to those same cells.
            Assert.Equal(2, dta.GetStateTransition()[1, 1]);
            Assert.Equal(9, dta.GetOutput()[2, 0]);
            Assert.Equal(2, dta.GetStateCell(7, 5));
            Assert.Equal(9, dta.GetOutputCell(2, 4));
        }

        [Fact]
        public void StateAtOrAboveStateSizeIsIgnored()
        {
            DTA dta = new DTA(2, 3);
            dta.SetCurrentState(2);
            dta.SetCurrentState(3);
            Assert.Equal(2, dta.GetCurrentState());
        }

        [Fact]
        public void InputGivesTheOutputOfTheCurrentStateThenAdvances()
        {
            DTA dta = Parity();
            // Trace: state 0 with input 1 outputs 1 and moves to 1. Input 0 outputs 1 and stays.
            // Input 1 outputs 0 and returns to 0. Input 1 outputs 1 and ends in state 1.
            int[] outputs = Array.ConvertAll(new[] { 1, 0, 1, 1 }, dta.Input);
            Assert.Equal(new[] { 1, 1, 0, 1 }, outputs);
            Assert.Equal(1, dta.GetCurrentState());
        }

        [Fact]
        public void SymbolAtOrAboveAltSizeGivesZeroAndKeepsTheState()
        {
            DTA dta = Parity();
            dta.SetCurrentState(1);
            // Symbol 2 is outside the two columns.
            Assert.Equal(0, dta.Input(2));
            Assert.Equal(1, dta.GetCurrentState());
        }

        [Fact]
        public void SaveWritesOneHexCharacterACellOverAnyOlderFile()
        {
            string file = TempFile();
            // The older file is longer than the save, so the exact text check shows that it was
            // fully replaced.
            File.WriteAllBytes(file, new byte[100]);
            DTA dta = new DTA(2, 3);
            dta.SetStateCell(2, 1, 2);
            dta.SetOutputCell(0, 0, 26);

            Assert.True(dta.SaveToFile(file));
            // The six transition digits come first, row by row, then the six output digits.
            Assert.Equal("000002110101", File.ReadAllText(file));
            Assert.Equal(1, dta.GetOutputCell(0, 0));
            File.Delete(file);
        }

        [Fact]
        public void LoadReadsASavedMachine()
        {
            string file = TempFile();
            Parity().SaveToFile(file);
            DTA dta = new DTA(2, 2);

            Assert.True(dta.LoadFromFile(file));
            Assert.Equal(Parity().GetStateTransition(), dta.GetStateTransition());
            Assert.Equal(Parity().GetOutput(), dta.GetOutput());

            // A transition digit at or above StateSize names no state of this machine.
            File.WriteAllText(file, "20000000");
            // Eight digits is the right length for two 2-by-2 tables, so only the out-of-range
            // digit makes this load fail.
            Assert.False(dta.LoadFromFile(file));
            dta.Input(0);
            Assert.Equal(0, dta.GetCurrentState());
            File.Delete(file);
        }

        [Fact]
        public void LoadOfAShortFileGivesFalseAndKeepsTheMachine()
        {
            string file = TempFile();
            // Seven digits is one short of the eight this machine needs.
            File.WriteAllText(file, "0000000");
            DTA dta = Parity();

            Assert.False(dta.LoadFromFile(file));
            Assert.Equal(Parity().GetStateTransition(), dta.GetStateTransition());
            Assert.Equal(Parity().GetOutput(), dta.GetOutput());
            File.Delete(file);
        }
    }
}
