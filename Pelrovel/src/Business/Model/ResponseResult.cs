namespace Pelrovel.Business.Model
{
    /// <summary>
    /// 对应 Json
    /// 公用的返回消息格式
    /// (但在验证时返回消息格式由于不统一会匹配失败)
    /// code 返回代码
    /// message   返回消息
    /// data 业务数据
    /// </summary>
    public class ResponseResult<T>
    {
        /// <summary>
        /// 返回代码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 返回消息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 返回消息类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 业务逻辑数据
        /// </summary>
        public T data { get; set; }
    }
    public class ResponseResult
    {
        /// <summary>
        /// 返回代码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 返回消息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 用户usn
        /// </summary>
        public string usn { get; set; }
    }
    /// <summary>
    /// 错误
    /// 
    /// </summary>
    public class Data409
    {
        public string usn { get; set; }
    }
    /// <summary>
    /// 获取用户信息的业务数据
    /// </summary>
    public class UserResetEmail
    {
        /// <summary>
        /// 邮箱
        /// </summary>
        public string email_to_task_address { get; set; }
    }
}
