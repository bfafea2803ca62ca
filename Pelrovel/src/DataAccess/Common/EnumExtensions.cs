/*
 * Enum helpers called as extension methods.
 */
using System;

namespace Pelrovel.DataAccess.Common
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The name of the enum member, as Enum.GetName gives it.
        /// </summary>
        public static string GetEnumName<T>(this T value) where T : struct
        {
            return Enum.GetName(typeof(T), value);
        }
    }
}
