using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace EvroVo.Common.Utils
{
    /// <summary>
    /// Downloads one URL into a folder, in several byte ranges at once when the server gives the
    /// file's length and accepts ranges, then joins the parts into the file named as the URL's
    /// last segment. Reports progress (0 to 1) while the bytes arrive.
    /// </summary>
    public class DownloadClient
    {
        private readonly string url;
        private readonly string saveFolder;
        private readonly int segmentCount;
        private long received;
        private long totalBytes;

        public DownloadClient(string url, string saveFolder, int segmentCount)
        {
            this.url = url;
            this.saveFolder = saveFolder;
            this.segmentCount = Math.Max(1, segmentCount);
            var name = Path.GetFileName(Uri.UnescapeDataString(new Uri(url).AbsolutePath));
            DownloadedFile = Path.Combine(saveFolder, string.IsNullOrEmpty(name) ? "download" : name);
        }

        /// <summary>
        /// Raised from the download threads each time bytes arrive; an exception it throws ends the download.
        /// </summary>
        public event Action<DownloadClient> ProgressChanged;

        /// <summary>
        /// Raised once the whole file is at DownloadedFile.
        /// </summary>
        public event Action<DownloadClient> Finished;

        public string DownloadedFile { get; private set; }

        /// <summary>
        /// The part of the file received, from 0 to 1.
        /// </summary>
        public double Progress
        {
            get { return totalBytes <= 0 ? 0 : (double)Interlocked.Read(ref received) / totalBytes; }
        }

        /// <summary>
        /// Downloads the file; returns when it is complete, or throws the first error.
        /// </summary>
        public void DownloadFile()
        {
            Directory.CreateDirectory(saveFolder);
            received = 0;
            bool acceptsRanges;
            totalBytes = GetLength(out acceptsRanges);
            var segments = totalBytes > 0 && acceptsRanges ? (int)Math.Min(segmentCount, totalBytes) : 1;
            var parts = Enumerable.Range(0, segments).Select(i => DownloadedFile + ".part" + i).ToArray();
            try
            {
                var segmentSize = totalBytes / segments;
                var tasks = Enumerable.Range(0, segments).Select(i => Task.Run(() =>
                {
                    var from = i * segmentSize;
                    var to = i == segments - 1 ? totalBytes - 1 : from + segmentSize - 1;
                    DownloadSegment(parts[i], segments == 1 ? (long?)null : from, to);
                })).ToArray();
                try
                {
                    Task.WaitAll(tasks);
                }
                catch (AggregateException ex)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerExceptions[0]).Throw();
                }
                if (totalBytes > 0 && parts.Sum(p => new FileInfo(p).Length) != totalBytes)
                {
                    throw new IOException("下载的文件不完整: " + url);
                }
                using (var output = File.Create(DownloadedFile))
                {
                    foreach (var part in parts)
                    {
                        using (var input = File.OpenRead(part))
                        {
                            input.CopyTo(output);
                        }
                    }
                }
            }
            finally
            {
                foreach (var part in parts.Where(File.Exists))
                {
                    File.Delete(part);
                }
            }
            Finished?.Invoke(this);
        }

        private long GetLength(out bool acceptsRanges)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "HEAD";
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                acceptsRanges = string.Equals(response.Headers[HttpResponseHeader.AcceptRanges], "bytes", StringComparison.OrdinalIgnoreCase);
                return response.ContentLength;
            }
        }

        private void DownloadSegment(string partFile, long? from, long to)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            if (from.HasValue)
            {
                request.AddRange(from.Value, to);
            }
            using (var response = request.GetResponse())
            using (var input = response.GetResponseStream())
            using (var output = File.Create(partFile))
            {
                var buffer = new byte[81920];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    Interlocked.Add(ref received, read);
                    ProgressChanged?.Invoke(this);
                }
            }
        }
    }
}
