namespace Pelrovel.im.Domain.Model
{
    /// <summary>
    /// 和 json 互相转换的 模型
    /// </summary>
    public class JsonNotice
    {
        /// <summary>
        /// 消息类型
        /// 参考 NoticeType.cs
        /// </summary>
        public string notice_type { get; set; }
        /// <summary>
        /// count+1
        /// </summary>
        public string uuid { get; set; }
        /// <summary>
        /// 自己的 USN
        /// </summary>
        public string usn { get; set; }
        /// <summary>
        /// 唯一标识
        /// 接受写 对象的UUID
        /// </summary>
        public string target_id { get; set; }

        public string repeat_no { get; set; }
        /// <summary>
        /// 空
        /// </summary>
        public string comment { get; set; }
        /// <summary>
        /// 强制生成消息
        /// 默认false
        /// </summary>
        public bool force_popup { get; set; }
        /// <summary>
        /// 结果
        /// accept or  reject
        /// 接受或者 拒绝
        /// </summary>
        public string result { get; set; }
        /// <summary>
        /// 发送者
        /// user mail
        /// 
        /// </summary>
        public string sender { get; set; }
        /// <summary>
        /// 发送者，邮箱
        /// </summary>
        public string sender_email { get; set; }
        /// <summary>
        /// 发送者  呢称
        /// </summary>
        public string sender_nickname { get; set; }
        /// <summary>
        /// 显示标题
        /// 发送任务
        /// 回复确认了任务
        /// 已拒绝任务
        /// 
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 显示内容
        /// username  want to start task  for doing together. username  你想 开始这个 任务去干活
        /// sender_nickname confirmed the task. key_task_content “sender_nickname 回复确认了任务: key_task_content”
        /// sender_nickname decline the task. key_task_content “sender_nickname 拒绝了任务: key_task_content
        /// </summary>
        public string body { get; set; }
        /// <summary>
        /// 默认0
        /// 添加为1
        /// 已读为2
        /// 已复制为3
        /// 已拒绝为4
        /// </summary>
        public long read { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long created { get; set; }
        /// <summary>
        /// 更改时间
        /// </summary>
        public long updated { get; set; }
        /// <summary>
        /// 删除状态
        /// 标识 消息的 PID
        /// 当消息被删除，表示停用改消息。
        /// 
        /// </summary>
        public long deleted { get; set; }
    }
}
