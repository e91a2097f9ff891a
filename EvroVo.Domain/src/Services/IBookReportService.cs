using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvroVo.Domain.Services
{
    /// <summary>
    /// Reserved report downloads: add a task, list the tasks of a main task, fetch a link, then
    /// save the file.
    /// </summary>
    public interface IBookReportService : IService
    {

        /// <summary>
        /// 预约下载
        /// </summary>
        /// <param name="bookReport"></param>
        /// <returns></returns>
        Task<ResultData> Add(BookReport bookReport);

        /// <summary>
        /// 获得预约任务
        /// </summary>
        /// <param name="mainTaskID"></param>
        /// <returns></returns>
        Task<List<BookReportDto>> GetAll(int mainTaskID);

        /// <summary>
        /// 获得可下载链接
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        Task<BookReportDto> GetDownloadKey(int taskID);

        /// <summary>
        /// Saves the file at url to the local path.
        /// </summary>
        Task<ResultData> DownloadFile(string url, string path);


    }
}
