// Stand-in for the ad platform's video host: upload/video keeps the video an API call posts
// (multipart/form-data, read by CreativeStandIn.ReadForm) and answers the address it is then served
// from, under /video/<name>.
using System.Collections.Generic;

namespace EvroVo.StandIn.Server
{
    public partial class AdApiStandIn
    {
        private const int ParamFile = 90001;

        private StandInServer _videoHost;

        /// <summary>The hosted videos by name, each served at /video/{name}.</summary>
        public Dictionary<string, byte[]> HostedVideos { get; } = new Dictionary<string, byte[]>();

        private void MapUploads(StandInServer server)
        {
            _videoHost = server;
            Map(server, "upload/video", false, UploadVideo);
        }

        private object UploadVideo(ApiCall call)
        {
            Required(call);
            var files = CreativeStandIn.CurrentFiles;
            if (files == null || !files.TryGetValue("file", out var bytes) || bytes.Length == 0)
            {
                throw new ApiException(ParamFile, "file missing");
            }
            var name = NewSecret() + ".mp4";
            HostedVideos[name] = bytes;
            _videoHost.Map("/video/" + name, context =>
            {
                context.Response.StatusCode = 200;
                context.Response.ContentType = "video/mp4";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            });
            return new Dictionary<string, string> { { "video", _videoHost.BaseAddress + "video/" + name } };
        }
    }
}
