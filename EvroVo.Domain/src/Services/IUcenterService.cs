/*
 * Logs in with a name and password plus an optional authCode and sc, and fetches a captcha.
 */
using System.Threading.Tasks;
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Services {
    public interface IUcenterService {
        Task<Account> Login(string userName, string password, string authCode = null, string sc = null);

        /// <summary>
        /// Returns the captcha as a string paired with a byte array.
        /// </summary>
        Task<System.Tuple<string, byte[]>> GetCaptcha();
    }
}
