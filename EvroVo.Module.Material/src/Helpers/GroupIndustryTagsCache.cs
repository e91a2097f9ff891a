using System.Collections.Concurrent;
using System.Threading.Tasks;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;

namespace EvroVo.Module.Material.Helpers
{
    /// <summary>
    /// The industry tag tree offered to an account's groups, asked of the ad platform once per
    /// account and kept for the session. A failed answer is not kept, so the next call asks again.
    /// </summary>
    public class GroupIndustryTagsCache
    {
        public static GroupIndustryTagsCache Instance { get; } = new GroupIndustryTagsCache();

        private readonly ConcurrentDictionary<long, ResultData<AdGroupIndustryTags>> cache = new ConcurrentDictionary<long, ResultData<AdGroupIndustryTags>>();

        /// <summary>
        /// isRefresh asks the platform again even when the account's tree is cached.
        /// </summary>
        public Task<ResultData<AdGroupIndustryTags>> GetIndustryTagsByUser(long userId, bool isRefresh)
        {
            ResultData<AdGroupIndustryTags> cached;
            if (!isRefresh && cache.TryGetValue(userId, out cached))
            {
                return Task.FromResult(cached);
            }
            return Task.Run(() =>
            {
                var result = ServiceFactory.GetService<IDianjingService>().GetIndustryTagsByUser(userId);
                if (result != null && result.Errno == 0 && result.Data != null)
                {
                    cache[userId] = result;
                }
                return result;
            });
        }
    }
}
