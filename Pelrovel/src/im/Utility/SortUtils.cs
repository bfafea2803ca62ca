/*
 * Three-way comparison helpers used by the comparers: each reduces a comparison to -1, 0 or 1 and
 * negates it when isDesc is true.
 */
using System;

namespace Pelrovel.im.Utility
{
    public static class SortUtils
    {
        public static int compareInt(int x, int y, bool isDesc)
        {
            var ret = x < y ? -1 : x == y ? 0 : 1;
            if (isDesc)
            {
                ret = -ret;
            }
            return ret;
        }
        public static long compareLong(long x, long y, bool isDesc)
        {
            var ret = x < y ? -1 : x == y ? 0 : 1;
            if (isDesc)
            {
                ret = -ret;
            }
            return ret;
        }
        
        public static int compareString(string x, string y, bool isDesc)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            // Nulls are handled before the direction flag, so they sort last even when isDesc is
            // true.
            if (x == null)
            {
                return 1;
            }
            if (y == null)
            {
                return -1;
            }
            // string.CompareTo is culture-sensitive and uses the current culture.
            var ret = x.CompareTo(y) < 0 ? -1 : x.CompareTo(y) == 0 ? 0 : 1;
            if (isDesc)
            {
                ret = -ret;
            }
            return ret;
        }

        public static int compareDate(long x, long y, bool isDesc)
        {
            //若为0先查看是否相等，等于0，返回0，若不等于则看哪个为0，为0的为大数
            if (x == 0)
            {
                // Example: compareDate(0, 1700, false) compares long.MaxValue with 1700 and
                // returns 1; with isDesc true it returns -1, which puts the unset time first.
                x=long.MaxValue;
            }
            if (y==0)
            {
                y=long.MaxValue;
            }
            var ret = x < y ? -1 : x == y ? 0 : 1;
            if (isDesc)
            {
                ret = -ret;
            }
            return ret;
        }
    }
}
