using System.Text.Json.Serialization;

namespace RenneVik.PushMessage.Vivo
{
    /// <summary>
    /// These are the counts read from the "stats" object of VivoResponse. A field missing from the
    /// JSON stays 0, so zero does not distinguish absent from none.
    /// </summary>
    public class VivoPushStats
    {
        /// <summary>
        /// 发送总数
        /// </summary>
        [JsonPropertyName("delivered")]
        public int Delivered { get; set; }

        /// <summary>
        /// 展示数
        /// </summary>
        [JsonPropertyName("displayed")]
        public int Displayed { get; set; }

        /// <summary>
        /// 点击数
        /// </summary>
        [JsonPropertyName("clicked")]
        public int Clicked { get; set; }

        /// <summary>
        /// 清除数
        /// </summary>
        [JsonPropertyName("cleared")]
        public int Cleared { get; set; }

        /// <summary>
        /// 忽略数
        /// </summary>
        [JsonPropertyName("ignored")]
        public int Ignored { get; set; }

        /// <summary>
        /// 失败数
        /// </summary>
        [JsonPropertyName("failed")]
        public int Failed { get; set; }

        /// <summary>
        /// 重试数
        /// </summary>
        [JsonPropertyName("retried")]
        public int Retried { get; set; }

        /// <summary>
        /// 排队数
        /// </summary>
        [JsonPropertyName("queued")]
        public int Queued { get; set; }
    }
}
