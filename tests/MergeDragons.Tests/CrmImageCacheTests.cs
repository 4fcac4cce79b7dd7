using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// CRMImageDownloader: offer images downloaded once, kept under persistentDataPath/CRMImages/, dropped after 96 h unused.
    public class CrmImageCacheTests : IDisposable
    {
        readonly string folder = Application.persistentDataPath + "/CRMImages/";
        readonly List<string> requested = new List<string>();
        readonly MiniHttpServer server;
        readonly byte[] png = new Texture2D(3, 2).EncodeToPNG();

        public CrmImageCacheTests()
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            TestGame.DB.Remove("crm_images_last_usages");
            server = new MiniHttpServer(request =>
            {
                lock (requested) requested.Add(request.Path);
                return request.Path.EndsWith("banner.png") ? HttpResponseData.Bytes(200, png, "image/png") : HttpResponseData.Text(404, "gone", "text/plain");
            }).Start();
        }

        public void Dispose()
        {
            server.Dispose();
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            TestGame.DB.Remove("crm_images_last_usages");
        }

        int Requests { get { lock (requested) return requested.Count; } }

        static bool RunUntil(Func<bool> condition, float deltaTime = FrameDriver.DefaultDeltaTime)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < 10) FrameDriver.Frame(deltaTime);
            return condition();
        }

        [Fact]
        public void OfferImageIsDownloadedOnceAndThenReadFromDisk()
        {
            string url = server.BaseUrl + "/offers/banner.png";
            Texture2D first = null, second = null;

            new CRMImageDownloader(TestGame.DB).GetImage(url, t => first = t);
            Assert.True(RunUntil(() => first != null));
            Assert.Equal(3, first.width);
            Assert.True(File.Exists(folder + "banner.png"));

            new CRMImageDownloader(TestGame.DB).GetImage(url, t => second = t);
            Assert.NotNull(second);
            Assert.Equal(2, second.height);
            Assert.Equal(1, Requests);
        }

        [Fact]
        public void FailedDownloadIsTriedThreeTimesMoreThenGivenUp()
        {
            bool called = false;
            new CRMImageDownloader(TestGame.DB).GetImage(server.BaseUrl + "/offers/missing.png", t => called = true);

            Assert.True(RunUntil(() => Requests == 4, 0.5f));
            FrameDriver.Run(200, 0.5f);
            Assert.Equal(4, Requests);
            Assert.False(called);
        }

        [Fact]
        public void ImagesUnusedForMoreThan96HoursAreDeletedAtStart()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(folder + "old.png", png);
            File.WriteAllBytes(folder + "recent.png", png);
            TestGame.DB.SetString("crm_images_last_usages", JsonConvert.SerializeObject(new Dictionary<string, DateTime>
            {
                { "http://crm.example/old.png", DateTime.UtcNow.AddHours(-97) },
                { "http://crm.example/recent.png", DateTime.UtcNow.AddHours(-95) },
            }));

            new CRMImageDownloader(TestGame.DB);

            Assert.False(File.Exists(folder + "old.png"));
            Assert.True(File.Exists(folder + "recent.png"));
        }

        [Fact]
        public void ReleasingAnImageRecordsItsLastUse()
        {
            string url = server.BaseUrl + "/offers/banner.png";
            var downloader = new CRMImageDownloader(TestGame.DB);
            Texture2D image = null;
            downloader.GetImage(url, t => image = t);
            Assert.True(RunUntil(() => image != null));

            downloader.RemoveFromCache(url);

            var lastUses = JsonConvert.DeserializeObject<Dictionary<string, DateTime>>(TestGame.DB.GetString("crm_images_last_usages", "{}"));
            Assert.True(lastUses.ContainsKey(url));
        }
    }
}
