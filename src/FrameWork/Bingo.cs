using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace FrameWork
{
    /// <summary>
    /// A square bingo board of distinct numbers drawn from Min..Max. Marking a number on the board
    /// may complete a line (a row, a column or a diagonal). ToString gives the board as JSON, which
    /// Json.NET reads back into the same board.
    /// </summary>
    public class Bingo
    {
        public int Size { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public int[][] Numbers { get; set; }
        public bool[][] Marks { get; set; }

        [JsonConstructor]
        private Bingo()
        {
        }

        /// <summary>
        /// A size by size board of distinct random numbers between min and max (both included).
        /// </summary>
        public Bingo(int size, int min, int max)
        {
            if (size < 1 || max - min + 1 < size * size)
            {
                throw new System.ArgumentException("Not enough numbers for a " + size + "x" + size + " board");
            }
            Size = size;
            Min = min;
            Max = max;
            List<int> pool = new List<int>();
            for (int n = min; n <= max; n++)
            {
                pool.Add(n);
            }
            Numbers = new int[size][];
            Marks = new bool[size][];
            for (int row = 0; row < size; row++)
            {
                Numbers[row] = new int[size];
                Marks[row] = new bool[size];
                for (int col = 0; col < size; col++)
                {
                    int pick = Random.Range(0, pool.Count);
                    Numbers[row][col] = pool[pick];
                    pool.RemoveAt(pick);
                }
            }
        }

        public bool Contains(int number)
        {
            int row, col;
            return Find(number, out row, out col);
        }

        /// <summary>
        /// Marks the number: Unmarked when it is not on the board, Bingo when its mark completes a
        /// line (or it lies on a complete line already), else Marked.
        /// </summary>
        public BingoNumber.NumberBoardStatus Mark(int number)
        {
            int row, col;
            if (!Find(number, out row, out col))
            {
                return BingoNumber.NumberBoardStatus.Unmarked;
            }
            Marks[row][col] = true;
            return GetStatus(row, col);
        }

        public BingoNumber.NumberBoardStatus GetStatus(int row, int col)
        {
            if (!Marks[row][col])
            {
                return BingoNumber.NumberBoardStatus.Unmarked;
            }
            bool onLine = IsLine(r => r, r => col) || IsLine(c => row, c => c)
                || (row == col && IsLine(i => i, i => i))
                || (row + col == Size - 1 && IsLine(i => i, i => Size - 1 - i));
            return onLine ? BingoNumber.NumberBoardStatus.Bingo : BingoNumber.NumberBoardStatus.Marked;
        }

        /// <summary>
        /// The complete lines: rows, columns and the two diagonals.
        /// </summary>
        [JsonIgnore]
        public int LineCount
        {
            get
            {
                int lines = 0;
                for (int i = 0; i < Size; i++)
                {
                    int k = i;
                    if (IsLine(r => k, c => c)) lines++;
                    if (IsLine(r => r, c => k)) lines++;
                }
                if (IsLine(i => i, i => i)) lines++;
                if (IsLine(i => i, i => Size - 1 - i)) lines++;
                return lines;
            }
        }

        bool IsLine(System.Func<int, int> rowAt, System.Func<int, int> colAt)
        {
            for (int i = 0; i < Size; i++)
            {
                if (!Marks[rowAt(i)][colAt(i)])
                {
                    return false;
                }
            }
            return true;
        }

        bool Find(int number, out int row, out int col)
        {
            for (row = 0; row < Size; row++)
            {
                for (col = 0; col < Size; col++)
                {
                    if (Numbers[row][col] == number)
                    {
                        return true;
                    }
                }
            }
            row = col = -1;
            return false;
        }

        /// <summary>
        /// Logs the board a row a line, a marked number in brackets.
        /// </summary>
        public void PrintBoard()
        {
            StringBuilder board = new StringBuilder();
            for (int row = 0; row < Size; row++)
            {
                for (int col = 0; col < Size; col++)
                {
                    string n = Numbers[row][col].ToString();
                    board.Append((Marks[row][col] ? "[" + n + "]" : " " + n + " ").PadLeft(6));
                }
                board.AppendLine();
            }
            Debug.Log(board.ToString());
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
