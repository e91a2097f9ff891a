/*
 * Checks how ResultData.GetErrorMsg picks its text. It uses the server message for Errno -1 and a
 * prefixed message for the sensitive-word code. Otherwise an entry in ErrorCodeManager's map comes
 * before the enum description, and the result is an empty string when neither applies.
 */
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using Xunit;

namespace EvroVo.Tests.Domain
{
    [Collection("Global")]
    public class ResultDataTests
    {
        private static ErrorCodeManager Codes()
        {
            // The map is filled here instead of by ErrorCodeManager's hourly refresh.
            DomainTestContext.Ensure();
            return ErrorCodeManager.Current;
        }

        [Fact]
        public void ServerTextIsShownForUnsetAndSensitiveWordCodes()
        {
            Codes();
            Assert.Equal("服务器文本", new ResultData { Errno = -1, Message = "服务器文本" }.GetErrorMsg());
            Assert.Equal("您所提交的内容包含敏感词：赌", new ResultData { Errno = 90202, Message = "赌" }.GetErrorMsg());
        }

        [Fact]
        public void CodeMapComesBeforeTheEnumDescription()
        {
            var map = Codes()._errorCodeDescriptionsMap;
            var result = new ResultData { Errno = (int)DianjingErrNo.Fail, Message = "ignored" };

            // The test edits the shared map directly; removing the entry brings back the enum
            // description.
            map[(int)DianjingErrNo.Fail] = "客户端说明";
            Assert.Equal("客户端说明", result.GetErrorMsg());

            map.Remove((int)DianjingErrNo.Fail);
            Assert.Equal("完全失败", result.GetErrorMsg());

            // A code with neither a map entry nor a described enum value gives an empty string.
            Assert.Equal("", new ResultData { Errno = 987654321 }.GetErrorMsg());
        }
    }
}
