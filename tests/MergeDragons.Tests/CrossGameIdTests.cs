using System;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.ID;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    internal static class S5Services
    {
        // Frames until done, for at most a few seconds of wall time: the stand-in servers answer over real HTTP,
        // so each frame gives their answer a millisecond to arrive.
        public static bool RunUntil(Func<bool> done, double seconds = 10)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < seconds)
            {
                FrameDriver.Frame();
                System.Threading.Thread.Sleep(1);
            }
            return done();
        }
    }

    public class CrossGameIdTests
    {
        [Fact]
        public void GetZIDAsksTheLookupOnceAndKeepsTheAnswer()
        {
            TestGame.Boot();
            IPersistencyService db = GGServices.GetDB();
            db.Remove("wellezo_zid");
            var zidService = ServiceLocator.Instance.GetService<IZIDService>();

            string zid = null;
            bool failed = false;
            zidService.GetZID(z => zid = z, () => failed = true);
            S5Services.RunUntil(() => zid != null || failed);

            Assert.False(failed);
            Assert.False(string.IsNullOrEmpty(zid));
            Assert.Equal(zid, db.GetString("wellezo_zid", null));

            string again = null;
            zidService.GetZID(z => again = z, () => failed = true);
            Assert.Equal(zid, again); // answered at once from the kept ZID, without a request
        }
    }
}
