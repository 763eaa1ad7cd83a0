/*
 * Runs a finite-state transducer over integer symbols. It keeps two tables indexed by [state,
 * symbol]: one gives the next state and one gives the emitted value. Input reads the output for
 * the current state, then moves to the next state. Single cells can be edited with indices wrapped
 * by modulo. Both tables are stored as text with one hex character per cell, row by row, all
 * transitions before all outputs.
 */
using System;
using System.Text;
using System.IO;

namespace Automat
{
    public class DTA
    {
        private int[] input;
        private int curState;
        private int[,] stateTransition;
        private int[,] output;

        /// <summary>
        /// Dimensions of both tables. The constructor overwrites these defaults, and every index
        /// wrap and file loop uses them.
        /// </summary>
        private int AltSize = 16, StateSize = 16;

        /// <summary>
        /// By default every transition leads to state 0 and every output equals its input symbol,
        /// so a fresh machine echoes symbols and stays in state 0.
        /// </summary>
        public DTA(int insize = 16, int ssize = 16)
        {
            AltSize = insize;
            StateSize = ssize;

            curState = 0;

            input = new int[AltSize];
            for (int i = 0; i < AltSize; i++)
            {
                input[i] = i;
            }

            stateTransition = new int[StateSize, AltSize];
            for (int i = 0; i < StateSize; i++)
            {
                for (int j = 0; j < AltSize; j++)
                {
                    stateTransition[i, j] = 0;
                }
            }

            output = new int[StateSize, AltSize];
            for (int i = 0; i < StateSize; i++)
            {
                for (int j = 0; j < AltSize; j++)
                {
                    output[i, j] = j;
                }
            }
        }

        /* getters/setters */

        public int GetCurrentState()
        {
            return curState;
        }

        public void SetCurrentState(int s)
        {
            // A value at or above StateSize is ignored, so the current state is left unchanged.
            if (s < StateSize)
                curState = s;
        }

        public int[,] GetStateTransition()
        {
            return stateTransition;
        }

        public int GetStateCell(int i, int j)
        {
            // Indices wrap, so with 16 states and 16 symbols, GetStateCell(17, 3) reads cell [1,
            // 3].
            return stateTransition[i%StateSize, j%AltSize];
        }

        public void SetStateCell(int i, int j, int value)
        {
            stateTransition[i % StateSize, j % AltSize] = value;
        }

        public int[,] GetOutput()
        {
            return output;
        }

        public int GetOutputCell(int i, int j)
        {
            return output[i % StateSize, j % AltSize];
        }

        public void SetOutputCell(int i, int j, int value)
        {
            output[i % StateSize, j % AltSize] = value;
        }

        /// <summary>
        /// For an in-range symbol, returns the output of the state it was in before the move. For
        /// example, a fresh machine given 5 returns 5 and stays in state 0.
        /// </summary>
        public int Input(int symbol)
        {
            int retvalue;

            // A symbol at or above AltSize emits 0 and leaves the state unchanged.
            if (symbol < AltSize)
            {
                retvalue = output[curState, symbol];
                curState = stateTransition[curState, symbol];
                return retvalue;
            }

            return 0;
        }

        public bool LoadFromFile(string filename)
        {
            using FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            byte[] line;
            int bytesRead = 0;

            line = new byte[1] { 0 };

            // The file needs one byte per cell for each of the two tables, at least 512 bytes for
            // 16 by 16. Any bytes after those are not read.
            if (fs.Length < StateSize * AltSize * 2)
            {
                fs.Close();
                return false;
            }

            fs.Seek(0, SeekOrigin.Begin);

            /* load state transition */

            for (int i=0; i<StateSize; i++)
            {
                for (int j=0; j<AltSize; j++)
                {
                    bytesRead = fs.Read(line, 0, 1);

                    if (bytesRead == 0)
                    {
                        fs.Close();
                        return false;
                    }

                    // Each byte must be one hex character. Anything else makes Convert throw
                    // instead of returning false. A digit at or above StateSize names no state.
                    int next = Convert.ToInt32(Encoding.UTF8.GetString(line), 16);

                    if (next >= StateSize)
                    {
                        fs.Close();
                        return false;
                    }

                    // Cells filled before a later failure keep their new values, so a false result
                    // can leave the table partly loaded.
                    stateTransition[i, j] = next;
                }
            }

            /* load output */

            for (int i = 0; i < StateSize; i++)
            {
                for (int j = 0; j < AltSize; j++)
                {
                    bytesRead = fs.Read(line, 0, 1);

                    if (bytesRead == 0)
                    {
                        fs.Close();
                        return false;
                    }

                    // Outputs get no range check; any single hex digit from 0 to 15 is stored.
                    output[i, j] = Convert.ToInt32(Encoding.UTF8.GetString(line), 16);
                }
            }            

            fs.Close();

            return true;
        }

        public bool SaveToFile(string filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
            byte[] line = new byte[2];

            line[1] = 0;

            /* save state transition */

            for (int i = 0; i < StateSize; i++)
            {
                for (int j = 0; j < AltSize; j++)
                {
                    // Reassigning line discards the two-byte buffer made above. Only the first
                    // character of the hex text is written.
                    line = Encoding.UTF8.GetBytes(stateTransition[i,j].ToString("X"));
                    fs.Write(line, 0, 1);
                    // Stores the written character's value back into the table so memory matches
                    // the file. For example, 26 becomes "1A", so '1' is written and the cell
                    // becomes 1.
                    stateTransition[i, j] = Convert.ToInt32(Encoding.UTF8.GetString(line, 0, 1), 16);
                }
            }

            /* save output */

            for (int i = 0; i < StateSize; i++)
            {
                for (int j = 0; j < AltSize; j++)
                {
                    line = Encoding.UTF8.GetBytes(output[i,j].ToString("X"));
                    fs.Write(line, 0, 1);
                    output[i, j] = Convert.ToInt32(Encoding.UTF8.GetString(line, 0, 1), 16);
                }
            }

            fs.Close();

            return true;
        }
    }
}
