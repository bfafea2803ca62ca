/*
 * Maps guide records field for field between the web API's JSON shape and the local Guide entity,
 * in both directions.
 */
using System;
using Pelrovel.DataAccess;

namespace Pelrovel.Business.Model
{
    /// <summary>
    /// 专为Json格式数据转换
    /// </summary>
    public class JsonGuide
    {
        public long deleted { get; set; }
        public long updated { get; set; }
        public long created { get; set; }
        public long usn { get; set; }
        public string uuid { get; set; }
        public long pos { get; set; }
        public string content { get; set; }

        /// <summary>
        /// 转换为 dataacess 类
        /// </summary>
        public Guide ToGuide()
        {
            // A new local Id is generated on every call, so the same JSON converted twice gives
            // two entities that share one UUID.
            return new Guide
            {
                Id = Guid.NewGuid(),
                Deleted = this.deleted,
                Updated = this.updated,
                Created = this.created,
                USN = this.usn,
                UUID = this.uuid,
                Pos = this.pos,
                Content = this.content
            };
        }

        /// <summary>
        /// 将 guide 对象 转换为 webapi的 对象
        /// </summary>
        /// <param name="guide"></param>
        /// <returns></returns>
        public static JsonGuide Build(Guide guide)
        {
            // The local Id has no JSON counterpart; every other field is copied, with the entity's
            // USN becoming usn.
            return new JsonGuide
            {
                uuid = guide.UUID,
                deleted = guide.Deleted,
                updated = guide.Updated,
                created = guide.Created,
                usn = guide.USN,
                pos = guide.Pos,
                content = guide.Content
            };
        }
    }
}
