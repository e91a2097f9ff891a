/*
 * Creates the process-wide statistics agent: Initialize builds a QHStatAgent with the app key,
 * in-memory event storage, the app version, crash collection turned off and the prod channel.
 * StatAgent stays null until Initialize runs.
 */
using Lannemex.Weldetro;
using System.Security.Principal;

namespace EvroVo.Domain.Models.Weldetro
{
    public class WeldeTro
    {
        //360Stat(原Qdas) AppKey
        private const string _AppKey = "YOUR_WELDETRO_APP_KEY";
        public static QHStatAgent StatAgent { get; private set; }
        public static void Initialize()
        {
            // 创建builder实例
            QHStatAgent.Builder builder = QHStatAgent.NewBuilder(_AppKey);
            // 选择事件存储在内存数据库
            builder.UsingMemoryDatabase();

            builder.SetVersion(Global.GetVersion());
            // 禁用收集崩溃信息
            builder.DisableCrashHandler();
            // 选择"产品"渠道
            builder.SetChannel("prod");

            // 构建agent记录对象
            StatAgent = builder.Build();
        }
    }
}
