/*
 * Shared static values for the data layer: a connection string slot plus fixed status and box-type
 * texts.
 */
using System;
using System.Data.EntityClient;

namespace Pelrovel.DataAccess
{
    /// <summary>
    /// 访问OS的一些常量
    /// </summary>
    public static class Default
    {
        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public static string connString;
        public static readonly String BoxType_User = "user";
        public static readonly String ACTIVE = "active";
        public static readonly String INACTIVE = "inactive";

    }
}
